/*
 * Holds one prompt that DialogManager.DisplayInputDialogs shows to the user, filled from XML
 * attributes. That method switches on DialogType, shows DialogText and Caption in an input box
 * with VariableValue as the default answer, writes the answer back into VariableValue and
 * registers it under VariableName with StrMan.AddVariable. MustExist only matters for PATH_INPUT
 * prompts.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Sage.Install.Sparrow.CoreObjects
{
	[Serializable()]
	public class CustomDialog
	{
		private string sName;
		private string sDisplayStage;
		private string sDialogType;
		private string sCaption;
		private string sDialogText;
		private string sButtons;
		private string sVariableName;
		/// <summary>
		/// Starts as the default text offered in the input box and is replaced by what the user
		/// entered, so a later read returns the answer rather than the configured default.
		/// </summary>
		private string sVariableValue;
		/// <summary>
		/// For PATH_INPUT, true makes the prompt repeat until an existing directory is entered;
		/// false lets an empty answer through, stored as FOLDER_NOT_FOUND.
		/// </summary>
		private bool bMustExist;

		//-------------------------------------------------------------------------------------
		// Don't use this constructor!!!!!
		// This is here so System.Xml.Serialization can serialize this object... it can't serialize
		// objects that have constructors with parameters. 
		//-------------------------------------------------------------------------------------
		public CustomDialog()
		{
		}

		//-------------------------------------------------------------------------------------
		// General Purpose custom constructor.  
		//-------------------------------------------------------------------------------------
		public CustomDialog(
			string Name, 
			string DisplayStage, 
			string DialogType, 
			string Caption, 
			string DialogText, 
			string Buttons, 
			string VariableName, 
			string VariableValue,
			bool MustExist)
		{
			// Goes through the Name property, whose setter only stores into sName, so this matches
			// the direct field writes below.
			this.Name = Name;
			this.sDisplayStage = DisplayStage;
			this.sDialogType = DialogType;
			this.sCaption = Caption;
			this.sDialogText = DialogText;
			this.sButtons = Buttons;
			this.sVariableName = VariableName;
			this.sVariableValue = VariableValue;
			this.bMustExist = MustExist;
		}

		//-------------------------------------------------------------------------------------
		// Properties
		//-------------------------------------------------------------------------------------

		//NAME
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
		public string DisplayStage
		{
			get
			{
				return sDisplayStage;
			}
			set
			{
				sDisplayStage = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string DialogType
		{
			get
			{
				return sDialogType;
			}
			set
			{
				sDialogType = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Caption
		{
			get
			{
				return sCaption;
			}
			set
			{
				sCaption = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string DialogText
		{
			get
			{
				return sDialogText;
			}
			set
			{
				sDialogText = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Buttons
		{
			get
			{
				return sButtons;
			}
			set
			{
				sButtons = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string VariableName
		{
			get
			{
				return sVariableName;
			}
			set
			{
				sVariableName = value;
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string VariableValue
		{
			get
			{
				return sVariableValue;
			}
			set
			{
				sVariableValue = value;
			}
		}

		[XmlAttributeAttribute(DataType="boolean")]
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
	}

	/// <summary>
	/// DialogType is matched against these constants by an exact, case-sensitive string switch; any
	/// other value, such as text_input, makes DisplayInputDialogs skip the dialog without prompting
	/// or setting a variable.
	/// </summary>
	public struct DIALOG_TYPES
	{
		public const string TEXT_INPUT = "TEXT_INPUT";
		public const string PATH_INPUT = "PATH_INPUT";

		public DIALOG_TYPES(string s)
		{
		}
	}
}
