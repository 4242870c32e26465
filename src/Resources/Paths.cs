/*
 * Serves two folder-name strings from the embedded resource set
 * Sage.Install.Sparrow.Resources.Paths through a lazily created ResourceManager, using this
 * class's own culture for each lookup.
 */
namespace Sage.Install.Sparrow.Resources {
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Hints", "HINT022:TypesShouldBeInternal", Justification="This type is in the main executable assembly and the compiler doesn\'t recognize internal as private when protected or public is also used.", Scope="type", Target="Sage.Install.Sparrow.Resources.Paths")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Paths {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// While left null, lookups follow the thread's CurrentUICulture, so these folder names
        /// could differ by UI language if satellite resources define them; setting Culture pins
        /// them for this class.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Paths() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sage.Install.Sparrow.Resources.Paths", typeof(Paths).Assembly);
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
        /// Each read returns the stored text unchanged, or null when the key is absent from every
        /// fallback level; it does not return an empty string, so a caller must check for null
        /// before using the value.
        /// </summary>
        internal static string DOT_NET_1_FOLDER {
            get {
                return ResourceManager.GetString("DOT_NET_1_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        /// A separate key from DOT_NET_1_FOLDER; the two are looked up independently and can fall
        /// back to different cultures.
        /// </summary>
        internal static string DOT_NET_2_FOLDER {
            get {
                return ResourceManager.GetString("DOT_NET_2_FOLDER", resourceCulture);
            }
        }
    }
}
