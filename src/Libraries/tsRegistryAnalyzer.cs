/*
 * Reads install information for the Timberline software under
 * HKEY_LOCAL_MACHINE\Software\Timberline and exposes it as public properties. The constructor
 * opens the root key and its General, OfficeInstalls, OfficeInstalls\Accounting,
 * OfficeInstalls\Estimating and Timberline Office Desktop subkeys through GetKey. It then replaces
 * the Accounting and Estimating fields with their subkeys named by the current version. Properties
 * read on demand from these held keys through GetStringFromRegistryValue (string values, null when
 * absent) or GetFolderFromRegistryValue (existing folders with a trailing separator, ""
 * otherwise), and most of them turn failures into "" or false. StrMan's static constructor creates
 * one instance and turns each public property except Initialized into a "[Name]" variable,
 * skipping any whose value is null or throws.
 */
using System;
using Microsoft.Win32;
using System.IO;

namespace Sage.Install.Sparrow.Libraries
{
    [Serializable()]
    public sealed class tsRegistryAnalyzer
    {
        /// <summary>
        /// Set only when the root Software\Timberline key was found, so the other keys may still be
        /// null while this is true.
        /// </summary>
        bool bInitialized = false;

        /// <summary>
        /// These keys stay open for the object's lifetime; no member of this class closes them
        /// after construction.
        /// </summary>
        public readonly RegistryKey HKLM_Software_Timberline = null;
        public readonly RegistryKey HKLM_Software_Timberline_General = null;
        public readonly RegistryKey HKLM_Software_Timberline_OfficeInstalls = null;
        public readonly RegistryKey HKLM_Software_Timberline_OfficeInstalls_Accounting = null;
        public readonly RegistryKey HKLM_Software_Timberline_OfficeInstalls_Estimating = null;
        public readonly RegistryKey HKLM_Software_Timberline_TimberlineOfficeDesktop = null;
        
        public tsRegistryAnalyzer()
        {
            try
            {
                // Runs while the root field is still null, so GetKey ignores the empty path and
                // opens Software\Timberline under LocalMachine itself.
                HKLM_Software_Timberline = GetKey("");
                HKLM_Software_Timberline_General = GetKey("General");
                HKLM_Software_Timberline_OfficeInstalls = GetKey(@"OfficeInstalls");
                HKLM_Software_Timberline_OfficeInstalls_Accounting = GetKey(@"OfficeInstalls\Accounting");
                HKLM_Software_Timberline_OfficeInstalls_Estimating = GetKey(@"OfficeInstalls\Estimating");
                HKLM_Software_Timberline_TimberlineOfficeDesktop = GetKey(@"Timberline Office Desktop");

                // Holds the unversioned OfficeInstalls keys so they can be closed once the
                // versioned subkeys are opened from them.
                RegistryKey rkAccounting = HKLM_Software_Timberline_OfficeInstalls_Accounting;
                RegistryKey rkEstimating = HKLM_Software_Timberline_OfficeInstalls_Estimating;

                // AccountingVersion reads CurrentVersion through the field while it still points
                // at OfficeInstalls\Accounting, so the read must happen before the field is
                // reassigned. A missing key or value gives null, which clears the field.
                if (AccountingVersion != null)
                    HKLM_Software_Timberline_OfficeInstalls_Accounting = HKLM_Software_Timberline_OfficeInstalls_Accounting.OpenSubKey(AccountingVersion);
                else
                    HKLM_Software_Timberline_OfficeInstalls_Accounting = null;

                // Same swap for Estimating, keyed by its "Version" value, e.g. a Version of "9.5"
                // moves the field to OfficeInstalls\Estimating\9.5.
                if (EstimatingVersion != null)
                    HKLM_Software_Timberline_OfficeInstalls_Estimating = HKLM_Software_Timberline_OfficeInstalls_Estimating.OpenSubKey(EstimatingVersion);
                else
                    HKLM_Software_Timberline_OfficeInstalls_Estimating = null;

                // The parents are closed only after both versioned subkeys were opened from them.
                if (rkAccounting != null)
                    rkAccounting.Close();
                if (rkEstimating != null)
                    rkEstimating.Close();

                if (HKLM_Software_Timberline != null)
                    bInitialized = true;
            }
            catch (Exception ex)
            {
                // Wraps any registry failure so callers see one exception type with the
                // READING_REGISTRY message and the original as inner exception.
                throw new ApplicationException(Resources.Errors.READING_REGISTRY, ex);
            }
        }//closes main constructor

