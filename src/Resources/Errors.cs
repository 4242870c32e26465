/*
 * Serves localized error text as static string properties, each reading one named entry from the
 * embedded resource set Sage.Install.Sparrow.Resources.Errors in this assembly. All properties
 * share one ResourceManager, built on the first read of any of them. Every lookup passes the
 * shared resourceCulture, so one assignment to Culture changes the language of every later read
 * from this class. Many entries come as a pair: a body key and the same key with a _TITLE suffix,
 * with each half fetched on its own.
 */
namespace Sage.Install.Sparrow.Resources {
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Hints", "HINT022:TypesShouldBeInternal", Justification="This type is in the main executable assembly and the compiler doesn\'t recognize internal as private when protected or public is also used.", Scope="type", Target="Sage.Install.Sparrow.Resources.Errors")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Errors {
        
        /// <summary>
        /// Stays null until the ResourceManager getter first runs. Nothing in this class resets it,
        /// so once created the one instance lives for the rest of the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture handed to every GetString call in this class. It starts null, and a null culture
        /// makes ResourceManager use the calling thread's CurrentUICulture, so by default each read
        /// follows whichever thread performs it.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Every member is static and no instance state exists, so this constructor does nothing
        /// and an instance adds nothing to what the type itself exposes.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Errors() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Builds the manager only on first use; later reads skip this branch and return
                // the stored instance, so all properties share one manager and its internal
                // per-culture cache.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the manifest name of the embedded resources
                    // exactly, and the assembly is taken from this type. Construction loads
                    // nothing, so a mismatch surfaces later as MissingManifestResourceException on
                    // the first GetString.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sage.Install.Sparrow.Resources.Errors", typeof(Errors).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Overrides the UI culture for lookups in this class only; Exceptions, Messages and Paths
        /// each keep their own culture field and need their own assignment. Assigning null returns
        /// to following each thread's CurrentUICulture.
        /// </summary>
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
        /// Each read performs a fresh lookup and caches nothing here, so a change to Culture takes
        /// effect on the very next access. For example, with Culture set to fr-FR the manager tries
        /// fr-FR, then fr, then the neutral resources, and returns null if none of them defines the
        /// key.
        /// </summary>
        internal static string COULD_NOT_RETRIEVE {
            get {
                // The literal must match the resource entry name exactly, case included, because
                // the manager keeps its default case-sensitive matching; renaming the property
                // alone leaves the lookup intact, but renaming the entry breaks it.
                return ResourceManager.GetString("COULD_NOT_RETRIEVE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Title half of the pair above. It is a separate key, so a satellite resource set that
        /// translates one half but not the other falls back for that half alone, and the two can
        /// come back in different languages.
        /// </summary>
        internal static string COULD_NOT_RETRIEVE_TITLE {
            get {
                return ResourceManager.GetString("COULD_NOT_RETRIEVE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Order of the properties has no effect; each one resolves its value purely by the key
        /// string it passes.
        /// </summary>
        internal static string COULD_NOT_WRITE {
            get {
                return ResourceManager.GetString("COULD_NOT_WRITE", resourceCulture);
            }
        }
        
        internal static string COULD_NOT_WRITE_TITLE {
            get {
                return ResourceManager.GetString("COULD_NOT_WRITE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// If neither the requested culture nor the neutral resources can be located at all, this
        /// getter throws MissingManifestResourceException rather than returning null; only a
        /// missing key within a found set yields null.
        /// </summary>
        internal static string DEPLOYMENT_FAILED {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAILED", resourceCulture);
            }
        }
        
        internal static string DEPLOYMENT_FAILED_TITLE {
            get {
                return ResourceManager.GetString("DEPLOYMENT_FAILED_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_BACKINGUP_FILES {
            get {
                return ResourceManager.GetString("ERROR_BACKINGUP_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_BACKINGUP_FILES_TITLE {
            get {
                return ResourceManager.GetString("ERROR_BACKINGUP_FILES_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_CHECKING_REQUIREMENTS {
            get {
                return ResourceManager.GetString("ERROR_CHECKING_REQUIREMENTS", resourceCulture);
            }
        }
        
        internal static string ERROR_CHECKING_REQUIREMENTS_TITLE {
            get {
                return ResourceManager.GetString("ERROR_CHECKING_REQUIREMENTS_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_DELETING_FILE {
            get {
                return ResourceManager.GetString("ERROR_DELETING_FILE", resourceCulture);
            }
        }
        
        internal static string ERROR_DELETING_FILE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_DELETING_FILE_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_DEPLOYING_FILES {
            get {
                return ResourceManager.GetString("ERROR_DEPLOYING_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_DEPLOYING_FILES_TITLE {
            get {
                return ResourceManager.GetString("ERROR_DEPLOYING_FILES_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Returned strings are passed back exactly as stored; no formatting or placeholder
        /// substitution happens in this class, so any arguments must be applied by the caller.
        /// </summary>
        internal static string ERROR_SOURCE_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERROR_SOURCE_FILE_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string ERROR_SOURCE_FILE_NOT_FOUND_TITLE {
            get {
                return ResourceManager.GetString("ERROR_SOURCE_FILE_NOT_FOUND_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// ERROR_DETERMINING_COUNTRY_CODE and its _TITLE partner are looked up independently, so
        /// neither half depends on the other being present in a given culture.
        /// </summary>
        internal static string ERROR_DETERMINING_COUNTRY_CODE {
            get {
                return ResourceManager.GetString("ERROR_DETERMINING_COUNTRY_CODE", resourceCulture);
            }
        }
        
        internal static string ERROR_DETERMINING_COUNTRY_CODE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_DETERMINING_COUNTRY_CODE_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_DICT_CANNOT_UPGRADE {
            get {
                return ResourceManager.GetString("ERROR_DICT_CANNOT_UPGRADE", resourceCulture);
            }
        }
        
        internal static string ERROR_DICT_CANNOT_UPGRADE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_DICT_CANNOT_UPGRADE_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_FINDING_SERVICE {
            get {
                return ResourceManager.GetString("ERROR_FINDING_SERVICE", resourceCulture);
            }
        }
        
        internal static string ERROR_FINDING_SERVICE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_FINDING_SERVICE_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Has no _TITLE companion in this class, unlike most entries around it; no property here
        /// looks up ERROR_GENERIC_AND_BAIL_TITLE.
        /// </summary>
        internal static string ERROR_GENERIC_AND_BAIL {
            get {
                return ResourceManager.GetString("ERROR_GENERIC_AND_BAIL", resourceCulture);
            }
        }
        
        internal static string ERROR_INITIALIZING {
            get {
                return ResourceManager.GetString("ERROR_INITIALIZING", resourceCulture);
            }
        }
        
        internal static string ERROR_INITIALIZING_TITLE {
            get {
                return ResourceManager.GetString("ERROR_INITIALIZING_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _1 and _2 service entries are separate keys with no shared text. Here _1 has a
        /// _TITLE entry, while ERROR_INSTALLING_SERVICE_2 below has none.
        /// </summary>
        internal static string ERROR_INSTALLING_SERVICE_1 {
            get {
                return ResourceManager.GetString("ERROR_INSTALLING_SERVICE_1", resourceCulture);
            }
        }
        
        internal static string ERROR_INSTALLING_SERVICE_1_TITLE {
            get {
                return ResourceManager.GetString("ERROR_INSTALLING_SERVICE_1_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_INSTALLING_SERVICE_2 {
            get {
                return ResourceManager.GetString("ERROR_INSTALLING_SERVICE_2", resourceCulture);
            }
        }
        
        /// <summary>
        /// ERROR_LOGFILE_WRITING and the ERROR_POPULATING_UPDATES_FOLDER entry that follows both
        /// stand alone, without a _TITLE entry in this class.
        /// </summary>
        internal static string ERROR_LOGFILE_WRITING {
            get {
                return ResourceManager.GetString("ERROR_LOGFILE_WRITING", resourceCulture);
            }
        }
        
        internal static string ERROR_POPULATING_UPDATES_FOLDER {
            get {
                return ResourceManager.GetString("ERROR_POPULATING_UPDATES_FOLDER", resourceCulture);
            }
        }
        
        internal static string ERROR_ROLLING_BACK {
            get {
                return ResourceManager.GetString("ERROR_ROLLING_BACK", resourceCulture);
            }
        }
        
        internal static string ERROR_ROLLING_BACK_TITLE {
            get {
                return ResourceManager.GetString("ERROR_ROLLING_BACK_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// For starting, stopping and uninstalling a service, both the _1 and the _2 keys carry
        /// their own _TITLE entry, in contrast to the installing pair above.
        /// </summary>
        internal static string ERROR_STARTING_SERVICE_1 {
            get {
                return ResourceManager.GetString("ERROR_STARTING_SERVICE_1", resourceCulture);
            }
        }
        
        internal static string ERROR_STARTING_SERVICE_1_TITLE {
            get {
                return ResourceManager.GetString("ERROR_STARTING_SERVICE_1_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_STARTING_SERVICE_2 {
            get {
                return ResourceManager.GetString("ERROR_STARTING_SERVICE_2", resourceCulture);
            }
        }
        
        internal static string ERROR_STARTING_SERVICE_2_TITLE {
            get {
                return ResourceManager.GetString("ERROR_STARTING_SERVICE_2_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_STOPPING_SERVICE_1 {
            get {
                return ResourceManager.GetString("ERROR_STOPPING_SERVICE_1", resourceCulture);
            }
        }
        
        internal static string ERROR_STOPPING_SERVICE_1_TITLE {
            get {
                return ResourceManager.GetString("ERROR_STOPPING_SERVICE_1_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_STOPPING_SERVICE_2 {
            get {
                return ResourceManager.GetString("ERROR_STOPPING_SERVICE_2", resourceCulture);
            }
        }
        
        internal static string ERROR_STOPPING_SERVICE_2_TITLE {
            get {
                return ResourceManager.GetString("ERROR_STOPPING_SERVICE_2_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_UNINSTALL_SERVICE_1 {
            get {
                return ResourceManager.GetString("ERROR_UNINSTALL_SERVICE_1", resourceCulture);
            }
        }
        
        internal static string ERROR_UNINSTALL_SERVICE_1_TITLE {
            get {
                return ResourceManager.GetString("ERROR_UNINSTALL_SERVICE_1_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_UNINSTALL_SERVICE_2 {
            get {
                return ResourceManager.GetString("ERROR_UNINSTALL_SERVICE_2", resourceCulture);
            }
        }
        
        internal static string ERROR_UNINSTALL_SERVICE_2_TITLE {
            get {
                return ResourceManager.GetString("ERROR_UNINSTALL_SERVICE_2_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATING_DICT_FILES {
            get {
                return ResourceManager.GetString("ERROR_UPDATING_DICT_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATING_DICT_FILES_TITLE {
            get {
                return ResourceManager.GetString("ERROR_UPDATING_DICT_FILES_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two locked-file entries have no _TITLE entry in this class.
        /// </summary>
        internal static string ERROR_LOCKED_FILE_FOUND {
            get {
                return ResourceManager.GetString("ERROR_LOCKED_FILE_FOUND", resourceCulture);
            }
        }
        
        internal static string ERROR_CHECKING_LOCKED_FILES {
            get {
                return ResourceManager.GetString("ERROR_CHECKING_LOCKED_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATING_PRODUCTMANIFEST {
            get {
                return ResourceManager.GetString("ERROR_UPDATING_PRODUCTMANIFEST", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATING_PRODUCTMANIFEST_TITLE {
            get {
                return ResourceManager.GetString("ERROR_UPDATING_PRODUCTMANIFEST_TITLE", resourceCulture);
            }
        }
        
        internal static string ERROR_WRITING_MANIFESTTXT {
            get {
                return ResourceManager.GetString("ERROR_WRITING_MANIFESTTXT", resourceCulture);
            }
        }
        
        internal static string ERROR_WRITING_MANIFESTTXT_TITLE {
            get {
                return ResourceManager.GetString("ERROR_WRITING_MANIFESTTXT_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// FAILURE_PATCHMANIFEST_READING and FAILURE_PATCHMANIFEST_WRITING are separate keys, each
        /// with its own _TITLE partner.
        /// </summary>
        internal static string FAILURE_PATCHMANIFEST_READING {
            get {
                return ResourceManager.GetString("FAILURE_PATCHMANIFEST_READING", resourceCulture);
            }
        }
        
        internal static string FAILURE_PATCHMANIFEST_READING_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_PATCHMANIFEST_READING_TITLE", resourceCulture);
            }
        }
        
        internal static string FAILURE_PATCHMANIFEST_WRITING {
            get {
                return ResourceManager.GetString("FAILURE_PATCHMANIFEST_WRITING", resourceCulture);
            }
        }
        
        internal static string FAILURE_PATCHMANIFEST_WRITING_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_PATCHMANIFEST_WRITING_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Of the FAILURE_SCREENFILE entries, only REGISTRATIONNAME and the three
        /// TRANSFERING_ACTIVATION variants have _TITLE partners; INITIALIZATION, READING,
        /// READINGACTIVATION and READINGCOUNTRY stand alone.
        /// </summary>
        internal static string FAILURE_SCREENFILE_INITIALIZATION {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_INITIALIZATION", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_READING {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_READING", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_READINGACTIVATION {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_READINGACTIVATION", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_READINGCOUNTRY {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_READINGCOUNTRY", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_REGISTRATIONNAME {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_REGISTRATIONNAME", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_REGISTRATIONNAME_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_REGISTRATIONNAME_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The numeric suffixes 1 to 3 name three distinct keys, each paired with its own _TITLE
        /// key; nothing here selects among them by number, so a caller picks the property directly.
        /// </summary>
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1 {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1_TITLE", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_2 {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_2", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_2_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_2_TITLE", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_3 {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_3", resourceCulture);
            }
        }
        
        internal static string FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_3_TITLE {
            get {
                return ResourceManager.GetString("FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_3_TITLE", resourceCulture);
            }
        }
        
        internal static string FILE_ACCESS_PROBLEM {
            get {
                return ResourceManager.GetString("FILE_ACCESS_PROBLEM", resourceCulture);
            }
        }
        
        internal static string FILE_ACCESS_PROBLEM_TITLE {
            get {
                return ResourceManager.GetString("FILE_ACCESS_PROBLEM_TITLE", resourceCulture);
            }
        }
        
        internal static string MIN_VER_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("MIN_VER_NOT_INSTALLED", resourceCulture);
            }
        }
        
        internal static string MIN_VER_NOT_INSTALLED_TITLE {
            get {
                return ResourceManager.GetString("MIN_VER_NOT_INSTALLED_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// Its partner below uses the suffix _CAPTION rather than _TITLE, so code that derives a
        /// title key by appending _TITLE would not find it.
        /// </summary>
        internal static string NO_UPDATE_REQUIRED {
            get {
                return ResourceManager.GetString("NO_UPDATE_REQUIRED", resourceCulture);
            }
        }
        
        internal static string NO_UPDATE_REQUIRED_CAPTION {
            get {
                return ResourceManager.GetString("NO_UPDATE_REQUIRED_CAPTION", resourceCulture);
            }
        }
        
        internal static string PRODUCT_MANIFEST {
            get {
                return ResourceManager.GetString("PRODUCT_MANIFEST", resourceCulture);
            }
        }
        
        internal static string PRODUCT_MANIFEST_TITLE {
            get {
                return ResourceManager.GetString("PRODUCT_MANIFEST_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// READING_REGISTRY and REGISTRY_PERMISSIONS each pair with a _TITLE key, while
        /// UNABLE_TO_DETERMINE_VER and UNEXPECTED_VERSION after them have none.
        /// </summary>
        internal static string READING_REGISTRY {
            get {
                return ResourceManager.GetString("READING_REGISTRY", resourceCulture);
            }
        }
        
        internal static string READING_REGISTRY_TITLE {
            get {
                return ResourceManager.GetString("READING_REGISTRY_TITLE", resourceCulture);
            }
        }
        
        internal static string REGISTRY_PERMISSIONS {
            get {
                return ResourceManager.GetString("REGISTRY_PERMISSIONS", resourceCulture);
            }
        }
        
        internal static string REGISTRY_PERMISSIONS_TITLE {
            get {
                return ResourceManager.GetString("REGISTRY_PERMISSIONS_TITLE", resourceCulture);
            }
        }
        
        internal static string UNABLE_TO_DETERMINE_VER {
            get {
                return ResourceManager.GetString("UNABLE_TO_DETERMINE_VER", resourceCulture);
            }
        }
        
        internal static string UNEXPECTED_VERSION {
            get {
                return ResourceManager.GetString("UNEXPECTED_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        /// From here to the end of the class the entries are single keys, except
        /// ERROR_UPDATE_APPLIED, whose _TITLE partner sits a few properties further down.
        /// </summary>
        internal static string ERROR_REGISTERING_COM_FILES {
            get {
                return ResourceManager.GetString("ERROR_REGISTERING_COM_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_INSTALLING_GAC_FILES {
            get {
                return ResourceManager.GetString("ERROR_INSTALLING_GAC_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_REGISTERING_ASSEMBLY_FILES {
            get {
                return ResourceManager.GetString("ERROR_REGISTERING_ASSEMBLY_FILES", resourceCulture);
            }
        }
        
        internal static string ERROR_DETERMINING_UPDATE_FILE_VERSIONS {
            get {
                return ResourceManager.GetString("ERROR_DETERMINING_UPDATE_FILE_VERSIONS", resourceCulture);
            }
        }
        
        /// <summary>
        /// ERROR_MACHINE_TOO_OLD and ERROR_MACHINE_TOO_NEW are independent keys; nothing in this
        /// class chooses between them.
        /// </summary>
        internal static string ERROR_MACHINE_TOO_OLD {
            get {
                return ResourceManager.GetString("ERROR_MACHINE_TOO_OLD", resourceCulture);
            }
        }
        
        internal static string ERROR_MACHINE_TOO_NEW {
            get {
                return ResourceManager.GetString("ERROR_MACHINE_TOO_NEW", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATE_PARTIALLY_APPLIED {
            get {
                return ResourceManager.GetString("ERROR_UPDATE_PARTIALLY_APPLIED", resourceCulture);
            }
        }
        
        internal static string ERROR_UPDATE_APPLIED {
            get {
                return ResourceManager.GetString("ERROR_UPDATE_APPLIED", resourceCulture);
            }
        }
        
        internal static string ERROR_MISSING_FILES {
            get {
                return ResourceManager.GetString("ERROR_MISSING_FILES", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lookup is by key alone, so this title still pairs with ERROR_UPDATE_APPLIED even though
        /// ERROR_MISSING_FILES sits between them.
        /// </summary>
        internal static string ERROR_UPDATE_APPLIED_TITLE {
            get {
                return ResourceManager.GetString("ERROR_UPDATE_APPLIED_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The matching ERROR_NO_PRODUCTS_INSTALLED_TITLE lives in the Messages class, which has
        /// its own Culture field. Set both classes' Culture to the same value to keep body and
        /// title in one language.
        /// </summary>
        internal static string ERROR_NO_PRODUCTS_INSTALLED {
            get {
                return ResourceManager.GetString("ERROR_NO_PRODUCTS_INSTALLED", resourceCulture);
            }
        }
        
        /// <summary>
        /// The _1 and _2 registry-action entries are two separate keys without _TITLE partners.
        /// </summary>
        internal static string ERROR_APPLYING_REGISTRY_ACTION_1 {
            get {
                return ResourceManager.GetString("ERROR_APPLYING_REGISTRY_ACTION_1", resourceCulture);
            }
        }
        
        internal static string ERROR_APPLYING_REGISTRY_ACTION_2 {
            get {
                return ResourceManager.GetString("ERROR_APPLYING_REGISTRY_ACTION_2", resourceCulture);
            }
        }
        
        internal static string ERROR_READING_COMMAND_LINE_PARAMETERS {
            get {
                return ResourceManager.GetString("ERROR_READING_COMMAND_LINE_PARAMETERS", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last entry of the class. A new key added to the resource file needs its own property
        /// like this one before it can be read through this class, though ResourceManager.GetString
        /// can still fetch it directly by name.
        /// </summary>
        internal static string ERROR_LAUNCHING_EXTERNAL_ACTION {
            get {
                return ResourceManager.GetString("ERROR_LAUNCHING_EXTERNAL_ACTION", resourceCulture);
            }
        }
    }
}
