/*
 * Describes a patch manifest as an XML-serializable object. Scalar properties become attributes
 * for identity, suite, version and location, and the four lists become named child elements
 * holding products, banned processes, custom dialogs and registry actions. LoadXML builds a Patch
 * from a manifest file. WriteXML saves one back with a stylesheet instruction inserted after the
 * XML declaration. Both wrap serializer failures in ApplicationException carrying the file path.
 * IsProcessRunning asks each banned process in turn whether it is running, and the backup and
 * updates folders are derived from PatchLocalLocation on each read rather than stored.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;
using System.Xml.Xsl;
using System.IO;
using System.Security;
using Sage.Install.Sparrow;
using Sage.Install.Sparrow.Resources;
using Microsoft.Win32;
using Sage.Install.Sparrow.Libraries;

namespace Sage.Install.Sparrow.CoreObjects
{
	#region Patch Class

	/*CLASS Patch*/
	[Serializable()]
	[System.Xml.Serialization.XmlRootAttribute("Patch", IsNullable=false)]
	public class Patch
	{
		#region Private Data
		/// <summary>
		/// Each string field backs the XML attribute of the matching property below, and those
		/// setters store the value unchanged.
		/// </summary>
		private string sName;
		private string sPatchID;
		private string sDescription;
		private string sCopyright;
		private string sAppliesTo;
		private string sAppliesToConfigurations;    // comma-separated list of configurations
	    
		private string sSuiteName;
		private string sSuiteVersion;
		private string sPatchVersion;
		private string sPatchSuiteBuild;
	    
		private string sPatchLocalLocation;
		private string sPatchRemoteLocation;
	    
		//Add Product Manager Patch Info
		private string sAssociatedApplications;
		private string sPMProductVersionsMustContain;
	    
		private string sSilentMode;
		#endregion

		#region Public Data
		/// <summary>
		/// XmlSerializer writes this as a Products element with one Product child per item; the
		/// typeof argument lets the untyped ArrayList be read back as Product objects.
		/// </summary>
		[XmlArrayAttribute("Products")]
		[XmlArrayItemAttribute("Product", typeof(Product))]
		public ArrayList Products = new ArrayList();

		[XmlArrayItemAttribute("BannedProcess", typeof(BannedProcess))]
		[XmlArrayAttribute("BannedProcesses")]
		public ArrayList BannedProcesses = new ArrayList();
	        
		[XmlArrayAttribute("CustomDialogs")]
		[XmlArrayItemAttribute("CustomDialog", typeof(CustomDialog))]
		public ArrayList CustomDialogs = new ArrayList();

		[XmlArrayItemAttribute("RegistryAction", typeof(RegistryAction))]
		[XmlArrayAttribute("RegistryActions")]
		public ArrayList RegistryActions = new ArrayList();   

		#endregion

		#region Constructors

			/// Default constructor
			public Patch()
			{
			}

			/// Preferred parameterized constructor
			public Patch(string Name, string PatchID, string Description, string Copyright, string AppliesTo, string SuiteName, string SuiteVersion, string PatchVersion, string PatchSuiteBuild, string PatchLocalLocation, string PatchRemoteLocation, string AssociatedApplications, string PMProductVersionsMustContain, string SilentMode)
			{
				// The first eleven values go through the property setters and the last three are
				// written to the fields directly; AppliesToConfigurations is not set here, so it
				// stays null until its getter turns it into an empty string.
				this.Name = Name;
				this.PatchID = PatchID;
				this.Description = Description;
				this.Copyright = Copyright;
				this.AppliesTo = AppliesTo;
				this.SuiteName = SuiteName;
				this.SuiteVersion = SuiteVersion;
				this.PatchVersion = PatchVersion;
				this.PatchSuiteBuild = PatchSuiteBuild;
				this.PatchLocalLocation = PatchLocalLocation;
				this.PatchRemoteLocation = PatchRemoteLocation;
				this.sAssociatedApplications = AssociatedApplications;
				this.sPMProductVersionsMustContain = PMProductVersionsMustContain;
				this.sSilentMode = SilentMode;
			}
		#endregion

		#region XML Functions
		/// <summary>
		/// Returns null when no file exists at the path, so callers must check for null; a file
		/// that exists but cannot be read or deserialized raises ApplicationException with the
		/// original exception as InnerException.
		/// </summary>
		public static Patch LoadXML(string sFullyQualifiedPatchManifestXML)
		{
			if (File.Exists(sFullyQualifiedPatchManifestXML))
			{
				try
				{
					XmlSerializer theSerializer = new XmlSerializer(typeof(Patch));
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTDs in the manifest are skipped and, with no resolver, no external entities
					// or schemas are fetched while reading.
					settings.DtdProcessing = DtdProcessing.Ignore;
					settings.XmlResolver = null;
					using (TextReader tr = new StreamReader(sFullyQualifiedPatchManifestXML))
						return (Patch) theSerializer.Deserialize(XmlReader.Create(tr, settings));
				}
				catch (Exception e)
				{
					//throw a _somewhat_ informative error
					throw new ApplicationException(string.Format(Errors.FAILURE_PATCHMANIFEST_READING, sFullyQualifiedPatchManifestXML), e);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns true as soon as one banned process reports it is running; an empty list gives
		/// false.
		/// </summary>
		public bool IsProcessRunning()
		{
			bool bProcessIsRunning = false;
			
			try
			{
				foreach (BannedProcess theBannedProcess in this.BannedProcesses)
				{
					if (theBannedProcess.IsRunning())
					{
						bProcessIsRunning = true;
						break;
					}
				}
			}
			catch {
				// An exception from any check, even after earlier checks passed, makes the result
				// false instead of propagating.
				bProcessIsRunning = false;
			}

			return bProcessIsRunning;
		}

		/// <summary>
		/// Serializes to a temporary file beside the target, named by appending .tmp
		/// (C:\P\Patch.xml uses C:\P\Patch.xml.tmp), then copies it line by line into the target
		/// with the stylesheet line added; any failure is rethrown as ApplicationException naming
		/// the target path.
		/// </summary>
		public void WriteXML(string sFullyQualifiedPatchManifestXML)
		{
			try
			{
				string sLine;

				//first create an ugly file
				string sTempFile = sFullyQualifiedPatchManifestXML + ".tmp";

				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Patch));
				using (TextWriter tw = new StreamWriter(sTempFile))
					xmlSerializer.Serialize(tw, this);

				//now read that one back in, but this time add another line to the
				//start of it that points to the correct xsl file
				using (TextReader tr = new StreamReader(sTempFile))
				using (TextWriter tw2 = new StreamWriter(sFullyQualifiedPatchManifestXML))
				{
					//first lines of the computer generated file
					sLine = tr.ReadLine();
					// The first line is the XML declaration, and a processing instruction may not
					// come before it, so the stylesheet line is written second.
					tw2.WriteLine(sLine);
					tw2.WriteLine("<?xml-stylesheet type=\"text/xsl\" href=\"PatchManifest.xsl\"?>");
					//append the rest of the file
					while ((sLine = tr.ReadLine()) != null)
					{
						tw2.WriteLine(sLine);
					}
				}

				//cleanup
				File.Delete(sTempFile);
			}
			catch (Exception e)
			{
				//throw a _somewhat_ informative error
				throw new ApplicationException(string.Format(Errors.FAILURE_PATCHMANIFEST_WRITING, sFullyQualifiedPatchManifestXML), e);
			}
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
		public string PatchID
		{
			get
			{
				return sPatchID;
			}
			set
			{
				sPatchID = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Description
		{
			get
			{
				return sDescription;
			}
			set
			{
				sDescription = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Copyright
		{
			get
			{
				return sCopyright;
			}
			set
			{
				sCopyright = value;
			}
		}

		[XmlAttributeAttribute(DataType = "string")]
		public string AppliesTo
		{
			get
			{
				return sAppliesTo;
			}
			set
			{
				sAppliesTo = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string SuiteName
		{
			get
			{
				return sSuiteName;
			}
			set
			{
				sSuiteName = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string SuiteVersion
		{
			get
			{
				return sSuiteVersion;
			}
			set
			{
				sSuiteVersion = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string PatchVersion
		{
			get
			{
				return sPatchVersion;
			}
			set
			{
				sPatchVersion = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string PatchSuiteBuild
		{
			get
			{
				return sPatchSuiteBuild;
			}
			set
			{
				sPatchSuiteBuild = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string PatchLocalLocation
		{
			get
			{
				return sPatchLocalLocation;
			}
			set
			{
				sPatchLocalLocation = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string PatchRemoteLocation
		{
			get
			{
				return sPatchRemoteLocation;
			}
			set
			{
				sPatchRemoteLocation = value;
			}
		}

		/// <summary>
		/// Computed from PatchLocalLocation on every read, so C:\Patches\P1 gives
		/// C:\Patches\P1\Backups; the empty setter and XmlIgnore keep it out of the manifest.
		/// </summary>
		[XmlIgnoreAttribute()]
		public string PatchBackupFolder
		{
			get
			{
				return System.IO.Path.Combine(this.PatchLocalLocation, "Backups");
			}
			set
			{
			}
		}

		/// <summary>
		/// Derived the same way, ending in Updates, and likewise never stored.
		/// </summary>
		[XmlIgnoreAttribute()]
		public string PatchUpdatesFolder
		{
			get
			{
				return System.IO.Path.Combine(this.PatchLocalLocation, "Updates");
			}
			set
			{
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string AssociatedApplications
		{
			get
			{
				return sAssociatedApplications;
			}
			set
			{
				sAssociatedApplications = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string PMProductVersionsMustContain
		{
			get
			{
				return sPMProductVersionsMustContain;
			}
			set
			{
				sPMProductVersionsMustContain = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string SilentMode
		{
			get
			{
				return sSilentMode;
			}
			set
			{
				sSilentMode = value;
			}
		}

		/// <summary>
		/// Null from a missing attribute or from the constructor is normalized to an empty string,
		/// so the getter never returns null.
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
