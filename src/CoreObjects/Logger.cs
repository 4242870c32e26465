using System;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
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
	#region Logger Class

	/*CLASS Logger*/
	[Serializable()]
	[System.Xml.Serialization.XmlRootAttribute("PatchLog", IsNullable=false)]
	public class Logger
	{                       
		#region Private Data
			/// <summary>
			/// Set by the constructor and by WriteXML; the span between them is what the written
			/// log reports as start and end.
			/// </summary>
			private DateTime dStartTime;
			private DateTime dEndTime;
	        
			private string sPatchName;
			private string sPatchVersion;
			private string sPatchSuiteBuild;
		#endregion

		#region Public Data
			/// <summary>
			/// Every entry passed to AddLogEntry is kept here, whether or not a dialog is shown.
			/// Entries are serialized as LogEntries/LogEntry in the order they were added.
			/// </summary>
			[XmlArrayItemAttribute("LogEntry", typeof(LogEntry))]
			[XmlArrayAttribute("LogEntries")]
			public ArrayList LogEntries = new ArrayList();
	        
			/// <summary>
			/// Only show_all_dialogs lets AddLogEntry and WriteXML raise message boxes. Any other
			/// mode keeps logging but shows nothing.
			/// </summary>
			public DIALOG_MODE DialogMode;
		#endregion

		#region Constructors
			/// <summary>
			/// The start time is taken here, not at the first entry, so any time before logging
			/// begins counts toward the run.
			/// </summary>
			public Logger()
			{
		        //starting timestamp
				this.dStartTime = DateTime.Now;
		        
				//dialog display mode
				this.DialogMode = DIALOG_MODE.show_all_dialogs;
			}

			public Logger(DIALOG_MODE dmUseDialogMode)
			{
				//starting timestamp
				this.dStartTime = DateTime.Now;

				//dialog display mode
				this.DialogMode = dmUseDialogMode;
			}

		#endregion

		#region Log entry functions

		public DialogResult AddLogEntry(string Message)
		{
			//creates a standard message entry that is not shown to the user
			return AddLogEntry(Message, ENTRY_TYPE.STANDARD_MESSAGE);
		}

		public DialogResult AddLogEntry(string Message, ENTRY_TYPE EntryType)
		{
			//creates a log entry with the message and entry type passed in
			LogEntry theEntry = new LogEntry(Message, EntryType);
			return AddLogEntry(theEntry);
		}

		public DialogResult AddLogEntry(string Message, ENTRY_TYPE EntryType, string Caption)
		{
			//creates a log entry with the message and entry type passed in
			LogEntry theEntry = new LogEntry(Message, EntryType, Caption);
			return AddLogEntry(theEntry);
		}

		public DialogResult AddLogEntry(string Message, ENTRY_TYPE EntryType, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon)
		{
			LogEntry theEntry = new LogEntry(Message, EntryType, Caption, Buttons, Icon);
			return AddLogEntry(theEntry);
		}

		/// <summary>
		/// The entry is stored before any dialog, so it is logged even when display is suppressed.
		/// Returns OK whenever no box is shown: the entry is not for display, dialogs are
		/// suppressed, or an automatic entry type has no case below.
		/// </summary>
		public DialogResult AddLogEntry(LogEntry inLogEntry)
		{
			DialogResult dRetVal = DialogResult.OK;

			//entry is added into the arraylist
			LogEntries.Add(inLogEntry);

			//check to see if we should show a dialog
			if (inLogEntry.DisplayToUser)
			{
				//check to see if the default message and icon be used
				if (inLogEntry.AutoDisplayType)
				{
					//if the dialog mode is appropriate, show a dialog
					if (DialogMode == DIALOG_MODE.show_all_dialogs)
					{
						// ServiceNotification puts the box on the active desktop even when this
						// process has no window of its own.
						switch (inLogEntry.EntryType) //use our default caption, buttons, & icons for the dialog type
						{
							case ENTRY_TYPE.STANDARD_MESSAGE:
								dRetVal = MessageBox.Show(inLogEntry.Message, "Replace this caption", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								break;
							case ENTRY_TYPE.FATAL_ERROR:
								dRetVal = MessageBox.Show(inLogEntry.Message, "A Fatal Error Was Encountered", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								break;
							case ENTRY_TYPE.FATAL_EXCEPTION:
								dRetVal = MessageBox.Show(inLogEntry.Message, "A Fatal Exception Was Encountered", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								break;
							case ENTRY_TYPE.GENERAL_ERROR:
								dRetVal = MessageBox.Show(inLogEntry.Message, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								break;
							case ENTRY_TYPE.GENERAL_EXCEPTION:
								dRetVal = MessageBox.Show(inLogEntry.Message, "Exception!", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
								break;
						}
					}
					else
					{
						dRetVal = DialogResult.OK;
					}
				}
				else	//use the message and other data that was passed in
				{
					//if the dialog mode is appropriate, show a dialog
					if (DialogMode == DIALOG_MODE.show_all_dialogs)
					{
						// Caption, buttons and icon are used as given, so the result can be
						// Cancel, Yes, No and so on, not only OK.
						dRetVal = MessageBox.Show(inLogEntry.Message, inLogEntry.Caption, inLogEntry.Buttons, inLogEntry.Icon, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
					}
					else
					{
						dRetVal = DialogResult.OK;
					}
				}
			}

			return dRetVal;
		}
		#endregion

		#region Log XML Functions
		/// <summary>
		/// Stamps the patch identity and end time onto this log, then writes it with a stylesheet
		/// reference. Any failure is caught here and never reaches the caller. In silent modes
		/// nothing is shown either.
		/// </summary>
		public void WriteXML(Patch patch, string FQFile)
		{
			try
			{
				string sLine;

				//write out a readable xml file
				string sFQTempFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(FQFile), "Temp.log");

				//set private fields that we want to have written out
				sPatchName = patch.Name;
				sPatchVersion = patch.PatchVersion;
				sPatchSuiteBuild = patch.PatchSuiteBuild;

				//set the end time for this log
				this.dEndTime = DateTime.Now;

				//first, write out the prettified xml (without the xsl bit)
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(Logger));
				// Temp.log has a fixed name in the target's folder, so each call overwrites it.
				using (TextWriter tw = new StreamWriter(sFQTempFile))
					xmlSerializer.Serialize(tw, this);

				//now, read that file in, and modify it to create the true log file with the xsl in it
				using (TextReader tr = new StreamReader(sFQTempFile))
				using (TextWriter tw2 = new StreamWriter(FQFile))
				{
					sLine = tr.ReadLine();
					tw2.WriteLine(sLine);
					// The stylesheet instruction goes after the first line because the XML
					// declaration that XmlSerializer writes there must stay first in the file.
					tw2.WriteLine("<?xml-stylesheet type=\"text/xsl\" href=\"PatchLog.xsl\"?>");
					while ((sLine = tr.ReadLine()) != null)
					{
						tw2.WriteLine(sLine);
					}
				}

				//delete the temp file
				File.Delete(sFQTempFile);
			}
			catch
			{
				if (this.DialogMode == DIALOG_MODE.show_all_dialogs)
				{
					MessageBox.Show(Errors.ERROR_LOGFILE_WRITING, Errors.ERROR_LOGFILE_WRITING, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Builds "&lt;patch name&gt; MM-dd-yyyy-HH-mm-ss.xml" under toFolder. For example, patch
		/// Foo at 14:05:09 ends in "-14-05-09.xml". Hours use the 24-hour clock and hyphens keep
		/// the name valid, but two calls within the same second give the same name.
		/// </summary>
		public string GetNewXMLLogName(Patch patch, string toFolder)
		{
			System.DateTime dt = System.DateTime.Now;
			string tempFile = string.Format(patch.Name + " {0}.xml", dt.ToString("MM-dd-yyyy-HH-mm-ss"));

			return System.IO.Path.Combine(toFolder, tempFile);
		}
		#endregion

		#region Accessors
			/// <summary>
			/// Written with DateTime's default ToString, so the format follows the current culture.
			/// </summary>
			[XmlAttributeAttribute(DataType="string")]
			public string StartTime
			{
				get
				{
					return dStartTime.ToString();
				}
				// XmlSerializer writes only public properties that have both get and set. These
				// setters therefore exist but discard their value, and times read back from a log
				// are lost.
				set
				{
				}
			}

			[XmlAttributeAttribute(DataType="string")]
			public string EndTime
			{
				get
				{
					return dEndTime.ToString();
				}
				set
				{
				}
			}

			[XmlAttributeAttribute(DataType="string")]
			public string PatchName
			{
				get
				{
					return sPatchName;
				}
				set
				{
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
				}
			}
		#endregion
	}
	#endregion
}
