using System;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Permissions;
using Microsoft.Win32;
using Sage.Install.Sparrow.Resources;

namespace Sage.Install.Sparrow.CoreObjects
{	
    /// <summary>
    /// This object is used to perform an action on a registry key or value.
    /// </summary>
    /// <remarks>The Action member can be set to the following values. Please note that case is important.
    /// do_nothing <br> - <br> perform no action
    /// create_key <br> - <br> create a registry key
    /// delete_key <br> -  <br> delete a registry key
    /// create_value <br> - <br> create a registry value
    /// delete_value <br> - <br> delete a registry value
    /// set_data - <br> <br> set the data for a registry value
    /// get_data - <br> <br> get the data for a registry value
    /// Of importance is the PerformAction method. Once the object has been created you simply
    /// invoke the method to cause the given action to occur.
    /// </remarks>
    /// <example>
    /// An XML formatted file in the following form can be used to build an array of RegistryActions. 
    /// <br></br>
    /// &lt;?xml version="1.0" ?&gt;
    /// &lt;ArrayOfRegistryActions&gt;  <br></br>
    ///    &lt;RegistryAction 
    ///       Action="do_nothing" <br></br>
    ///       Name="Enable Automatic Updates" <br></br> 
    ///       BaseKey="HKEY_LOCAL_MACHINE"  <br></br> 
    ///       ValueName="AuUse" <br></br> 
    ///       SubKey="SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update" <br></br> 
    ///       AppliesToConfigurations="Full|Anything"  
    ///       ValueData="1" <br></br> 
    ///    /&gt;
    /// &lt;ArrayOfRegistryActions /&gt; 
    /// <br></br>
    /// Note the seven attributes, which represent the members.
    /// </example>
	[Serializable()]
    public class RegistryAction  
    {
        /// <summary>
        /// Default Constructor. 
        /// </summary>
        /// <remarks>
        /// name is "RegistryAction", base key is CurrentUser, subkey is "", value name is "", value data is null
        /// Action is do_nothing.
        /// </remarks>
        public RegistryAction() 
            : this("RegistryAction", Microsoft.Win32.Registry.CurrentUser, "", 
                REGISTRY_ACTION.do_nothing, "", null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sName">Name of RegistryAction instance.</param>
        /// <param name="inRegistryClass">Reference to RegistryKey group.</param>
        /// <param name="sSubKey">Subkey off of RegistryKey.</param>
        /// <param name="regAction">Action being performed.</param>
        /// <remarks> Value name is "", value data is null </remarks>
        public RegistryAction(String sName, RegistryKey inRegistryClass, 
                        String sSubKey, REGISTRY_ACTION regAction)
            : this(sName, inRegistryClass, sSubKey, regAction, "", null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sName">Name of RegistryAction instance.</param>
        /// <param name="inRegistryClass">Reference to RegistryKey group.</param>
        /// <param name="sSubKey">Subkey off of RegistryKey.</param>
        /// <param name="regAction">Action being performed.</param>
        /// <param name="sValueName">Registry value name.</param>
        /// <remarks>Value data is null </remarks>
        public RegistryAction(String sName, RegistryKey inRegistryClass, 
            String sSubKey, REGISTRY_ACTION regAction, String sValueName)
            : this (sName, inRegistryClass, sSubKey, regAction, sValueName, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sName">Name of RegistryAction instance.</param>
        /// <param name="inRegistryClass">Reference to RegistryKey group.</param>
        /// <param name="sSubKey">Subkey off of RegistryKey.</param>
        /// <param name="regAction">Action being performed.</param>
        /// <param name="sValueName">Registry value name.</param>
        /// <param name="oValueData">Registry value data.</param>
        /// <remarks>An unknown registry key group is replaced by CurrentUser.</remarks>
        public RegistryAction(String sName, RegistryKey inRegistryClass, 
            String sSubKey, REGISTRY_ACTION regAction, String sValueName, Object oValueData)
        {
            // IsValidRegistryClass accepts only the static root keys, so null or an opened subkey
            // falls through to "CurrentUser". The BaseKey setter maps that to HKEY_CURRENT_USER,
            // like any name it does not know. Every constructor assigns through BaseKey, so
            // _rBaseKey is never null afterwards.
            if (this.IsValidRegistryClass(inRegistryClass))
                BaseKey = inRegistryClass.ToString();
            else
                BaseKey = "CurrentUser";
            _sName = sName;
            _sSubKey = sSubKey;
            _nAction = regAction;
            _sValueName = sValueName;
            _oValueData = oValueData;
        }

        /// <summary>
        /// Performs the registry action stored in _nAction. 
        /// Based on the value of _nAction, calls the appropriate method
        /// to carry out the required registry operation.
        /// </summary> 
        public void PerformAction ()
        {
            // Unknown action values do nothing. Each handler wraps any failure in an
            // ApplicationException naming the action, so callers see one exception type.
            switch (_nAction)
            {
                case REGISTRY_ACTION.create_key:
                    this.CreateKey ();
                    break;
                case REGISTRY_ACTION.create_value:
                    this.CreateValue ();
                    break;
                case REGISTRY_ACTION.delete_key:
                    this.DeleteKey ();
                    break;
                case REGISTRY_ACTION.delete_value:
                    this.DeleteValue ();
                    break;
                case REGISTRY_ACTION.get_data:
                    this.GetData ();
                    break;
                case REGISTRY_ACTION.set_data:
                    this.SetData ();
                    break;
                case REGISTRY_ACTION.do_nothing:
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates a registry key.
        /// </summary>
        private void CreateKey ()
        {
            try
            {     
                // An empty subkey makes this a no-op rather than acting on the root key itself.
                if (_sSubKey != "")
                {
                    // CreateSubKey opens the key if it already exists, so repeating the action
                    // succeeds. The returned handle is closed at once because nothing else uses
                    // it.
                    _rBaseKey.CreateSubKey (_sSubKey).Close ();
                }
            }

            catch(System.Exception e)
            {
                throw new ApplicationException (String.Format (
                    Errors.ERROR_APPLYING_REGISTRY_ACTION_2, _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Creates a registry value.
        /// </summary>
        private void CreateValue ()
        {
            try
            {
                // Both names must be non-empty or nothing happens. The subkey is opened, not
                // created, so it must already exist.
                if ((_sSubKey != "")&&(_sValueName != ""))
                {
                    RegistryKey registryKey;
                    registryKey = _rBaseKey.OpenSubKey (_sSubKey, true);
                    // Data set through ValueData is always a string, so SetValue stores a string
                    // value. For example, ValueData="1" writes the text "1", not a number.
                    using (registryKey)
                        registryKey.SetValue (_sValueName, _oValueData);
                }
            }

            catch(System.Exception e)
            {
                throw new ApplicationException (String.Format (Errors.ERROR_APPLYING_REGISTRY_ACTION_2, 
                    _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Deletes a registry key.
        /// </summary>
        private void DeleteKey ()
        {
            try
            {
                // Same empty-subkey guard as CreateKey.
                if (_sSubKey != "")
                {
                    // DeleteSubKey raises if the key is missing or still has subkeys. Both cases
                    // surface as ApplicationException, so only leaf keys can be removed this way.
                    _rBaseKey.DeleteSubKey (_sSubKey);
                }
            }

            catch(System.Exception e)
            {
                throw new ApplicationException (String.Format (Errors.ERROR_APPLYING_REGISTRY_ACTION_2, 
                    _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Deletes a registry value.
        /// </summary>
        private void DeleteValue ()
        {
            // A value that is already absent raises ArgumentException, which is swallowed, so
            // deleting the same value twice succeeds. Any other failure is wrapped like the other
            // handlers.
            try
            {
                if ((_sSubKey != "")&&(_sValueName != ""))
                {
                    RegistryKey registryKey;
                    registryKey = _rBaseKey.OpenSubKey (_sSubKey, true);
                    using (registryKey)
                        registryKey.DeleteValue (_sValueName);
                }
            }

            catch (System.ArgumentException)
            {
                // The given value does not exist
            }

            catch (System.Exception e)
            {
                throw new ApplicationException (String.Format (Errors.ERROR_APPLYING_REGISTRY_ACTION_2, 
                    _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Retrieves the data for a given registry subkey/value.
        /// </summary>
        private void GetData ()
        {
            try
            {
                // Both names must be non-empty, and the subkey must already exist.
                if ((_sSubKey != "")&&(_sValueName != ""))
                {
                    RegistryKey registryKey;
                    registryKey = _rBaseKey.OpenSubKey (_sSubKey, true);
                    using (registryKey)
                        this._oValueData = registryKey.GetValue (_sValueName);
                }
            }

            catch(System.Exception e)
            {
                throw new ApplicationException (String.Format (Errors.ERROR_APPLYING_REGISTRY_ACTION_2, 
                    _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Sets the data for a given registry subkey/value.
        /// </summary>
        private void SetData ()
        {
            try
            {
                // Performs the same write as CreateValue, with the same requirement of an existing
                // subkey and non-empty names.
                if ((_sSubKey != "")&&(_sValueName != ""))
                {
                    RegistryKey registryKey;
                    registryKey = _rBaseKey.OpenSubKey (_sSubKey, true);
                    using (registryKey)
                        registryKey.SetValue (_sValueName, _oValueData);
                }
            }

            catch(System.Exception e)
            {
                throw new ApplicationException (String.Format (Errors.ERROR_APPLYING_REGISTRY_ACTION_2, 
                    _nAction, e.Message), e);
            }
        }

        /// <summary>
        /// Compares by reference against the static root keys of Registry, so any other RegistryKey
        /// instance does not match. Returns false for null.
        /// </summary>
        private bool IsValidRegistryClass (RegistryKey inKey)
        {
            bool isValid = false;

            if (inKey == Microsoft.Win32.Registry.ClassesRoot)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.CurrentConfig)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.CurrentUser)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.DynData)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.LocalMachine)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.PerformanceData)
                isValid = true;
            if (inKey == Microsoft.Win32.Registry.Users)
                isValid = true;

            return isValid;
        }

        /// <summary>
        /// Gets or sets the base registry key by its Windows registry name. The following
        /// names are recognised; any other name selects HKEY_CURRENT_USER.
        /// <br>HKEY_CLASSES_ROOT</br>
        /// <br>HKEY_CURRENT_CONFIG</br>
        /// <br>HKEY_CURRENT_USER</br>
        /// <br>HKEY_DYN_DATA</br>
        /// <br>HKEY_LOCAL_MACHINE</br>
        /// <br>HKEY_PERFORMANCE_DATA</br>
        /// <br>HKEY_USERS</br> 
        /// </summary> 
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
		public String BaseKey
        {
			get 
			{
				// ToString of a root key gives its HKEY_ name, e.g. "HKEY_LOCAL_MACHINE". Anything
				// unmatched reports HKEY_CURRENT_USER, mirroring the setter.
				switch (_rBaseKey.ToString())
				{
					case "HKEY_DYN_DATA":
						return "HKEY_DYN_DATA";
					case "HKEY_CLASSES_ROOT":
						return "HKEY_CLASSES_ROOT";
					case "HKEY_LOCAL_MACHINE":
						return "HKEY_LOCAL_MACHINE";
					case "HKEY_USERS":
						return "HKEY_USERS";
					case "HKEY_PERFORMANCE_DATA":
						return "HKEY_PERFORMANCE_DATA";
					case "HKEY_CURRENT_CONFIG":
						return "HKEY_CURRENT_CONFIG";
					default:
						return "HKEY_CURRENT_USER";
				}

			}
			set 
			{
				// Matching is exact and case-sensitive. "HKLM" or "hkey_local_machine" selects
				// HKEY_CURRENT_USER without any error.
				switch (value)
				{
					case "HKEY_DYN_DATA":
						this._rBaseKey = Microsoft.Win32.Registry.DynData;
						break;
					case "HKEY_CLASSES_ROOT":
						this._rBaseKey = Microsoft.Win32.Registry.ClassesRoot;
						break;
					case "HKEY_LOCAL_MACHINE":
						this._rBaseKey = Microsoft.Win32.Registry.LocalMachine;
						break;
					case "HKEY_USERS":
						this._rBaseKey = Microsoft.Win32.Registry.Users;
						break;
					case "HKEY_PERFORMANCE_DATA":
						this._rBaseKey = Microsoft.Win32.Registry.PerformanceData;
						break;
					case "HKEY_CURRENT_CONFIG":
						this._rBaseKey = Microsoft.Win32.Registry.CurrentConfig;
						break;
					case "HKEY_CURRENT_USER":
					default:
						this._rBaseKey = Microsoft.Win32.Registry.CurrentUser;
						break;
				}

			}
		}   

        /// <summary>
        /// Gets or sets the _sName field.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
		public string Name
        {
			get 
			{
				return _sName;
			}
			set 
			{
				_sName = value;
			}
		}

        /// <summary>
        /// Gets/sets the _sSubKey field. Contains the given registry subkey
        /// being configured.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
		public string SubKey
        {
			get 
			{
				return this._sSubKey;
			}
			set 
			{
				this._sSubKey = value;
			}
		}

        /// <summary>
        /// Gets/sets the _sValueName field. Contains the given registry value name
        /// being configured.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
		public string ValueName
        {
			get 
			{
				return this._sValueName;
			}
			set 
			{
				this._sValueName = value;
			}
		}

        /// <summary>
        /// Gets/sets the _oValueData field. Contains the given registry value data
        /// being configured.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
		public string ValueData
        {
			get 
			{
				// A null value stays null rather than becoming an empty string, so absent data can
				// be told apart from empty data.
				if (this._oValueData == null)
					return null;
				return this._oValueData.ToString();
			}
			set 
			{
				// Always stores a string, replacing any object previously read by get_data.
				this._oValueData = value;
			}
		}

        /// <summary>
        /// Gets/sets the sAppliesToConfigurations field. Contains a list (pipe delimited) of
        /// product configurations which this action applies to.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
        public String AppliesToConfigurations
        { 
            get 
            {
                // Never returns null; an unset field or a null assignment reads back as "".
                if (sAppliesToConfigurations == null)
                {
                    sAppliesToConfigurations = "";
                }
                return sAppliesToConfigurations;
            }
            set 
            {
                if (value == null)
                {
                    sAppliesToConfigurations = "";
                    return;
                }
                sAppliesToConfigurations = value;
            }
		}

        /// <summary>
        /// Gets/sets the _nAction field. Allows the user to pick an action to perform on the registry.
        /// </summary>
        /// <remarks>
        /// This can be create_key, create_value, delete_key, delete_value,
        /// set_data, get_data or do_nothing.
        /// </remarks>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
        public string Action { 
            get 
            {
                // Returns the enum name, which matches the text the setter accepts, so the value
                // round-trips through XML.
                return _nAction.ToString ();
            }
            set 
            {
                // Matching is case-sensitive. Any unrecognised text, including "Create_Key",
                // becomes do_nothing without error.
                switch (value)
                {
                    case "create_key":
                        this._nAction = REGISTRY_ACTION.create_key;
                        break;
                    case "create_value":
                        this._nAction = REGISTRY_ACTION.create_value;
                        break;
                    case "delete_key":
                        this._nAction = REGISTRY_ACTION.delete_key;
                        break;
                    case "delete_value":
                        this._nAction = REGISTRY_ACTION.delete_value;
                        break;
                    case "get_data":
                        this._nAction = REGISTRY_ACTION.get_data;
                        break;
                    case "set_data":
                        this._nAction = REGISTRY_ACTION.set_data;
                        break;
                    case "do_nothing":
                    default:
                        this._nAction = REGISTRY_ACTION.do_nothing;
                        break;
                }
            }
        }

        /// <summary>
        /// Name of RegistryAction instance.
        /// </summary>
        private String _sName;

        /// <summary>
        /// Base registry key being acted upon.
        /// </summary>
        private RegistryKey _rBaseKey;

        /// <summary>
        /// String that represents the registry subkey being acted upon.
        /// </summary>
        private String _sSubKey;

        /// <summary>
        /// Registry value name.
        /// </summary>
        private String _sValueName;

        /// <summary>
        /// Registry value data.
        /// </summary>
        private Object _oValueData;

        /// <summary>
        /// The product configurations the given registry entry applies to.
        /// </summary>
        private String sAppliesToConfigurations;

        /// <summary>
        /// Registry action to perform- see enumeration definition.
        /// </summary>
        private REGISTRY_ACTION _nAction;
	
	}
}
