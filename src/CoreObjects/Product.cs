/*
 * Describes one product a patch targets, identified by name, manifest version and key file, and
 * holds the files, services, external actions and registry actions to apply to it. XmlSerializer
 * maps each ArrayList to a named element whose children are read back as the listed type, and maps
 * the scalar properties to attributes. The parameterized constructor starts Version as empty and
 * Found as false, and both remain plain settable state.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Xsl;
using System.IO;
using System.Security;
using Sage.Install.Sparrow;
using Sage.Install.Sparrow.Resources;
using Microsoft.Win32;

namespace Sage.Install.Sparrow.CoreObjects
{
	#region Product Class

		/*CLASS Product*/
		[Serializable()]
		public class Product
		{                       
			#region Private Data
			private bool bFound;

			private string sName;
			private string sVersion;
			private string sKeyFile;
			private string sProductManifestVersion;

			private string sAppliesToConfigurations;    // comma-separated list of configurations
			#endregion

			#region Public Data
			/// <summary>
			/// Entries are PatchFile objects, written as File elements inside Files.
			/// </summary>
			[XmlArrayAttribute("Files")]
			[XmlArrayItemAttribute("File", typeof(PatchFile))]
			public ArrayList Files = new ArrayList();
			[XmlArrayItemAttribute("Service", typeof(Service))]
			[XmlArrayAttribute("Services")]
			public ArrayList Services = new ArrayList();
			[XmlArrayItemAttribute("ExternalAction", typeof(ExternalAction))]
			[XmlArrayAttribute("ExternalActions")]
			public ArrayList ExternalActions = new ArrayList();
			[XmlArrayAttribute("RegistryActions")]
			[XmlArrayItemAttribute("RegistryAction", typeof(RegistryAction))]
			public ArrayList RegistryActions = new ArrayList();
			#endregion

			#region Constructors

			public Product()
			{
			}

			/// <summary>
			/// Values go through the property setters, which store them unchanged;
			/// AppliesToConfigurations is left null and reads as an empty string.
			/// </summary>
			public Product(string Name, string ProductManifestVersion, string KeyFile)
			{
				this.Name = Name;
				this.ProductManifestVersion = ProductManifestVersion;
				this.KeyFile = KeyFile;

				// and initialize anything else that is needed...
				this.Version = "";
				this.Found = false;
			}

			#endregion

			#region Accessors

			[XmlAttributeAttribute(DataType="string")]
			public string Name 
			{
				get
				{
					return sName;
				}
				set
				{
					sName = value;
				}
			}

			[XmlAttributeAttribute(DataType="string")]
			public string ProductManifestVersion
			{
				get
				{
					return sProductManifestVersion;
				}
				set
				{
					sProductManifestVersion = value;
				}
			}

			[XmlAttributeAttribute(DataType="string")]
			public string KeyFile
			{
				get
				{
					return sKeyFile;
				}
				set
				{
					sKeyFile = value;
				}
			}

			[XmlAttributeAttribute(DataType="string")]
			public string Version
			{
				get
				{
					return sVersion;
				}
				set
				{
					sVersion = value;
				}
			}

			/// <summary>
			/// Written as an XML boolean attribute, so this value is saved and reloaded with the
			/// manifest, unlike PatchFile.Deployed.
			/// </summary>
			[XmlAttributeAttribute(DataType="boolean")]
			public bool Found
			{
				get 
				{
					return bFound;
				}
				set 
				{
					bFound = value;
				}
			}

			/// <summary>
			/// Null on read or write becomes an empty string, so readers never need a null check.
			/// </summary>
			[XmlAttributeAttribute(DataType="string")]
			public string AppliesToConfigurations
			{
				get 
				{
					if (sAppliesToConfigurations==null)
						sAppliesToConfigurations="";
					return sAppliesToConfigurations;
				}
				set
				{
					if (value==null)
						sAppliesToConfigurations="";
					else
						sAppliesToConfigurations=value;
				}
			}
			#endregion
		}
	#endregion
}
