using System;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Sage.Install.Sparrow.CoreObjects
{
	/// <summary>
	/// Describes one process that must not be running. The parameterless constructor gives every
	/// field a default, so XML attributes left out keep those defaults.
	/// </summary>
	[Serializable()]    
	public class BannedProcess
	{
		private string _sName;
		private BANNED_PROC_HANDLING _eHandling;
		private string _sFailureMessage;
		private string _sAdviceMessage;

		public BannedProcess()
		{
            this._sName = "NoName";
            this._eHandling = BANNED_PROC_HANDLING.LOG_ONLY;
            this._sFailureMessage = "Default Failure Message.";
            this._sAdviceMessage = "Default Advice Message";
		}

		/// <summary>
		/// Chains to this() first, so any field not assigned below still holds its default.
		/// </summary>
		public BannedProcess(string sName, BANNED_PROC_HANDLING eHandling, string sFailureMessage, string sAdviceMessage): this()
		{
			this._sName = sName;
			this._eHandling = eHandling;
			this._sFailureMessage = sFailureMessage;
			this._sAdviceMessage = sAdviceMessage; 
		}

		public BANNED_PROC_HANDLING GetHandlingType()
		{
			return this._eHandling;
		}

		/// <summary>
		/// Returns true if any running process matches Name, ignoring case. For example,
		/// "NOTEPAD.exe" matches a process named "notepad".
		/// </summary>
		public bool IsRunning()
		{
			bool bIsRunning;
			try
			{
				bIsRunning = false; 

				Process[] arrProcessList = Process.GetProcesses();
				foreach(Process pProcess in arrProcessList)
				{
                    //	Below, we're checking 3 cases:
					//	A) If the desired process name is "Notepad", then the netry in the array will compare equal. 
					//	B) If the desired process name is "Notepad.exe", then the netry in the array will be  "Notepad" and we have add the ".exe" to the compare as below.
					//	C) If the desired process name is "Notepad.dll", then the netry in the array will be  "Notepad" and we have add the ".dll" to the compare as below.
					//	The current below code will check all 3 of those cases so we don't need to specify the process name in all 3 ways in the configuration file. 
					if ( (pProcess.ProcessName.ToLower() == this._sName.ToLower() ) 
					|| (pProcess.ProcessName.ToLower() + ".exe" ==  this._sName.ToLower() ) 
					|| (pProcess.ProcessName.ToLower() + ".dll" ==  this._sName.ToLower() ) )
					{
						bIsRunning = true; 
						// Stops at the first match. Duplicate processes with the same name don't
						// change the result.
						break;
					}
				}
			}
			catch(Exception)
			{
				bIsRunning = false; 
			}

			return bIsRunning; 
		}

		#region Properties

		[XmlAttributeAttribute(DataType="string")]
		public string Name
		{
			get{return _sName;}
			set{_sName = value;}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string Handling
		{
			get
			{
				return this._eHandling.ToString();
			}
			set
			{
				// The match is exact and case-sensitive. Null or any other text is ignored, so the
				// earlier value stays (LOG_ONLY by default).
				switch(value)
				{
					case "ABORT":
                        this._eHandling = BANNED_PROC_HANDLING.ABORT;
                        break;
                    case "LOG_ONLY":
                        this._eHandling = BANNED_PROC_HANDLING.LOG_ONLY;
                        break;
                    case "RETRY":
                        this._eHandling = BANNED_PROC_HANDLING.RETRY;
						break;
					default:
						break;
				}
			}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string FailureMessage
		{
			get{return _sFailureMessage;}
			set{_sFailureMessage = value;}
		}

		[XmlAttributeAttribute(DataType="string")]
		public string AdviceMessage
		{
			get{return _sAdviceMessage;}
			set{_sAdviceMessage = value;}
		}
		#endregion
	}
}
