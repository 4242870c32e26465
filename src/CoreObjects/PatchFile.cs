/*
 * Describes one file to deploy: where it comes from, where it goes, its version bounds, and flags
 * for backup, registration and whether it must or may be found, all serialized as XML attributes
 * through the properties. Both parameterized constructors funnel into Initialize, which also
 * clears the runtime state (deployed flag, source and target versions). Source and Target build
 * full paths from folder and file name, and the Exists methods check those paths on disk after
 * passing them through StrMan.ExpVar. Version fields are stored as Version objects but exposed as
 * strings, with null shown as an empty string.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.IO;
using System.Security;
using Sage.Install.Sparrow;
using Sage.Install.Sparrow.Resources;
using Microsoft.Win32;
using Sage.Install.Sparrow.Libraries;

namespace Sage.Install.Sparrow.CoreObjects
{
	/*CLASS PatchFile*/
	[Serializable()]
	public class PatchFile
	{
		#region Private Data
		private string	sSourceFile;
		private string	sSourceFolder;
		private string	sTargetFile;
		private string	sTargetFolder;
		private string	sAppliesToConfigurations;    // comma-separated list of configurations

		/// <summary>
		/// Decides how Source() joins the folder and file name.
		/// </summary>
		private PF_SOURCE_TYPE	eSourceType;

		private Version vMinVersion;
		private Version vMaxVersion;

		private bool	bMustExist;

		//the following are useful after PatchPMWorkerobject has run
		private Version vSourceVersion;
		private Version vTargetVersion;

		//backup settings
		private bool	bBackup;
		private string	sBackupFolder;

		private bool	bDeployOnlyIfFound;

		private bool	bDeployed;

		private bool	bIsCountrySpecific;

		private bool	bGACInstall;
		private bool	bComRegister;

		//used for file++ shared assemblies
		private bool	bRegisterAssembly;

		private bool bIgnoreDateTimeCheck;

		#endregion

		#region Constructors
			/// <summary>
			/// Leaves every field at its default, so AppliesToConfigurations starts null and the
			/// booleans false; XmlSerializer needs this parameterless constructor to rebuild
			/// instances from a manifest.
			/// </summary>
			public PatchFile()
			{
			}

			public PatchFile(string SourceFile, string SourceFolder, string TargetFile, string TargetFolder, bool Backup, string BackupPath, bool DeployOnlyIfFound, PF_SOURCE_TYPE SourceType)
			{
				// This overload passes MustExist as false and no version bounds.
				this.Initialize(SourceFile, SourceFolder, TargetFile, TargetFolder, Backup, BackupPath, DeployOnlyIfFound, SourceType, false, null, null);
			}

			public PatchFile(string SourceFile, string SourceFolder, string TargetFile, string TargetFolder, bool Backup, string BackupPath, bool DeployOnlyIfFound, PF_SOURCE_TYPE SourceType, bool MustExist, Version MinVersion, Version MaxVersion)
			{
				this.Initialize(SourceFile, SourceFolder, TargetFile, TargetFolder, Backup, BackupPath, DeployOnlyIfFound, SourceType, MustExist, MinVersion, MaxVersion);
			}

			private void Initialize(string SourceFile, string SourceFolder, string TargetFile, string TargetFolder, bool Backup, string BackupPath, bool DeployOnlyIfFound, PF_SOURCE_TYPE SourceType, bool MustExist, Version MinVersion, Version MaxVersion)
			{
				this.bDeployed = false;
				this.bIsCountrySpecific = false;

				this.sSourceFile = SourceFile;
				this.sSourceFolder = SourceFolder;
				this.sTargetFile = TargetFile;
				this.sTargetFolder = TargetFolder;
				this.bBackup = Backup;
				this.sBackupFolder = BackupPath;

				this.bMustExist = MustExist;

				this.eSourceType = SourceType;

				this.bDeployOnlyIfFound = DeployOnlyIfFound;

				if (MinVersion != null)
				{
					this.vMinVersion = new Version(MinVersion.ToString());
				}
				else
				{
					this.vMinVersion = null;
				}

				if (MaxVersion != null)
				{
					this.vMaxVersion = new Version(MaxVersion.ToString());
				}
				else
				{
					this.vMaxVersion = null;
				}


				// set values to null that are added when the program runs
				this.vSourceVersion = null;
				this.vTargetVersion = null;

				this.bIgnoreDateTimeCheck = false;

				// Initialize sets this to an empty string directly, unlike the parameterless
				// constructor; GACInstall, ComRegister and RegisterAssembly are not touched here
				// and so stay false.
				this.sAppliesToConfigurations = "";
			}
		#endregion

		#region PatchFile Functions
		
		/// <summary>
		/// For the EMBEDDED source type the folder and file are joined with a dot, so App.Res and
		/// a.dll give App.Res.a.dll; any other type joins them as a file system path, so C:\Src and
		/// a.dll give C:\Src\a.dll.
		/// </summary>
		public string Source()
		{
			if (eSourceType == PF_SOURCE_TYPE.EMBEDDED)
			{
				return sSourceFolder + "." + sSourceFile;
			}
			else
			{
				return System.IO.Path.Combine(sSourceFolder, sSourceFile);
			}
		}

		/// <summary>
		/// The path from Source() goes through StrMan.ExpVar before File.Exists, which returns
		/// false instead of throwing for a missing or invalid path.
		/// </summary>
		public bool SourceExists()
		{
			return System.IO.File.Exists(StrMan.ExpVar(this.Source()));
		}

		public string Target()
		{
			return System.IO.Path.Combine(sTargetFolder, sTargetFile);
		}

		public bool TargetExists()
		{
			return System.IO.File.Exists(StrMan.ExpVar(this.Target()));
		}


		#endregion

		#region Accessors
		[XmlAttributeAttribute(DataType = "string")]
		public string SourceFile
		{
			get
			{
				return sSourceFile;
			}
			set
			{
				sSourceFile = value;
			}
		}

		[XmlAttributeAttribute(DataType = "string")]
		public string SourceFolder
		{
			get
			{
				return sSourceFolder;
			}
			set
			{
				sSourceFolder = value;
			}
		}

		[XmlAttributeAttribute(DataType = "string")]
		public string TargetFile
		{
			get
			{
				return sTargetFile;
			}
			set
			{
				sTargetFile = value;
			}
		}

		[XmlAttributeAttribute(DataType = "string")]
		public string TargetFolder
		{
			get
			{
				return sTargetFolder;
			}
			set
			{
				sTargetFolder = value;
			}
		}

		[XmlAttributeAttribute(DataType = "string")]
		public string BackupFolder
		{
			get
			{
				return sBackupFolder;
			}
			set
			{
				sBackupFolder = value;
			}
		}

		[XmlAttributeAttribute(DataType = "boolean")]
		public bool Backup
		{
			get
			{
				return bBackup;
			}
			set
			{
				bBackup = value;
			}
		}

		[XmlAttributeAttribute(DataType = "boolean")]
		public bool MustExist
		{
			get
			{
				return bMustExist;
			}
			set
			{
				bMustExist = value;
			}
		}

		[XmlAttributeAttribute(DataType = "boolean")]
		public bool DeployOnlyIfFound
		{
			get
			{
				return bDeployOnlyIfFound;
			}
			set
			{
				bDeployOnlyIfFound = value;
			}
		}

		[XmlAttributeAttribute(DataType="boolean")]
		public bool GACInstall
		{
			get
			{
				return bGACInstall;
			}
			set
			{
				bGACInstall = value;
			}
		}

		[XmlAttributeAttribute(DataType = "boolean")]
		public bool RegisterAssembly
		{
			get
			{
				return bRegisterAssembly;
			}
			set
			{
				bRegisterAssembly = value;
			}
		}

		[XmlAttributeAttribute(DataType="boolean")]
		public bool ComRegister
		{
			get
			{
				return bComRegister;
			}
			set
			{
				bComRegister = value;
			}
		}

		[XmlAttributeAttribute(DataType="boolean")]
		public bool IsCountrySpecific
		{
			get
			{
				return bIsCountrySpecific;
			}
			set
			{
				bIsCountrySpecific = value;
			}
		}

		[XmlAttributeAttribute(DataType = "boolean")]
		public bool IgnoreDateTimeCheck
		{
			get
			{
				return bIgnoreDateTimeCheck;
			}
			set
			{
				bIgnoreDateTimeCheck = value;
			}
		}

		/// <summary>
		/// XmlIgnore keeps the deployed state out of the written XML, so a reloaded PatchFile
		/// starts with it false.
		/// </summary>
		[XmlIgnoreAttribute()]
		public bool Deployed
		{
			get
			{
				return bDeployed;
			}
			set
			{
				bDeployed = value;
			}
		}

		/// <summary>
		/// With no attribute marker, XmlSerializer writes this as a child element holding the enum
		/// name instead of as an attribute.
		/// </summary>
		public PF_SOURCE_TYPE SourceType
		{
			get
			{
				return eSourceType;
			}
			set
			{
				eSourceType = value;
			}
		}

		/// <summary>
		/// Null or empty text clears the bound and reads back as an empty string; other text goes
		/// through the Version constructor, which throws on malformed input such as 1.x, so a bad
		/// manifest value fails during deserialization.
		/// </summary>
		[XmlAttributeAttribute(DataType="string")]
		public string MinVersion
		{
			get
			{
				if (vMinVersion!=null)
					return vMinVersion.ToString();
				
				return "";
			}
			set
			{
				if (value != null && value != "")
					vMinVersion = new Version(value);
				else
					vMinVersion = null;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string MaxVersion
		{
			get
			{
				if (vMaxVersion!=null)
					return vMaxVersion.ToString();

				return "";
			}
			set
			{
				if (value != null && value != "")
					vMaxVersion = new Version(value);
				else
					vMaxVersion = null;
			}
		}

		/// <summary>
		/// Uses the same string handling as MinVersion; Initialize sets the backing value to null,
		/// so it reads as empty until something assigns it.
		/// </summary>
		[XmlAttributeAttribute(DataType="string")]
		public string SourceVersion
		{
			get
			{
				if (vSourceVersion!=null)
					return vSourceVersion.ToString();
				
				return "";
			}
			set
			{
				if (value != null && value != "")
					vSourceVersion = new Version(value);
				else
					vSourceVersion = null;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string TargetVersion
		{
			get
			{
				if (vTargetVersion!=null)
					return vTargetVersion.ToString();
				
				return "";
			}
			set
			{
				if (value != null && value != "")
					vTargetVersion = new Version(value);
				else
					vTargetVersion = null;
			}
		}
      
		/// <summary>
		/// Null is normalized to an empty string on both read and write, so the getter never
		/// returns null.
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
}
