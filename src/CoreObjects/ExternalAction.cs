/*
 * Describes one external step attached to a product, filled from XML attributes and run by
 * ExternalActionManager.LaunchExternalActions when the machine matches AppliesToConfigurations.
 * That method reads ActionType, File, Flags, Wait, Name and AppliesToConfigurations.
 */
using System;
using System.Xml.Serialization;

namespace Sage.Install.Sparrow.CoreObjects
{
	public class ExternalAction
	{
		private string sName;
		private string sActionType;
		private string sActionStage;
		private string sFile;
		private string sFlags;
		private bool bWait;
		private string sAppliesToConfigurations;

		public ExternalAction()
		{
			sName = "";
			sActionType = "";
			sActionStage = "";
			sFile = "";
			sFlags = "";
			sAppliesToConfigurations = "";
			// Defaults are empty strings and Wait true; XmlSerializer leaves a property at this
			// value when its attribute is absent from the XML.
			bWait = true;
		}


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
		public string ActionType
		{
			get
			{
				return sActionType;
			}
			set
			{
				sActionType = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string ActionStage
		{
			get
			{
				return sActionStage;
			}
			set
			{
				sActionStage = value;
			}
		}


		[XmlAttributeAttribute(DataType="string")]
		public string File
		{
			get
			{
				return sFile;
			}
			set
			{
				sFile = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Flags
		{
			get
			{
				return sFlags;
			}
			set
			{
				sFlags = value;
			}
		}

		[XmlAttributeAttribute(DataType="boolean")]
		public bool Wait
		{
			get
			{
				return bWait;
			}
			set
			{
				bWait = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string AppliesToConfigurations
		{
			get
			{
				// Both accessors turn null into an empty string, so the value handed to
				// IsMachineInAValidConfiguration is never null.
				if(this.sAppliesToConfigurations == null)
				{
					this.sAppliesToConfigurations = ""; 
				}
				return (this.sAppliesToConfigurations);
			}
			set
			{
				if(value == null)
				{
					this.sAppliesToConfigurations = ""; 
				}
				else
				{
					this.sAppliesToConfigurations = value;
				}
			}
		}
	}//ExternalAction class

	/// <summary>
	/// LAUNCH_EXE is the one ActionType the manager's switch acts on; any other value is passed
	/// over without marking the run as failed.
	/// </summary>
	public struct ACTION_TYPES
	{
		public const string LAUNCH_EXE = "LAUNCH_EXE";

		public ACTION_TYPES(string s)
		{
		}
	}
}
