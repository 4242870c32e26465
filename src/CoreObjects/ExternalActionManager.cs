/*
 * Runs the external actions of every product in a patch, in product order and then action order,
 * logging progress through the given Logger. Each action is first checked by
 * MachineConfigurationAnalyzer against its AppliesToConfigurations; only LAUNCH_EXE actions do
 * work, passing StrMan.ExpVar of the File, the Flags and Wait to StdLib.LaunchFile.
 */
using System;
using Sage.Install.Sparrow.Libraries;

namespace Sage.Install.Sparrow.CoreObjects
{
    public sealed class ExternalActionManager
    {
        public ExternalActionManager()
        {
        }

        public static bool LaunchExternalActions(Patch inPatch, Logger inLogger, tsRegistryAnalyzer inReg)
        {
            bool bResult;
            MachineConfigurationAnalyzer anlyzr;
            
            bResult = true;
            anlyzr = new MachineConfigurationAnalyzer();
            inLogger.AddLogEntry("Entering LaunchExternalActions", ENTRY_TYPE.STANDARD_MESSAGE);

            try
            {
                foreach( Product p in inPatch.Products )
                {
                    foreach( ExternalAction a in p.ExternalActions )
                    {
                        if(anlyzr.IsMachineInAValidConfiguration(a.AppliesToConfigurations))
                        {
                            inLogger.AddLogEntry("Current External Action: " + a.Name, ENTRY_TYPE.STANDARD_MESSAGE);
                            switch(a.ActionType)
                            {
                                case ACTION_TYPES.LAUNCH_EXE:
                                    inLogger.AddLogEntry("Launching EXE", ENTRY_TYPE.STANDARD_MESSAGE);
                                    // A failed launch sets the result to false but the loops go
                                    // on; for example, if the second of three launches fails, the
                                    // third is still attempted and the method returns false.
                                    if(StdLib.LaunchFile(StrMan.ExpVar(a.File), a.Flags, a.Wait))
                                        inLogger.AddLogEntry(a.Name + " launched successfully", ENTRY_TYPE.STANDARD_MESSAGE);
                                    else
                                        bResult = false;
                                    break;
                                default:
                                    break;
                            }
                        }//if(anlyzr.IsMachineInAValidConfiguration(a.AppliesToConfigurations))
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception ends all remaining actions at once; it is logged as FATAL_ERROR
                // and the method returns false.
                inLogger.AddLogEntry("Exception Caught in LaunchExternalActions() - " + Sage.Install.Sparrow.Resources.Errors.ERROR_LAUNCHING_EXTERNAL_ACTION + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
                bResult = false;
            }

            return bResult;
        }
    }//public sealed class ExternalActionManager
}
