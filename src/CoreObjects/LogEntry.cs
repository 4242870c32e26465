/*
 * Records one log message with its type and creation time, plus optional message-box settings for
 * showing it to the user. The constructors chain: the two-argument one stamps DateTime.Now and
 * turns display off, the Caption one turns display on, and the five-argument one adds buttons and
 * icon.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Sage.Install.Sparrow.CoreObjects
{
	[Serializable()]
	public class LogEntry
	{
		private string sMessage;
		private bool bDisplay;
		private bool bAutoDisplayType;
		private DateTime dEntryTime;
		private ENTRY_TYPE eEntryType;
		private string sMbCaption;
		private MessageBoxButtons mbButtons;
		private MessageBoxIcon mbIcon;

		public LogEntry()
		{
		}

		public LogEntry(string Message, ENTRY_TYPE EntryType)
		{
			this.eEntryType = EntryType;
			this.sMessage = Message;
			this.dEntryTime = DateTime.Now;
			this.bDisplay = false;
			this.sMbCaption = "";


		}

		public LogEntry(string Message, ENTRY_TYPE EntryType, string Caption):this(Message, EntryType)
		{
			this.bDisplay = true;
			this.bAutoDisplayType = false;
			this.sMbCaption = Caption;
		}

		public LogEntry(string Message, ENTRY_TYPE EntryType, string Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon):this(Message, EntryType, Caption)
		{
			this.bAutoDisplayType = false;
			this.sMbCaption = Caption;
			this.mbButtons = Buttons;
			this.mbIcon = Icon; 
		}

		public string EntryTime
		{
			get{return this.dEntryTime.ToString();}
			// The empty setters exist so XmlSerializer, which writes only read/write properties,
			// includes these values; anything read back from XML is discarded.
			set{}
		}
		public ENTRY_TYPE EntryType
		{
			get{return this.eEntryType;}
			set{}
		}
		public bool DisplayToUser
		{
			get{return this.bDisplay;}
			set{}
		}
		public string Message
		{
			get{return this.sMessage;}
			set{}
		}
		public string Caption
		{
			get{return this.sMbCaption;}
			set{}
		}

		/// <summary>
		/// Excluded from XML, so only entries built in memory carry these message-box settings.
		/// </summary>
		[XmlIgnoreAttribute]
		public MessageBoxButtons Buttons
		{
			get{return this.mbButtons;}
			set{}
		}

		[XmlIgnoreAttribute]
		public MessageBoxIcon Icon
		{
			get{return this.mbIcon;}
			set{}
		}

		[XmlIgnoreAttribute]
		public bool AutoDisplayType
		{
			get{return this.bAutoDisplayType;}
			set{}
		}

	}
}
