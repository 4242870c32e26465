/*
 * Serves localized exception text as static string properties, each reading one named entry from
 * the embedded resource set Sage.Install.Sparrow.Resources.Exceptions through a lazily created,
 * shared ResourceManager. Every read passes this class's own resourceCulture, which is independent
 * of the culture fields in the other resource classes.
 */
namespace Sage.Install.Sparrow.Resources {
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Hints", "HINT022:TypesShouldBeInternal", Justification="This type is in the main executable assembly and the compiler doesn\'t recognize internal as private when protected or public is also used.", Scope="type", Target="Sage.Install.Sparrow.Resources.Exceptions")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Exceptions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default, which makes each lookup follow the calling thread's CurrentUICulture;
        /// assigning Culture here affects only the properties of this class.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Exceptions() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource name; otherwise the first
                    // property read throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sage.Install.Sparrow.Resources.Exceptions", typeof(Exceptions).Assembly);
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
        /// None of these entries has a _TITLE partner. Each is a single key returned as stored,
        /// with no formatting applied here, or null if the key is missing from every fallback
        /// culture.
        /// </summary>
        internal static string ARGUMENT {
            get {
                return ResourceManager.GetString("ARGUMENT", resourceCulture);
            }
        }
        
        internal static string BACKUP_PATH_NOT_FOUND {
            get {
                return ResourceManager.GetString("BACKUP_PATH_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string BACKUP_PATH_TOO_LONG {
            get {
                return ResourceManager.GetString("BACKUP_PATH_TOO_LONG", resourceCulture);
            }
        }
        
        /// <summary>
        /// IO is the exact key text passed to the lookup; property names and keys are identical
        /// throughout this class.
        /// </summary>
        internal static string IO {
            get {
                return ResourceManager.GetString("IO", resourceCulture);
            }
        }
        
        internal static string PATH_NOT_FOUND {
            get {
                return ResourceManager.GetString("PATH_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string SECURITY {
            get {
                return ResourceManager.GetString("SECURITY", resourceCulture);
            }
        }
        
        internal static string INSTALL_GENERAL_EXCEPTION {
            get {
                return ResourceManager.GetString("INSTALL_GENERAL_EXCEPTION", resourceCulture);
            }
        }
        
        internal static string UNAUTHORIZED_ACCESS {
            get {
                return ResourceManager.GetString("UNAUTHORIZED_ACCESS", resourceCulture);
            }
        }
        
        internal static string XML {
            get {
                return ResourceManager.GetString("XML", resourceCulture);
            }
        }
        
        /// <summary>
        /// XML and XML_PATH are separate keys; the shared prefix has no meaning to ResourceManager,
        /// which matches whole names only.
        /// </summary>
        internal static string XML_PATH {
            get {
                return ResourceManager.GetString("XML_PATH", resourceCulture);
            }
        }
    }
}