        public bool IsServer
        {
            get
            {
                try
                {
                    // A null Accounting key makes the read return null, which fails the exact,
                    // case-sensitive comparison and gives false.
                    string tsInstall = GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"InstallType");
                    if (tsInstall == @"SERVER" && SystemDirectory != "")
                        return true;
                    else
                        return false;
                }
                catch { return false; }
            }
            set { }
        }

        public bool IsClient
        {
            get
            {
                try
                {
                    string tsInstall = GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"InstallType");
                    // Besides InstallType "CLIENT", both the system and workstation folders must
                    // exist. WorkstationSystemDirectory has no catch of its own, so its exceptions
                    // land in the catch here and give false.
                    if (tsInstall == @"CLIENT" && SystemDirectory != "" && WorkstationSystemDirectory != "")
                        return true;
                    else
                        return false;
                }
                catch { return false; }
            }
            set { }
        }

        public bool IsWorkstationFull
        {
            get
            {
                try
                {
                    string tsType = GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"ClientType");
                    // Requires IsClient plus ClientType "LOCAL". The partial check below does not
                    // require IsClient, only ClientType "PARTIAL" and both folders.
                    if (IsClient && (tsType == @"LOCAL") && SystemDirectory != "" && WorkstationSystemDirectory != "")
                        return true;
                    else
                        return false;
                }
                catch { return false; }
            }
            set { }
        }
        public bool IsWorkstationPartial
        {
            get
            {
                try
                {
                    string tsType = GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"ClientType");
                    if ((tsType == @"PARTIAL") && SystemDirectory != "" && WorkstationSystemDirectory != "")
                        return true;
                    else
                        return false;
                }
                catch { return false; }
            } 
            set { }
        }

        public bool IsAccountingInstalled
        {
              get
              {
                  // AccountingPath is "" when the InstallPath value is missing or its folder does
                  // not exist, so installed here means an existing folder on disk.
                  if (AccountingPath != "")
                      return true;
                  return false;
              }
              set { }
        }

        public bool IsEstimatingInstalled
        {
            get
            {
                if (EstimatingPath != "")
                    return true;
                return false;
            }
            set { }
        }

        //Returns null if not valid, otherwise the RegistryKey specified by string.
        public RegistryKey GetKey(string sSubPath)
        {
            RegistryKey rkCurrent;
            // Once the root key is open, sSubPath is resolved relative to it. Before that, the
            // Software\Timberline path under LocalMachine is opened instead.
            if (HKLM_Software_Timberline != null)
                rkCurrent = HKLM_Software_Timberline;
            else
            {
                sSubPath = @"Software\Timberline";
                rkCurrent = Registry.LocalMachine;
            }

            // Splitting on backslash walks one level at a time, e.g. @"OfficeInstalls\Accounting"
            // opens OfficeInstalls, then Accounting.
            string[] sArray = sSubPath.Split(new char[] { '\\' });

            RegistryKey rkStart = rkCurrent;
            foreach (string sSubPage in sArray)
            {
                RegistryKey rkParent = rkCurrent;
                rkCurrent = rkCurrent.OpenSubKey(sSubPage);
                // Intermediate keys are closed as the walk moves down, but the starting key is
                // kept open because it is either LocalMachine or the shared root field.
                if (rkParent != rkStart)
                    rkParent.Close();
                // Stops at the first missing level and returns null for the whole path.
                if (rkCurrent == null)
                    break;
            }//seach down subkeys
            return rkCurrent;
        }//end of GetKey Function
        public bool Initialized
        {
            get { return bInitialized; }
            set { }
        }
        public string CommonAppDatafolder // drive + path "[CommonAppDataFolder]"
        {
            get
            {
                try
                {
                    return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch { return ""; }
            }
            set { }
        }
        public string CDVersion
        {
            get
            {
                try
                {
                    // Returns null, not "", when the value is missing or not a string, since
                    // GetStringFromRegistryValue does not throw for those cases.
                    return GetStringFromRegistryValue(HKLM_Software_Timberline_General, @"CDVersion");
                }
                catch { return ""; }
            }
            set { }
        }//closes CD Version Property
        public string AccountingVersion // Returns [AccountingVersion].
        {
            get
            {
                try
                {
                    // Before the constructor's swap this reads from OfficeInstalls\Accounting;
                    // afterwards the field is the versioned subkey, so the same property reads
                    // CurrentVersion from there.
                    return GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"CurrentVersion");
                }
                catch { return ""; }
            }
            set { }
        }

        public string EstimatingVersion
        {
            get
            {
                try
                {
                    return GetStringFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Estimating, @"Version");
                }
                catch { return ""; }
            }
            set { }
        }
        public string AccountingPath
        {
            get
            {
                try
                {
                    return GetFolderFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Accounting, @"InstallPath");
                }
                catch { return ""; }
            }
            set { }
        }
        public string EstimatingPath
        {
            get
            {
                try
                {
                    return GetFolderFromRegistryValue(HKLM_Software_Timberline_OfficeInstalls_Estimating, @"InstallPath");
                }
                catch { return ""; }
            }
            set { }
        }
        public string SystemDirectory
        {
            get
            {
                try
                {
                    return GetFolderFromRegistryValue(HKLM_Software_Timberline_General, @"System Directory");
                }
                catch { return ""; }
            }
            set { }
        }
        public string SharedDirectory
        {
            get
            {
                try
                {
                    return GetFolderFromRegistryValue(HKLM_Software_Timberline_General, @"Shared Directory");
                }
                catch { return ""; }
            }
            set { }
        }
        public string TSOfficeDirectory // Returns [TSOfficeDirectory].
        {
            get
            {
                try
                {
                    // With SharedDirectory "C:\TS\Shared\", GetDirectoryName gives "C:\TS\Shared",
                    // GetParent gives "C:\TS", and the result is "C:\TS\". An empty
                    // SharedDirectory makes these path calls throw, which yields "".
                    return Directory.GetParent(Path.GetDirectoryName(SharedDirectory)).ToString() + Path.DirectorySeparatorChar;
                }
                catch { return ""; }
            }
            set { }
        }
        public string WorkstationSystemDirectory
        {
            get
            {
                // Falls back to the "Workstation Directory" value when "Workstation System
                // Directory" is absent or not an existing folder. Both reads throw
                // ApplicationException when the General key is null.
                string sRetVal = GetFolderFromRegistryValue(HKLM_Software_Timberline_General, @"Workstation System Directory");
                if (sRetVal == null || sRetVal == "")
                    sRetVal = GetFolderFromRegistryValue(HKLM_Software_Timberline_General, @"Workstation Directory");
                return sRetVal;
            }
            set { }
        }

        //Gets a string value from the location specified with the name sValueName.  Returns null if there is no matching value.
        private string GetStringFromRegistryValue(RegistryKey rkCurrent, string sValueName)
        {
            try
            {
                object objValue = rkCurrent.GetValue(sValueName);
                // Only REG_SZ-style string values pass; a DWORD or binary value returns null just
                // like a missing value.
                if (objValue != null && objValue.GetType().ToString() == "System.String")
                {
                    return (string)objValue;
                }
                return null;
            }
            catch(NullReferenceException )
            {
                // A null key produces this exception and is treated as a missing value rather than
                // an error.
                return null; 
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.Errors.READING_REGISTRY, ex);
            }
        }//end of GetStringFromRegistryValue; closes method

        private string GetFolderFromRegistryValue(RegistryKey rkCurrent, string sValueName)
        {
            try
            {
                object objValue = rkCurrent.GetValue(sValueName);
                // The value is converted with ToString and kept only if that folder exists now, so
                // a stale install path reads as "".
                if (objValue != null && Directory.Exists(objValue.ToString()))
                    return AppendBackslash(objValue.ToString());
                return "";
            }
            catch
            {
                // Any failure, including a null key, is rethrown without the inner exception,
                // unlike the string reader.
                throw new ApplicationException(Resources.Errors.READING_REGISTRY);
            }
        }// closes method

        private string AppendBackslash(string inString)
        {
            try
            {
                string sRetVal = inString;
                // Adds a separator only to a non-empty path not already ending in one, e.g.
                // "C:\TS" becomes "C:\TS\" while "" stays "".
                if (0 < inString.Length && inString[inString.Length - 1] != Path.DirectorySeparatorChar)
                    sRetVal = sRetVal + Path.DirectorySeparatorChar;
                return sRetVal;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(Resources.Errors.READING_REGISTRY, ex);
            }
        }//end of Append Backslash; closes method
    }

}
