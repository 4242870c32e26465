/*
 * Reads licensing data for one application from a native installer library, keyed by an
 * application abbreviation and an accounting folder: registration name, number of uses, activation
 * state and country code. Initialize validates and stores the inputs, then calls the native
 * readers and caches their results in private fields. The read-only properties return those cached
 * fields, and assignments to them are ignored. The country properties instead call the native
 * library on every read. Reload repeats Initialize with the stored inputs, and
 * TransferActivationInformation copies activation data from another application into this one
 * before reloading.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Sage.Install.Sparrow.CoreObjects
{
	/// <summary>
	/// Summary description for tsScreenFile.
	/// </summary>
	[Serializable]
	public sealed class tsScreenFile
	{
		#region -- P/Invoke Declarations --

		/// <summary>
		/// Each export takes the application abbreviation and a folder first and returns an int
		/// status that the callers compare against a failure code; values come back through out
		/// parameters or a caller-sized StringBuilder.
		/// </summary>
		[DllImport("Tsnstall.dll", CallingConvention = CallingConvention.StdCall)]
		private static extern int TSD_GetCountryCode(string sAppAbbr,
			string sPath,
			out IntPtr ipReturnedCountryCode);

		[DllImport("Tsnstall.dll", CallingConvention=CallingConvention.StdCall)]
		private static extern int TSD_GetRegName(string sAppAbbr,
			string sPath,
			StringBuilder sbRegistrationName);

		[DllImport("Tsnstall.dll", CallingConvention=CallingConvention.StdCall)]
		private static extern int TSD_GetNumUses(string sAppAbbr,
			string sPath,
			out IntPtr iNumUses);

		[DllImport("Tsnstall.dll", CallingConvention = CallingConvention.StdCall)]
		private static extern int TSD_GetOldActivation(string sAppAbbr,
			string sPath,
			StringBuilder sbRegistrationName,
			out IntPtr ipNumUsers, 
			out IntPtr ipActivationCode);

		[DllImport("Tsnstall.dll", CallingConvention=CallingConvention.StdCall)]
		private static extern int TSD_SaveActivation(string sAppAbbr,
			string sPath,
			string sRegistrationName,
			int iNumUses,
			int iActivationCode,
			int iUpgrade);

		#endregion

		#region -- Constructors --
		/// <summary>
		/// Leaves every field at its default, so Initialized is false and Reload does nothing until
		/// Initialize is called.
		/// </summary>
		public tsScreenFile(){}

		public tsScreenFile(string sScreenFile, string sAccountingPath, string sApplicationAbbreviation)
		{
			try
			{
				this.Initialize(sScreenFile, sAccountingPath, sApplicationAbbreviation);
			}
			catch(Exception e)
			{
				// Any failure inside Initialize, including native read errors, is rethrown with
				// the screen file name in the message.
				throw new ApplicationException(
					String.Format(Resources.Errors.FAILURE_SCREENFILE_INITIALIZATION, sScreenFile),
					e);
			}
		}
		#endregion

		#region -- Public Methods --
		/// <summary>
		/// Returns true only when the screen file was accepted and the abbreviation is non-empty;
		/// the native reads run even when it returns false.
		/// </summary>
		public bool Initialize(string sScreenFile, string sAccountingPath, string sApplicationAbbreviation)
		{
			// Cleared first so that, if one of the reads below throws, Initialized stays false.
			bInitialized = false;
			sAppAbbreviation = sApplicationAbbreviation;
	
			// A folder that does not exist is not stored, so sAccPath keeps its previous value,
			// which is empty on a first call.
			if(System.IO.Directory.Exists(sAccountingPath))
			{
				sAccPath = sAccountingPath;
			}

			// The file is accepted only if it exists and its name ends in .scr in any letter case,
			// such as SETUP.SCR; otherwise sFile keeps its previous value.
			if(System.IO.File.Exists(sScreenFile) && sScreenFile.ToLower().EndsWith(".scr"))
			{
				sFile = sScreenFile;
			}

			// Each read calls the native library and throws on failure, in which case the fields
			// assigned after it keep their previous values.
			sRegistrationName = GetRegistrationName();
			iNumberOfUses = GetNumberOfUses();
			bActivated = GetActivationStatus();

			if(sFile != "" && sAppAbbreviation != "")
			{
				bInitialized = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Re-reads everything with the stored file, folder and abbreviation; an instance that was
		/// never successfully initialized returns false without calling native code.
		/// </summary>
		public bool Reload()
		{
			if(this.Initialized)
				return this.Initialize(this.File, this.AccountingPath, this.AppAbbreviation);

			return false;
		}

		#endregion

		#region -- Public Properties --

		/// <summary>
		/// Not cached: every read makes a native call, and any failure surfaces as an
		/// ApplicationException naming the abbreviation.
		/// </summary>
		public bool IsCountryCodeUS
		{ 
			get 
			{
				try
				{
					if(((int)CountryCode.UnitedStates) == this.GetCountryCode())
						return true;
					
					return false;
				}
				catch(Exception e)
				{
					throw new ApplicationException(
						String.Format(Resources.Errors.FAILURE_SCREENFILE_READINGCOUNTRY, sAppAbbreviation),
						e);
				}
			} 
			set
			{
				//nothing
			} 
		}

		/// <summary>
		/// Same pattern as IsCountryCodeUS, compared against the Canada value of the private enum.
		/// </summary>
		public bool IsCountryCodeCanada
		{ 
			get 
			{
				try
				{
					if(((int)CountryCode.Canada) == this.GetCountryCode())
						return true;
					
					return false;
				}
				catch(Exception e)
				{
					throw new ApplicationException(
						String.Format(Resources.Errors.FAILURE_SCREENFILE_READINGCOUNTRY, sAppAbbreviation),
						e);
				}
			} 
			set
			{
				//nothing
			} 
		}

		/// <summary>
		/// Same pattern again, compared against the Australia value.
		/// </summary>
		public bool IsCountryCodeAustralia
		{ 
			get 
			{
				try
				{
					if(((int)CountryCode.Australia) == this.GetCountryCode())
						return true;
					
					return false;
				}
				catch(Exception e)
				{
					throw new ApplicationException(
						String.Format(Resources.Errors.FAILURE_SCREENFILE_READINGCOUNTRY, sAppAbbreviation),
						e);
				}
			} 
			set
			{
				//nothing
			} 
		}

		#endregion

		#region -- Property Helpers --
		/// <summary>
		/// Reads from a screen subfolder of the accounting path rather than the path itself. A
		/// failure code from the native call yields false instead of an exception, and any nonzero
		/// activation code counts as activated.
		/// </summary>
		private bool GetActivationStatus()
		{
			try
			{
				// The native call writes into this 31-character buffer; of everything read here
				// only the activation code is tested and nothing is stored.
				StringBuilder sRegistrationName = new StringBuilder(31);
				IntPtr iNumberOfUsers = new IntPtr(0);
				IntPtr iActivationCode = new IntPtr(0);

				if(-1 == TSD_GetOldActivation(sAppAbbreviation, Path.Combine(this.AccountingPath, "screen"), sRegistrationName, out iNumberOfUsers, out iActivationCode))
				{
					return false;
				}

				if(0 != iActivationCode.ToInt32())
					return true;

				return false;
			}
			catch(Exception e)
			{
				throw new ApplicationException(
					String.Format(Resources.Errors.FAILURE_SCREENFILE_READINGACTIVATION, sAppAbbreviation),
					e);
			}
		}

		/// <summary>
		/// A failure code is turned into an exception, which the catch then wraps again, so callers
		/// see the registration-name message with the read failure as inner exception.
		/// </summary>
		private string GetRegistrationName()
		{
			StringBuilder sbRegistrationName = new StringBuilder(31);

			try
			{
				if(-1 == TSD_GetRegName(sAppAbbreviation, this.sAccPath, sbRegistrationName))
				{
					throw new ApplicationException(String.Format(Resources.Errors.FAILURE_SCREENFILE_READING, this.File));
				}

				return sbRegistrationName.ToString();
			}
			catch(Exception e)
			{
				throw new ApplicationException(
					String.Format(Resources.Errors.FAILURE_SCREENFILE_REGISTRATIONNAME, sAppAbbreviation),
					e);
			}
		}

		/// <summary>
		/// Returns the raw country value that the IsCountryCode properties compare with the private
		/// enum; errors are wrapped in a general install exception.
		/// </summary>
		private int GetCountryCode()
		{
			IntPtr ipCountryCode = new IntPtr(0);

			try
			{
				if(-1 == TSD_GetCountryCode(this.sAppAbbreviation, this.sAccPath, out ipCountryCode))
				{
					throw new ApplicationException(String.Format(Resources.Errors.FAILURE_SCREENFILE_READING, this.File));
				}

				return ipCountryCode.ToInt32();
			}
			catch(Exception e)
			{
				throw new ApplicationException(Resources.Exceptions.INSTALL_GENERAL_EXCEPTION, e);
			}
		}

		/// <summary>
		/// Returns the count written through the out pointer, converted with ToInt32; errors are
		/// wrapped in a general install exception.
		/// </summary>
		private int GetNumberOfUses()
		{
			try
			{
				IntPtr ipNumUses = new IntPtr(0);

				if(-2 == TSD_GetNumUses(this.sAppAbbreviation, this.sAccPath, out ipNumUses))
				{
					throw new ApplicationException(String.Format(Resources.Errors.FAILURE_SCREENFILE_READING, this.File));
				}

				return ipNumUses.ToInt32();
			}
			catch(Exception e)
			{
				throw new ApplicationException(Resources.Exceptions.INSTALL_GENERAL_EXCEPTION, e);
			}
		}

		#endregion

		#region -- Transfers --
		/// <summary>
		/// Reads the activation stored for another application and folder, then saves it under this
		/// instance's abbreviation and accounting path with the last argument set to 1. It then
		/// reloads, so the cached properties reflect the copy. Failures of either native call throw
		/// without wrapping. The return value comes from Reload, so an uninitialized instance
		/// returns false even after a successful save.
		/// </summary>
		public bool TransferActivationInformation(string sAbbreviation, string sPath)
		{
			StringBuilder sbRegistrationName = new StringBuilder(31);
			IntPtr iNumberOfUsers = new IntPtr(0);
			IntPtr iActivationCode = new IntPtr(0);

			if(-1 == TSD_GetOldActivation(sAbbreviation, sPath, sbRegistrationName, out iNumberOfUsers, out iActivationCode))
			{
				throw new ApplicationException(String.Format(Resources.Errors.FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_2, sAbbreviation));
			}

			if(-1 == TSD_SaveActivation(this.sAppAbbreviation, this.sAccPath, sbRegistrationName.ToString(), iNumberOfUsers.ToInt32(), iActivationCode.ToInt32(), 1))
			{
				throw new ApplicationException(String.Format(Resources.Errors.FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_3, sAbbreviation, this.File));
			}

			return this.Reload();
		}

		#endregion

		#region -- Private Enums --
		/// <summary>
		/// Values the native country code is compared with; a code matching none of them makes all
		/// three IsCountryCode properties false.
		/// </summary>
		private enum CountryCode
		{
			UnitedStates	= 0,
			Canada			= 2,
			Australia		= 61
		}
		#endregion

		#region -- Public Properties --

		public bool Initialized
		{
			get
			{
				return bInitialized;
			}
			set
			{
				//nothing
			}
		}

		public string File
		{
			get
			{
				return sFile;
			}
			set
			{
				//nothing
			}
		}

		public string AccountingPath
		{
			get
			{
				return sAccPath;
			}
			set
			{
				//nothing
			}
		}

		public string AppAbbreviation
		{
			get
			{
				return sAppAbbreviation;
			}
			set
			{
				//nothing
			}
		}

		public string RegistrationName
		{
			get
			{
				return sRegistrationName;
			}
			set
			{
				//nothing
			}
		}

		public int NumberOfUses
		{
			get
			{
				return iNumberOfUses;
			}
			set
			{
				//nothing
			}
		}

		public bool Activated
		{
			get
			{
				return bActivated;
			}
			set
			{
				//nothing
			}
		}
		#endregion

		/// <summary>
		/// Stays -1 until Initialize reads a count; the string fields start empty, which Initialize
		/// treats as not set.
		/// </summary>
		private int iNumberOfUses = -1;
		private bool bInitialized = false;

		private string sFile = "";
		private string sAppAbbreviation = "";
		private string sAccPath = "";
		private string sRegistrationName = "";
		private bool bActivated = false;


	}
}
