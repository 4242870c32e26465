/*
 * Serves localized message text as static string properties over the embedded resource set
 * Sage.Install.Sparrow.Resources.Messages. It uses one ResourceManager created on first read, and
 * the class's own resourceCulture for every lookup. It also holds
 * ERROR_NO_PRODUCTS_INSTALLED_TITLE, whose body text is read from the Errors class, so the two
 * halves follow separate Culture settings.
 */
namespace Sage.Install.Sparrow.Resources {
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Hints", "HINT022:TypesShouldBeInternal", Justification="This type is in the main executable assembly and the compiler doesn\'t recognize internal as private when protected or public is also used.", Scope="type", Target="Sage.Install.Sparrow.Resources.Messages")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Starts null, so lookups follow the calling thread's CurrentUICulture; set it together
        /// with Errors.Culture when body and title must share a language.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Created only while resourceMan is still null; later reads reuse it. A base
                    // name that does not match the embedded resource name makes the first
                    // GetString throw MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sage.Install.Sparrow.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// The DOT_NET_1 and DOT_NET_2 entries each pair with a _TITLE key; the 1 and 2 are part of
        /// the key text, not values this class interprets.
        /// </summary>
        internal static string DOT_NET_1_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("DOT_NET_1_NOT_INSTALLED", resourceCulture);
            }
        }
        
        internal static string DOT_NET_1_NOT_INSTALLED_TITLE {
            get {
                return ResourceManager.GetString("DOT_NET_1_NOT_INSTALLED_TITLE", resourceCulture);
            }
        }
        
        internal static string DOT_NET_2_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("DOT_NET_2_NOT_INSTALLED", resourceCulture);
            }
        }
        
        internal static string DOT_NET_2_NOT_INSTALLED_TITLE {
            get {
                return ResourceManager.GetString("DOT_NET_2_NOT_INSTALLED_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// A single key with no partner; nothing in its name ties it to a particular body entry.
        /// </summary>
        internal static string ERROR_CAPTION {
            get {
                return ResourceManager.GetString("ERROR_CAPTION", resourceCulture);
            }
        }
        
        internal static string PATCH_COMPLETE {
            get {
                return ResourceManager.GetString("PATCH_COMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        /// This partner of PATCH_COMPLETE uses the _CAPTION suffix, as NO_UPDATE_REQUIRED_CAPTION
        /// does in Errors, so a title key cannot be derived by always appending _TITLE.
        /// </summary>
        internal static string PATCH_COMPLETE_CAPTION {
            get {
                return ResourceManager.GetString("PATCH_COMPLETE_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        /// PATCH_FAILED and PATCH_FAILURE_UNRECOVERABLE are distinct keys with no partner entries
        /// in this class.
        /// </summary>
        internal static string PATCH_FAILED {
            get {
                return ResourceManager.GetString("PATCH_FAILED", resourceCulture);
            }
        }
        
        internal static string PATCH_FAILURE_UNRECOVERABLE {
            get {
                return ResourceManager.GetString("PATCH_FAILURE_UNRECOVERABLE", resourceCulture);
            }
        }
        
        internal static string READY_TO_INSTALL {
            get {
                return ResourceManager.GetString("READY_TO_INSTALL", resourceCulture);
            }
        }
        
        internal static string VIEW_LOG {
            get {
                return ResourceManager.GetString("VIEW_LOG", resourceCulture);
            }
        }
        
        internal static string WELCOME_MESSAGE {
            get {
                return ResourceManager.GetString("WELCOME_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title for the ERROR_NO_PRODUCTS_INSTALLED body that Errors serves; it is fetched with
        /// Messages.Culture, not Errors.Culture.
        /// </summary>
        internal static string ERROR_NO_PRODUCTS_INSTALLED_TITLE {
            get {
                return ResourceManager.GetString("ERROR_NO_PRODUCTS_INSTALLED_TITLE", resourceCulture);
            }
        }

        internal static string PATCH_WILL_NOT_BE_APPLIED {
            get {
                return ResourceManager.GetString("PATCH_WILL_NOT_BE_APPLIED", resourceCulture);
            }
        }

        internal static string PATCH_CANCELLED {
            get {
                return ResourceManager.GetString("PATCH_CANCELLED", resourceCulture);
            }
        }

        /// <summary>
        /// The _1 and _2 texts are separate keys. Each read looks them up independently, so they
        /// can resolve to different fallback cultures when only one is translated.
        /// </summary>
        internal static string BANNED_PROCS_HANDLING_TEXT_1 {
            get {
                return ResourceManager.GetString("BANNED_PROCS_HANDLING_TEXT_1", resourceCulture);
            }
        }

        internal static string BANNED_PROCS_HANDLING_TEXT_2 {
            get {
                return ResourceManager.GetString("BANNED_PROCS_HANDLING_TEXT_2", resourceCulture);
            }
        }
    }
}
