/*
 * Runs one patch from start to finish as a fixed chain of stages, all driven from the PatchEngine
 * constructor. Initialize loads the embedded patch manifest into the shared patch field, settles
 * the dialog mode (manifest first, then command line) and prepares the progress form, support
 * files, product versions and country code. The constructor then checks machine requirements and
 * banned processes, and after that calls each stage method in a set order, recording the stage in
 * currentStage before each call. Every stage wraps its errors in an ApplicationException; the
 * constructor's catch calls RollBack only once currentStage is past BACKINGUP_FILES. Finalize runs
 * on every path to write the XML log and show the outcome.
 */
using System;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using System.Diagnostics;
using System.IO;
using System.EnterpriseServices.Internal;
using Sage.Install.Sparrow.Libraries;
using Sage.Install.Sparrow.CoreObjects;
using Sage.Install.Sparrow.Resources;

namespace Sage.Install.Sparrow
{
	/// <summary>
	/// The engine keeps all run state in instance fields. The stage methods read the patch object
	/// loaded by Initialize and the Found, Deployed and service flags that earlier stages set on
	/// it.
	/// </summary>
	public class PatchEngine
	{		
		/// <summary>
		/// Static and replaced in the constructor before anything else runs. Every stage writes to
		/// it, its AddLogEntry overloads return the DialogResult the engine branches on, and
		/// WriteXML later serializes the collected entries together with the patch.
		/// </summary>
		public static Logger logger = null;
		/// <summary>
		/// Compared with the greater-than operator against BACKINGUP_FILES in the constructor's
		/// catch, so rollback depends on the declaration order of PATCH_STAGE values, not just on
		/// which stage failed.
		/// </summary>
		private PATCH_STAGE currentStage = PATCH_STAGE.INITIALIZING;
		/// <summary>
		/// Total produced by CountPatchSteps and handed to progressForm.Initialize as the number of
		/// progress steps.
		/// </summary>
		private int PatchSteps = 0;
		/// <summary>
		/// Stays en_us unless DetermineCountryCode finds an Australian or Canadian screen file.
		/// When it differs from en_us, PopulateUpdatesFolder and DeployFiles pick country-specific
		/// sources for files marked IsCountrySpecific.
		/// </summary>
		private COUNTRY_CODE CountryCode = COUNTRY_CODE.en_us;
		/// <summary>
		/// Null until Initialize loads the manifest. The constructor's catch tests it before
		/// writing the temporary log, because a failure before loading leaves it unset.
		/// </summary>
		private Patch patch = null;
		/// <summary>
		/// Created during Initialize. It supplies SharedDirectory for deploying the dictionary
		/// updater and AccountingPath for screen file and dictionary work, and it is passed on to
		/// the external actions.
		/// </summary>
		private tsRegistryAnalyzer registry = null;
		/// <summary>
		/// Built with the engine and sized in Initialize. Stage methods call IncrementProgress
		/// whether or not the form was ever shown, because the constructor shows it only in some
		/// dialog modes.
		/// </summary>
		private ProgressForm progressForm = new ProgressForm();
		/// <summary>
		/// Reset to show_all_dialogs in Initialize, then overwritten first by the manifest and then
		/// by command-line switches, so a switch always beats the manifest setting.
		/// </summary>
		private DIALOG_MODE _DialogMode = DIALOG_MODE.show_all_dialogs;
		/// <summary>
		/// Built in Initialize and built again in DoesMachineMeetRequirements. When the
		/// forced-install switch skips that check, the Initialize instance is the one
		/// TransferScreenFileActivation and UpdateDictionaries use for their configuration tests.
		/// </summary>
		private MachineConfigurationAnalyzer _oMCA = null;
		/// <summary>
		/// Set by the /F or /f switch. When true, the constructor treats requirements as met
		/// without calling DoesMachineMeetRequirements.
		/// </summary>
		private bool _bForceInstallation = false;

		// Gives the patch engine access to the Dictionary Updater DLL library...
		[DllImport("DictionaryUpdater.dll", CallingConvention=CallingConvention.StdCall)]
		public static extern short UpdateDictionaryFiles();

		//STAThread required for the extended COM shared DLL registration...
		[STAThread]
		static void Main() 
		{
		  // The whole patch, including Finalize, runs inside the constructor, so the created
		  // instance is not kept.
		  new PatchEngine();
		}

		/// <summary>
		/// Drives every stage in order. Any exception from a stage lands in the single outer catch,
		/// which sets the failed status, logs the chain of exceptions and rolls back if files may
		/// have changed. Finalize is called afterwards on every path.
		/// </summary>
		public PatchEngine()
		{
			// Created first because Initialize, the welcome dialog and the catch block all write
			// to it.
			logger = new Logger();	
			// Whatever status this holds when the main path ends is what Finalize reports. For
			// example, requirements_failed from DoesMachineMeetRequirements skips every stage and
			// reaches Finalize unchanged.
			UPDATE_STATUS status = UPDATE_STATUS.unknown;

			try
			{
				currentStage = PATCH_STAGE.INITIALIZING;
				logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.INITIALIZING.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 

				try
				{
					// Initialize already wraps its own failures with the same error text, so a
					// failure here ends up with two ApplicationException layers; the catch loop
					// below logs each layer.
					Initialize();
				}
				catch(Exception ex)
				{
					throw new ApplicationException(Errors.ERROR_INITIALIZING, ex);
				}

				// Declining the welcome dialog ends the run as update_cancelled before anything on
				// the machine is touched.
				if(ShowWelcomeMessage())
				{
					currentStage = PATCH_STAGE.CHECKING_REQUIREMENTS;
					logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.CHECKING_REQUIREMENTS.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 

					// Even when forced, only products that DetermineUpdateVersions marked as Found
					// are processed by the later stages.
					if(!_bForceInstallation)
						status = DoesMachineMeetRequirements();
					else
						status = UPDATE_STATUS.requirements_met;

					// Any other status (requirements_failed, no_products_installed or
					// update_cancelled) skips every stage and keeps that value for Finalize.
					if(status == UPDATE_STATUS.requirements_met)
					{
						currentStage = PATCH_STAGE.BANNED_SERVICES;
						logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.BANNED_SERVICES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 

						DialogResult ProceedWithInstallation = CheckForBannedProcesses();

						// Only OK or Ignore continue. Abort, or any other dialog result, throws
						// PATCH_CANCELLED; because currentStage is still BANNED_SERVICES at that
						// point, the catch does not roll back.
						if ((ProceedWithInstallation == DialogResult.OK) || (ProceedWithInstallation == DialogResult.Ignore))
						{
							// In suppress_all_dialogs mode the progress form is never shown,
							// although the stages still update it.
							if ((_DialogMode == DIALOG_MODE.show_all_dialogs) || (_DialogMode == DIALOG_MODE.suppress_all_user_input_dialogs))
							{
								progressForm.Show();
							}

							currentStage = PATCH_STAGE.CHECKING_FOR_LOCKED_FILES;
							logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.CHECKING_FOR_LOCKED_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 

							// Returns an empty string when nothing is locked; otherwise the text
							// starts with a newline and lists one path per line.
							string strLockedFiles = AreTargetFilesLocked();

							// This throw happens before any backup or file change, so the catch
							// logs the locked files but skips rollback.
							if(strLockedFiles != "")
								throw new ApplicationException(string.Format(Errors.ERROR_LOCKED_FILE_FOUND, patch.Name, strLockedFiles));
							else
							{
								currentStage = PATCH_STAGE.POPULATE_UPDATES_FOLDER;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.POPULATE_UPDATES_FOLDER.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
	 							// The update files are staged into the local updates folder before
	 							// anything installed on the machine is changed.
	 							PopulateUpdatesFolder();

								currentStage = PATCH_STAGE.BACKINGUP_FILES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.BACKINGUP_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// This is the last stage whose failure leaves the system
								// untouched. A failure in any later stage triggers RollBack, which
								// relies on the backups taken here.
								BackupFiles();

								currentStage = PATCH_STAGE.STOPPING_SERVICES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.STOPPING_SERVICES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// Services are stopped and then uninstalled before any registry or
								// file changes, so their files are released before DeployFiles
								// overwrites them.
								StopServices();

								currentStage = PATCH_STAGE.UNINSTALL_SERVICES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.UNINSTALL_SERVICES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								UninstallServices();

								currentStage = PATCH_STAGE.APPLYING_REGISTRY_ACTIONS;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.APPLYING_REGISTRY_ACTIONS.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								ApplyingRegistryActions();

								currentStage = PATCH_STAGE.DEPLOYING_FILES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.DEPLOYING_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// DeployFiles sets Deployed on each file it writes, and RollBack
								// restores only files carrying that flag.
								DeployFiles();

								currentStage = PATCH_STAGE.REGISTER_COM_FILES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.REGISTER_COM_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// The COM, GAC and COM+ registration stages all act on target
								// files that exist after deployment, so they have to follow
								// DeployFiles.
								RegisterComFiles();

								currentStage = PATCH_STAGE.INSTALL_GAC_FILES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.INSTALL_GAC_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								InstallGACFiles();

								currentStage = PATCH_STAGE.REGISTER_ASSEMBLY_FILES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.REGISTER_ASSEMBLY_FILES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								RegisterAssemblies();

								currentStage = PATCH_STAGE.TRANSFER_SCREENFILE_ACTIVATION;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.TRANSFER_SCREENFILE_ACTIVATION.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// Reads both the newly deployed screen files and their backed-up
								// copies, so it has to come after both BackupFiles and
								// DeployFiles.
								TransferScreenFileActivation();

								currentStage = PATCH_STAGE.INSTALLING_SERVICES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.INSTALLING_SERVICES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// Services are reinstalled and restarted only after their files,
								// registrations and registry values are in place.
								InstallServices();
							
								currentStage = PATCH_STAGE.STARTING_SERVICES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.STARTING_SERVICES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								StartServices();

								currentStage = PATCH_STAGE.UPDATING_DICTIONARIES;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.UPDATING_DICTIONARIES.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// Copies backed-up dictionary files from the backup folder, so it
								// relies on BackupFiles having run earlier.
								UpdateDictionaries();

								currentStage = PATCH_STAGE.UPDATING_PRODUCTMANIFEST;
								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.UPDATING_PRODUCTMANIFEST.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								UpdateProductManifestXML();

								// No stage message is logged for this step. MANIFEST.txt goes into
								// the Documents folder under [TSOfficeDirectory] when that folder
								// exists, and otherwise into the patch support folder.
								currentStage = PATCH_STAGE.WRITING_MANIFESTTXT;
								string strMANIFESTLocation = System.IO.Path.Combine(StrMan.ExpVar("[TSOfficeDirectory]"), "Documents");
								if(System.IO.Directory.Exists(strMANIFESTLocation))
									WriteManifestTXT(strMANIFESTLocation);
								else
									WriteManifestTXT(StrMan.ExpVar(patch.PatchLocalLocation));

								currentStage = PATCH_STAGE.LAUNCHING_EXTERNAL_ACTIONS;

								// The progress form is hidden and repainted before external
								// actions start, so it does not sit over whatever they display.
								progressForm.Hide();
								progressForm.Refresh();

								logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.LAUNCHING_EXTERNAL_ACTIONS.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
								// The condition is true when LaunchExternalActions returns false.
								// Since this stage comes after the backup stage, the resulting
								// exception rolls back the deployed files.
								if(!ExternalActionManager.LaunchExternalActions(patch, logger, registry) == true)
									throw new ApplicationException(string.Format(Errors.ERROR_LAUNCHING_EXTERNAL_ACTION));

								// Set the update status to succeeded, the Finalize() routine will
								// log all of the pass/fail results of the external actions...
								status = UPDATE_STATUS.update_succeeded;
							}
						}							
						else
							throw new ApplicationException(string.Format(Messages.PATCH_CANCELLED, patch.Name));
					}

					// Reached both after a successful run and after a requirements check that did
					// not pass.
					progressForm.Hide();
				}
				else
				{
					status = UPDATE_STATUS.update_cancelled;
				}
			}
			catch(Exception ex)
			{
				progressForm.Hide();
				// Every exception on the main path, including a banned-process cancel or a
				// locked-file report, is reported to Finalize as update_failed.
				status = UPDATE_STATUS.update_failed;
 				 
				// One summary entry with a caption is logged first. The loop then logs each
				// message down the InnerException chain, so the wrapped stage error and its
				// original cause both reach the log.
				logger.AddLogEntry(ex.Message + "\n\nView the installation log to view specific issues encountered.", ENTRY_TYPE.GENERAL_ERROR, Messages.ERROR_CAPTION);
				while(ex != null)
				{
					logger.AddLogEntry("EXCEPTION: " + ex.Message, ENTRY_TYPE.FATAL_EXCEPTION);
					ex = ex.InnerException;
				}

				// Files may have changed once the backup is done: restore them...
				if(currentStage > PATCH_STAGE.BACKINGUP_FILES)
				{
					// Failures inside RollBack are caught here so that Finalize still runs and
					// reports the failed status.
					currentStage = PATCH_STAGE.ROLLING_BACK;
					logger.AddLogEntry("STAGE STARTED: " + PATCH_STAGE.ROLLING_BACK.ToString(), ENTRY_TYPE.STANDARD_MESSAGE); 
					try
					{
						RollBack();
					}
					catch
					{
						// RollBack() has logged its failure...
					}
				}

				// patch is still null when the failure happened in Initialize before the manifest
				// was loaded, so no temporary log can be placed.
				if(patch != null)
				{
					// The name returned here is not used. The log is written to TempLog.xml in the
					// support folder, and Finalize later writes it again under a new name.
					logger.GetNewXMLLogName(patch, StrMan.ExpVar(patch.PatchLocalLocation));
					logger.WriteXML(patch, System.IO.Path.Combine(StrMan.ExpVar(patch.PatchLocalLocation), "TempLog.xml"));
				}
			}	

			// Runs on every outcome: success, cancel at the welcome dialog, failed requirements
			// and caught exceptions.
			Finalize(status);
		}

		/// <summary>
		/// Called by PatchEngine main constructor to initialize the update engine
		/// It reads the command line parameters and loads the patch manifest file.
		/// Next it initializes all of the internal objects requied by the update process.
		/// Once completed the update process can begin.
		/// </summary>
		public void Initialize()
		{			
			// The order matters. The manifest must be loaded before anything reads patch; registry
			// variables must exist before manifest paths are expanded; and the dialog mode must be
			// final before input dialogs or the progress form are set up. Any failure is logged
			// and rethrown wrapped as ERROR_INITIALIZING.
			try
			{
				// Impersonates the current process identity on this thread for the rest of the
				// run.
				AuthenticateUser();

				logger.AddLogEntry ("Loading Patch Manifest XML", ENTRY_TYPE.STANDARD_MESSAGE);

				// The manifest is placed beside the executing assembly, where Patch.LoadXML reads
				// it.
				string xmlPath = System.IO.Path.Combine(StrMan.ExpVar("[ExecutingAssemblyPath]"), "PatchManifest.xml");
				
				// Attempt to deploy the patch manifest file.  If it fails but the file already
				// exist, just ignore the failure...

				try
				{
					// The embedded copy overwrites any existing file. If deploying fails but a
					// copy is already there, that copy is loaded instead; only a missing file
					// aborts.
					EmbeddedResourceDeployer.DeployFile("Files.Support.PatchManifest.xml", xmlPath, true);
				}
				catch (Exception ex)
				{
					if(!File.Exists(xmlPath))
						throw new ApplicationException("Unable to find the PatchManifest.xml file.", ex);
				}

				patch = Patch.LoadXML (xmlPath);			
				// Checks the configurations listed in the manifest against this machine. It is
				// rebuilt in DoesMachineMeetRequirements.
				_oMCA = new MachineConfigurationAnalyzer(patch.AppliesToConfigurations);
		
				// Runs the patch-level get_data registry actions and registers their values as
				// bracketed variables. This must come before StrMan.ExpVar expands
				// PatchLocalLocation and other manifest paths that may refer to them.
				ReadRegistryValues();
												
				// Make sure the dialog mode is initialized to the default value, in
				// the next method this could be overridden by the patch manifest and/or
				// the command line... (no constructor is used to initialize these values)

				_DialogMode = DIALOG_MODE.show_all_dialogs;

				// The manifest's SilentMode is applied first and the command line second, so
				// switches win. For example, manifest "UI" with /S:AD on the command line ends as
				// suppress_all_dialogs.
				SetSilentModeByPMD();				
				ReadCommandLine();

				// The logger gets the final mode before any dialog-bearing entry is made, starting
				// with the welcome message.
				logger.DialogMode = _DialogMode;

				// The manifest's input dialogs appear only when no dialogs are suppressed.
				if(_DialogMode == DIALOG_MODE.show_all_dialogs)
					DialogManager.DisplayInputDialogs(patch);

				// Make sure the patch support folder exists...
				
				try
				{
					// Creating a folder that already exists does not fail. If the expanded support
					// path cannot be created, PatchLocalLocation is replaced with a literal path
					// under Program Files ending in the patch name, and every later use picks up
					// that replacement.
					Directory.CreateDirectory (StrMan.ExpVar (patch.PatchLocalLocation));
				}
				catch(Exception)
				{
					patch.PatchLocalLocation = @"C:\Program Files\Sage\STO\Updates\" + patch.Name;
					Directory.CreateDirectory(patch.PatchLocalLocation);
					if(!Directory.Exists(patch.PatchLocalLocation))
						throw new ApplicationException("Unable to create alternate patch support folder: " + patch.PatchLocalLocation);
				}

				// Created after the support folder is settled. Its SharedDirectory and
				// AccountingPath are read below and in later stages.
				registry = new tsRegistryAnalyzer();

				// The count has to be known before the progress form is sized on the next call.
				PatchSteps = CountPatchSteps();

				logger.AddLogEntry ("Initializing Progress Form", ENTRY_TYPE.STANDARD_MESSAGE);

				progressForm.Initialize(String.Format(Sage.Install.Sparrow.Resources.Progress.PROGRESS_CAPTION, patch.Name), String.Format(Sage.Install.Sparrow.Resources.Progress.PROGRESS_MAIN_MESSAGE, patch.Name), PatchSteps);

				logger.AddLogEntry ("Deploying Support Files", ENTRY_TYPE.STANDARD_MESSAGE);

				// The stylesheets are written into the same support folder as the manifest copy
				// and the XML logs.
				EmbeddedResourceDeployer.DeployFile("Files.Support.PatchManifest.xsl", System.IO.Path.Combine(StrMan.ExpVar(patch.PatchLocalLocation), "PatchManifest.xsl"), true);
				EmbeddedResourceDeployer.DeployFile("Files.Support.PatchLog.xsl", System.IO.Path.Combine(StrMan.ExpVar(patch.PatchLocalLocation), "PatchLog.xsl"), true);
			
				// The dictionary updater library is deployed only when the registry analyzer
				// reports a non-empty shared directory.
				if(registry.SharedDirectory != "")
					EmbeddedResourceDeployer.DeployFile("Files.Support.DictionaryUpdater.dll", System.IO.Path.Combine(registry.SharedDirectory, "DictionaryUpdater.dll"), true);

				// Sets each product's Found flag and the file versions. Nearly every later stage
				// skips products that are not Found, and the requirements check compares against
				// these versions.
				DetermineUpdateVersions();

				// Writes the manifest copy after the versions are filled in, so the copy records
				// what was found on this machine.
				patch.WriteXML(System.IO.Path.Combine(StrMan.ExpVar(patch.PatchLocalLocation), "PatchManifest.xml"));
			
				// Runs last because it needs registry.AccountingPath and the target screen files.
				CountryCode = DetermineCountryCode();
						
				logger.AddLogEntry("Country Code is set to: " + CountryCode, ENTRY_TYPE.STANDARD_MESSAGE);
			}
			catch(Exception ex)
			{				
				logger.AddLogEntry("Exception Caught in Initialize() - " + Errors.ERROR_INITIALIZING + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_INITIALIZING, ex);
			}
		}

		/// <summary>
		/// Grabbing the windows identity so the Engine can delegate user permissions for deploying
		/// files to system or program files folders...
		/// </summary>
		private void AuthenticateUser()
		{
			// Takes the token of the identity the process already runs under and impersonates it
			// on the current thread. The returned impersonation context is not kept, so it is
			// never undone.
			IntPtr tokenHandle = WindowsIdentity.GetCurrent().Token;

			WindowsIdentity wid = new WindowsIdentity(tokenHandle);   
			wid.Impersonate();	
		}

		/// <summary>
		/// Called at the end of the main PatchEngine constructor to finalize the patch process
		/// by doing things such as:  writing out the xml log file, launching the webpage of the
		/// log file, and displaying an update successful or failure message...
		/// </summary>
		/// <param name="inStatus">The update status is passed in and used to determine the message to display</param>
		public void Finalize (UPDATE_STATUS inStatus)
		{
			// viewLog starts as No, so the log page opens only when a Yes/No question is answered
			// Yes. Only the failed branch asks one. Statuses such as update_cancelled or
			// requirements_failed write the log but show no message here.
			string strNewXMLLogPath = "";
			DialogResult viewLog = DialogResult.No;

			try
			{			
				// Write out the patch xml log...

				strNewXMLLogPath = logger.GetNewXMLLogName(patch, StrMan.ExpVar(patch.PatchLocalLocation));
				// If patch is null because Initialize failed before loading the manifest,
				// dereferencing it throws, and control goes to the catch below.
				logger.WriteXML (patch, strNewXMLLogPath);

				if(inStatus == UPDATE_STATUS.update_not_needed)
				{
					logger.AddLogEntry(string.Format(Errors.NO_UPDATE_REQUIRED, patch.AppliesTo), ENTRY_TYPE.STANDARD_MESSAGE, Errors.NO_UPDATE_REQUIRED_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if (inStatus == UPDATE_STATUS.update_succeeded)
				{
					viewLog = logger.AddLogEntry (Messages.PATCH_COMPLETE, ENTRY_TYPE.STANDARD_MESSAGE, Messages.PATCH_COMPLETE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else if (inStatus == UPDATE_STATUS.update_failed)
				{
					viewLog = logger.AddLogEntry (Messages.PATCH_FAILED + "\n\n" + Messages.VIEW_LOG, ENTRY_TYPE.FATAL_ERROR, Messages.ERROR_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Information);			
				}	
			
				// Opens the XML log just written.
				if(viewLog == DialogResult.Yes)
					StdLib.LaunchWebPage(strNewXMLLogPath);
			}
			catch
			{
				// Any failure while finalizing ends with this one message, and only in
				// show_all_dialogs mode.
				if(_DialogMode == DIALOG_MODE.show_all_dialogs)
					MessageBox.Show(Messages.PATCH_FAILURE_UNRECOVERABLE, Messages.ERROR_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
			}
		}

		/// <summary>
		/// This function reads and applies any registry actions that are meant to be
		/// performed before the rest of the update...
		/// </summary>
		private void ReadRegistryValues()
		{
			try
			{
				// Walks the patch-level RegistryActions. The per-product actions are handled later
				// by ApplyingRegistryActions.
				foreach (RegistryAction rsAction in patch.RegistryActions)
				{
					// The manifest's Action text is matched against the enum member's name, so
					// only an exact "get_data" is run at this point.
					if (rsAction.Action == Sage.Install.Sparrow.CoreObjects.REGISTRY_ACTION.get_data.ToString())
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_APPLYING_REGISTRY_ACTION, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_APPLYING_REGISTRY_ACTION, rsAction.Action));
						logger.AddLogEntry ("Performing RegistryAction:");
						logger.AddLogEntry ("      Action = " + rsAction.Action);
						logger.AddLogEntry ("     BaseKey = " + rsAction.BaseKey);
						logger.AddLogEntry ("      SubKey = " + rsAction.SubKey);
						logger.AddLogEntry ("   ValueName = " + rsAction.ValueName);
						logger.AddLogEntry ("   ValueData = " + rsAction.ValueData);
							
						try
						{
							// A failing action is skipped without being logged. Because the
							// variable is added only after PerformAction succeeds, a failed read
							// leaves that variable undefined for later expansions. For an action
							// named Foo, the variable is "[Foo]".
							rsAction.PerformAction();
							StrMan.AddVariable ("[" + rsAction.Name + "]", rsAction.ValueData);
						}
						catch
						{
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry("Exception Caught in ApplyingRegistryActions() - " + Errors.ERROR_APPLYING_REGISTRY_ACTION_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_APPLYING_REGISTRY_ACTION_1, ex);
			}
		}

		/// <summary>
		/// Reads the command line parameters that were passed into the program...
		/// </summary>
		private void ReadCommandLine()
		{
			try
			{
				// The first element is the executable path, which matches no case. Matching is
				// exact and case-sensitive, except that /F and /f are both accepted. Later
				// switches override earlier ones: "/S:UI /S:AD" ends as suppress_all_dialogs.
				string[] args = Environment.GetCommandLineArgs();

				foreach(string sArg in args)
				{
					switch (sArg)
					{
						case "/S:AD":
							_DialogMode = DIALOG_MODE.suppress_all_dialogs;
							break;
						case "/S:UI":
							_DialogMode = DIALOG_MODE.suppress_all_user_input_dialogs;
							break;
						case "/F":
						case "/f":
							_bForceInstallation = true;
							break;
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in ReadCommandLine() - " + Errors.ERROR_READING_COMMAND_LINE_PARAMETERS + ": " + ex.Message, ENTRY_TYPE.GENERAL_ERROR);
				throw new ApplicationException(Errors.ERROR_READING_COMMAND_LINE_PARAMETERS, ex);
			}
		}

		/// <summary>
		/// Checks the patch manifest for the silent mode flag and sets the global
		/// dialog mode used throughout the process...
		/// </summary>
		private void SetSilentModeByPMD()
		{
			try
			{
				// Matching is exact and case-sensitive. A null or unknown value falls to the
				// default, and any exception, for example from a null patch, also leaves all
				// dialogs shown.
				string sValue = patch.SilentMode;

				switch (sValue)
				{
					case "True":
					case "AD":
					case "Suppress All Dialogs":
						_DialogMode = DIALOG_MODE.suppress_all_dialogs;
						break;
					case "UI":
					case "Suppress All User Input Dialogs":
						_DialogMode = DIALOG_MODE.suppress_all_user_input_dialogs;
						break;
					default:
						_DialogMode = DIALOG_MODE.show_all_dialogs;
						break;
				}
			}
			catch
			{
				_DialogMode = DIALOG_MODE.show_all_dialogs;
			}
		}

		/// <summary>
		/// Display a message to the user, if they choose to cancel, return right away...
		/// </summary>
		/// <returns>Returns true if the user chooses OK, false if cancel...</returns>
		private bool ShowWelcomeMessage()
		{
			// Returns true only for DialogResult.OK; any other result counts as cancel.
			if(logger.AddLogEntry(string.Format(Messages.WELCOME_MESSAGE, patch.Name), ENTRY_TYPE.STANDARD_MESSAGE, string.Format(Messages.READY_TO_INSTALL, patch.Name), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Fills the FileVersion of the patched files/products found in the patch 
		/// manifest using the source files...
		/// </summary>
		private void DetermineUpdateVersions()
		{
			try
			{
				// Found is reset and then worked out again for each product on every run.
				foreach (Product product in patch.Products) 
				{
					product.Found = false;
					
					// First test: the expanded KeyFile path exists on disk, and its file version
					// becomes the product version.
					if(File.Exists(StrMan.ExpVar(product.KeyFile)))
					{
						product.Found = true;
						product.Version = FileVersionInfo.GetVersionInfo(StrMan.ExpVar(product.KeyFile)).FileVersion;
					}

					foreach (PatchFile file in product.Files) 
					{
						string sSourceFile = StrMan.ExpVar(file.Source());
						string sTargetFile = StrMan.ExpVar(file.Target());

						// Fallback: a patch file whose SourceFile text equals KeyFile
						// case-insensitively, and whose target exists, marks the product Found.
						// The version comes from the update's source file when present, otherwise
						// from the installed target.
						if(!product.Found && file.SourceFile.ToLower() == product.KeyFile.ToLower() && file.TargetExists())
						{
							product.Found = true;

							if(file.SourceExists())
								product.Version = FileVersionInfo.GetVersionInfo(sSourceFile).FileVersion;
							else
								product.Version = FileVersionInfo.GetVersionInfo(sTargetFile).FileVersion;
						}

						// These version strings are what DoesMachineMeetRequirements later parses
						// to compare installed files with the update.
						if(file.SourceExists())
							file.SourceVersion = StdLib.GetVersionInfoAsString(sSourceFile);

						if(file.TargetExists())
							file.TargetVersion = StdLib.GetVersionInfoAsString(sTargetFile);						
					}
				}
			}
			catch (Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in DetermineUpdateVersions() - " + Errors.ERROR_DETERMINING_UPDATE_FILE_VERSIONS + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_DETERMINING_UPDATE_FILE_VERSIONS, ex);
			}
		}

		/// <summary>
		/// Parses the patch manifest for all the patching steps to know how 
		/// many progress steps to log in the progress dialog...
		/// </summary>
		/// <returns>Returns the number of steps found during the parsing</returns>
		private int CountPatchSteps()
		{
			// Starts at 2, then adds 5 per product, 5 per file, 1 per true service flag and 1 per
			// product registry action. Example: one product with 3 files, a service with Stop and
			// Restart, and 2 registry actions gives 2+5+15+2+2 = 26.
			int iSteps = 2;

			logger.AddLogEntry ("Counting Patch Steps");

			try
			{
				foreach (Product product in patch.Products) 
				{
					iSteps += 5; //Banned Services, Reading Files, Locked Files Check, Deploying Files, Registering COM

					foreach (PatchFile file in product.Files) 
						iSteps += 5; // Backup, Copy, Register Assembly, Install to GAC, Install to COM+

					foreach (Service service in product.Services) 
					{
						if(service.Restart)
							iSteps += 1;
						if(service.Stop)
							iSteps += 1;
						if(service.UnInstall)
							iSteps += 1;
						if(service.ReInstall)
							iSteps += 1;
					}

					foreach (RegistryAction RegAction in product.RegistryActions)
						iSteps += 1;
				}
			}
			catch (Exception e)
			{
				// A parsing error is only logged, and the partial count so far is returned.
				logger.AddLogEntry ("Exception Caught in CountPatchSteps(): " + e.Message, ENTRY_TYPE.GENERAL_ERROR);
			}
			
			logger.AddLogEntry ("Patch Steps Found: " + iSteps.ToString());

			return iSteps;
		}

		/// <summary>
		/// Attempts to get a read/write file handle on all of the files that are required
		/// for the patch that already exist...
		/// </summary>
		/// <returns></returns>
		private string AreTargetFilesLocked()
		{
			string strLockedFiles = "";

			try
			{
				// Started services of Found products are stopped first so that their own open
				// handles do not make files look locked. They are restarted at the end of this
				// method, and StopServices stops them again later.
				progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_FOR_LOCKED_FILES, "");
				logger.AddLogEntry ("Stopping all related services.", ENTRY_TYPE.STANDARD_MESSAGE);

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
						foreach (Service service in product.Services) 
						{
							if(service.Started)
							{
								logger.AddLogEntry ("Stopping service: " + service.Name, ENTRY_TYPE.STANDARD_MESSAGE);
								service.StopService();
							}
						}
				}
				
				logger.AddLogEntry ("Checking existing target files to determine if they're locked.", ENTRY_TYPE.STANDARD_MESSAGE);

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						foreach (PatchFile file in product.Files) 
						{
							string strFile = StrMan.ExpVar(file.Target());
							logger.AddLogEntry ("Now checking to determine locked status of: " + strFile, ENTRY_TYPE.STANDARD_MESSAGE);

							try
							{
								if(System.IO.File.Exists(strFile))
								{
									logger.AddLogEntry ("Attempting to open: " + strFile, ENTRY_TYPE.STANDARD_MESSAGE);

									progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_FOR_LOCKED_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_CHECKING_FOR_LOCKED_FILE, strFile));
									
									// FileShare.None makes the open fail if any other handle is
									// open on the file. Any exception, including access denied, is
									// recorded as locked.
									System.IO.FileStream fs = System.IO.File.Open(strFile, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None);
									
									fs.Close();

									logger.AddLogEntry ("Success, the file is now closed again.", ENTRY_TYPE.STANDARD_MESSAGE);
								}
							}
							catch
							{
								strLockedFiles += strFile + "\n";

								logger.AddLogEntry ("The following file was locked: " + strFile, ENTRY_TYPE.FATAL_ERROR);
							}
						}
					}
				}
				
				// Restart services that were stopped...

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
						foreach (Service service in product.Services) 
						{
							// Only services this method stopped itself, and which are now stopped,
							// are restarted.
							if(service.Stopped && service.HasBeenStopped)
							{
								logger.AddLogEntry("Restarting service: " + service.Name, ENTRY_TYPE.STANDARD_MESSAGE);
								service.StartService();		
							}
						}
				}

				if(strLockedFiles != "")
					strLockedFiles = "\n" + strLockedFiles;
			}
			catch (Exception ex)
			{										
				logger.AddLogEntry ("Exception Caught in AreTargetFilesLocked() - " + Errors.ERROR_CHECKING_LOCKED_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_CHECKING_LOCKED_FILES, ex);
			}

			return strLockedFiles;
		}

		/// <summary>
		/// Returns Ignore when nothing banned is running or the check throws, Abort when the run
		/// must stop, and otherwise whatever the retry dialog loop ends with. The constructor
		/// continues only on OK or Ignore.
		/// </summary>
		private DialogResult CheckForBannedProcesses()
		{
			DialogResult dlgRes = DialogResult.Ignore;
			bool blnBannedProcessFound = false;
			BANNED_PROC_HANDLING AutoExitTypeSelected = BANNED_PROC_HANDLING.LOG_ONLY; // Initial default

			logger.AddLogEntry ("Started Subroutine CheckForBannedProcesses()", ENTRY_TYPE.STANDARD_MESSAGE);

			try
			{
				// Determine which handling type is selected in the patch manifest
				// Assumes all progs have this attribute the same, and we'll just return
				// the first one found...
				if (0 < patch.BannedProcesses.Count)
				{
					// The handling type is read from the first banned process only.
					BannedProcess proc = (BannedProcess)patch.BannedProcesses[0];
					AutoExitTypeSelected = proc.GetHandlingType();

					logger.AddLogEntry("Process handling type set to: " + AutoExitTypeSelected, ENTRY_TYPE.STANDARD_MESSAGE);

					if (patch.IsProcessRunning())
					{
						blnBannedProcessFound = true;
						logger.AddLogEntry("The following Banned Process(es) were running:", ENTRY_TYPE.STANDARD_MESSAGE);
						foreach (BannedProcess p in patch.BannedProcesses)
						{
							if (p.IsRunning())
								logger.AddLogEntry("  -> " + p.Name, ENTRY_TYPE.STANDARD_MESSAGE);
						}
					}
				}

				// If process handling type = don't ask, not perform no matter what...
				if (blnBannedProcessFound && (AutoExitTypeSelected == BANNED_PROC_HANDLING.LOG_ONLY || _DialogMode == DIALOG_MODE.suppress_all_dialogs || _DialogMode == DIALOG_MODE.suppress_all_user_input_dialogs))
				{
					// A running banned process with LOG_ONLY handling, or in either suppress mode,
					// gives Abort without asking the user, so the constructor cancels the patch.
					dlgRes = DialogResult.Abort;
				}
				else if (blnBannedProcessFound && _DialogMode == DIALOG_MODE.show_all_dialogs)
				{
					dlgRes = DialogResult.Retry;					

					// The dialog is shown again for as long as the outcome is Retry. Any result
					// other than Retry or Abort, such as OK, ends the loop and is returned
					// unchanged.
					while(dlgRes == DialogResult.Retry)
					{
						frmBannedProcesses frmProcesses = new frmBannedProcesses(patch);

						logger.AddLogEntry("Displaying the Banned Processes Dialog", ENTRY_TYPE.STANDARD_MESSAGE);

						dlgRes = frmProcesses.ShowDialog();

						logger.AddLogEntry("Dialog result = " + dlgRes.ToString(), ENTRY_TYPE.STANDARD_MESSAGE);

						switch(dlgRes)
						{
							case DialogResult.Retry:
								// Retry is accepted only once no banned process is still running;
								// the loop then ends with Ignore.
								if (patch.IsProcessRunning())
								{
									dlgRes = DialogResult.Retry;
									logger.AddLogEntry("The following Banned Process(es) are still running:", ENTRY_TYPE.STANDARD_MESSAGE);
									foreach (BannedProcess p in patch.BannedProcesses)
									{
										if (p.IsRunning())
											logger.AddLogEntry(p.Name, ENTRY_TYPE.STANDARD_MESSAGE);
									}
								}
								else
								{
									dlgRes = DialogResult.Ignore;
									logger.AddLogEntry("All Banned Processes were stopped, continuing installation.", ENTRY_TYPE.STANDARD_MESSAGE);
								}
								break;
							case DialogResult.Abort:
								// Abort needs confirmation. Yes ends the loop with Abort, while No
								// turns into Retry and the banned process dialog reappears.
								dlgRes = logger.AddLogEntry("Are you sure you want to exit the installation of " + patch.Name + "?", ENTRY_TYPE.STANDARD_MESSAGE, "Exit Installation?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
								if(dlgRes == DialogResult.Yes) // Yes
								{
									dlgRes = DialogResult.Abort;
									logger.AddLogEntry("The user has chosen to abort installation.", ENTRY_TYPE.STANDARD_MESSAGE);
								}
								else // No
								{
									dlgRes = DialogResult.Retry;
									logger.AddLogEntry("User aborted exit, attempting to continue installation.", ENTRY_TYPE.STANDARD_MESSAGE);
								}
								break;
						}
					}
				}
			}
			catch(Exception ex)
			{				
				logger.AddLogEntry ("Exception Caught in CheckForBannedProcesses() - " + Errors.ERROR_CHECKING_LOCKED_FILES + ": " + ex.Message, ENTRY_TYPE.GENERAL_ERROR);
				logger.AddLogEntry ("Skipping Banned Process check, attempting to continue installation.", ENTRY_TYPE.GENERAL_ERROR);
				// Any error in the check lets installation go on as if nothing banned were
				// running.
				dlgRes = DialogResult.Ignore;
			}

			return dlgRes;
		}

		/// <summary>
		/// Called by the main PatchEngine constructor to make sure that the client 
		/// meets the bare minimum requirements for installing the update...
		/// </summary>
		/// <returns>Returns a status value of the bare mimimum check...</returns>
		private UPDATE_STATUS DoesMachineMeetRequirements()
		{
			string strSourceFile = "";
			string strTargetFile = "";
			// Flags are OR-ed into MachineState per file and decided on at the end. The default
			// failed status is replaced on every path that does not throw.
			UPDATE_STATUS retStatus = UPDATE_STATUS.update_failed;
			bool bProductFound = false;
			CLIENT_MACHINE_STATE ProductFileState = CLIENT_MACHINE_STATE.is_undefined;
			CLIENT_MACHINE_STATE MachineState = CLIENT_MACHINE_STATE.is_undefined;

			try
			{
				progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_REQUIREMENTS, "");
				
				// A fresh analyzer replaces the one from Initialize, and later stages use this
				// one.
				_oMCA = new MachineConfigurationAnalyzer(patch.AppliesToConfigurations);
				
				// Determine the overall machine configuration
				
				if(_oMCA.IsMachineInAValidConfiguration() == false)
				{
					logger.AddLogEntry ("Machine is not in a valid configuration.", ENTRY_TYPE.FATAL_ERROR);
					MachineState = CLIENT_MACHINE_STATE.machine_invalid_configuration;
				}
				else
				{
					foreach (Product product in patch.Products) 
					{
						if(product.Found == false)
							logger.AddLogEntry("Product Not Found, Skipping Requirements Check for Product: " + product.Name);
						else
						{
							bProductFound = true;

							logger.AddLogEntry("Product Found, Checking Requirements for Product: " + product.Name);

							// The first thing we check for is the Product Manifest Version Including
							// String, if this check fails we will abort the installation as the 
							// release of software on the client machine is still too old to continue.
							// ie. the PMVIS must be present in the PM Version string for the patch
							// to be applied...

							if(patch.PMProductVersionsMustContain != "" && StdLib.GetProductManifestPath() != "" && product.Found == true)
							{
								logger.AddLogEntry("Verifying Product Manifest Contains Version Substring: " + patch.PMProductVersionsMustContain + " for product " + product.Name);

								if(ProductManifestWriter.DoesApplicationVersionMeetRequirements(patch.SuiteName, patch.SuiteVersion, product.Name, patch.PMProductVersionsMustContain) == false)
								{
									logger.AddLogEntry ("Client machine failed Version Substring Check in Product Manifest!", ENTRY_TYPE.GENERAL_ERROR);
									MachineState |= CLIENT_MACHINE_STATE.pm_product_version_failure;
								}
							}

							// Reset per product, not per file, so flags from a product's earlier
							// files are still set while its later files are checked, and each
							// file's step OR-s the running total into MachineState.
							ProductFileState = CLIENT_MACHINE_STATE.is_undefined;

							foreach (PatchFile file in product.Files) 
							{
								logger.AddLogEntry("Checking Requirements for File " + file.Target());

								// First just check if the file has a min or max required...
								if(file.MinVersion != "" || file.MaxVersion != "" || file.MustExist == true)
								{
									if(file.MinVersion != "")
										logger.AddLogEntry("Check Minimum Version: " + file.Target() + " against " + file.MinVersion);
									if(file.MaxVersion != "")
										logger.AddLogEntry("Check Maximum Version: " + file.Target() + " against " + file.MaxVersion);
									if(file.MustExist == true)
										logger.AddLogEntry("Check For Existence: " + file.Target());

									progressForm.SetMessage (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_REQUIREMENTS, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_CHECKING_FILE_EXISTENCE, file.Target()));

									strTargetFile = StrMan.ExpVar(file.Target());

									// A missing file sets file_is_missing only when MustExist is
									// true; a missing optional file adds no flag.
									if(file.MustExist == true && System.IO.File.Exists(strTargetFile) == false)
									{
										logger.AddLogEntry("File does not exist on the client machine: " + file.Target(), ENTRY_TYPE.GENERAL_ERROR);										
										ProductFileState |= CLIENT_MACHINE_STATE.file_is_missing;
									} // File does not exist
									else if (System.IO.File.Exists(strTargetFile) == true)
									{
										logger.AddLogEntry("File exists on the client machine: " + file.Target());
										
										FileVersionInfo fv = FileVersionInfo.GetVersionInfo(strTargetFile);										
										// Built from the four numeric file version parts so it can
										// be compared with versions parsed from strings.
										Version TargetFileVersion = new Version(fv.FileMajorPart, fv.FileMinorPart, fv.FileBuildPart, fv.FilePrivatePart);
										
										// To quickly check for FileUpToDate, see if the file version on the client machine is 
										// the same as the version in the update...
										if (file.SourceVersion != "" && (TargetFileVersion == new Version(file.SourceVersion)))
										{
											logger.AddLogEntry("Found file has same version as update file.  No update required for: " + file.Target());
											ProductFileState |= CLIENT_MACHINE_STATE.file_is_up_to_date;
										}
										// Otherwise, check whether the found file is older than the update file...
										else if(file.SourceVersion != "" && TargetFileVersion < new Version(file.SourceVersion))
										{
											logger.AddLogEntry("Found file has a smaller version than the update file.  An update is required for: " + file.Target());
											ProductFileState |= CLIENT_MACHINE_STATE.file_is_not_up_to_date;
										}

										logger.AddLogEntry("Found version of file: " + file.Target() + " is " + TargetFileVersion.ToString());

										if(file.MinVersion != "")
										{
											progressForm.SetMessage (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_REQUIREMENTS, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_CHECKING_MIN_VERSION, file.Target(), file.MinVersion));

											Version v = new Version(file.MinVersion);
											if(TargetFileVersion < v)
											{
												logger.AddLogEntry("Minimum version check failed for: " + file.Target(), ENTRY_TYPE.GENERAL_ERROR);
												ProductFileState |= CLIENT_MACHINE_STATE.file_is_too_old;
											}
											else
											{
												logger.AddLogEntry("Minimum version check succeeded for: " + file.Target());
												ProductFileState |= CLIENT_MACHINE_STATE.file_meets_min_ver;
											}
										} // Minimum version required

										if(file.MaxVersion != "")
										{
											progressForm.SetMessage (Sage.Install.Sparrow.Resources.Progress.STAGE_CHECKING_REQUIREMENTS, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_CHECKING_MAX_VERSION, file.Target(), file.MaxVersion));

											Version v = new Version(file.MaxVersion);
											if((v < TargetFileVersion) &&
												((file.SourceVersion != "" && TargetFileVersion != new Version(file.SourceVersion)) ||
												 (file.SourceVersion == "")))
											{
												logger.AddLogEntry("Maximum version check failed for: " + file.Target(), ENTRY_TYPE.GENERAL_ERROR);
												ProductFileState |= CLIENT_MACHINE_STATE.file_is_too_new;
											}
											else
											{
												logger.AddLogEntry("Maximum version check succeeded for: " + file.Target());
												ProductFileState |= CLIENT_MACHINE_STATE.file_meets_max_ver;
											}
										} // Maximum version required
									} // File is in target folder
									
									// In the end, for version jumping we only care if the file is ready to update
									// to the next version.  If the file needs repair, it's covered under the 
									// minimum machine requirements check...

									if((ProductFileState & CLIENT_MACHINE_STATE.file_meets_min_ver) == CLIENT_MACHINE_STATE.file_meets_min_ver &&											
										(ProductFileState & CLIENT_MACHINE_STATE.file_meets_max_ver) == CLIENT_MACHINE_STATE.file_meets_max_ver &&
										(ProductFileState & CLIENT_MACHINE_STATE.file_is_up_to_date) != CLIENT_MACHINE_STATE.file_is_up_to_date)
									{
										ProductFileState |= CLIENT_MACHINE_STATE.file_meets_ver_requirement;
									}

									MachineState |= ProductFileState;
								}
								else
								{
									strSourceFile = StrMan.ExpVar(file.Source());
									strTargetFile =  StrMan.ExpVar(file.Target());
									if(System.IO.File.Exists(strSourceFile) == true &&
										System.IO.File.Exists(strTargetFile) == true)
									{
										// To quickly check for FileUpToDate, see if the file hasn't changed
										if(StdLib.DoFilesMatch(strSourceFile, strTargetFile) == true)
										{
											logger.AddLogEntry("Update file is binarily identical to existing file.  No update required for: " + file.Target());											
											ProductFileState |= CLIENT_MACHINE_STATE.file_is_up_to_date;
										}
											// Otherwise, we don't know if it's outdated or not, you have to check the date to be sure...
										else if(file.IgnoreDateTimeCheck == false)
										{
											DateTime sourceFileTime = System.IO.File.GetLastWriteTime(strSourceFile);
											DateTime targetFileTime = System.IO.File.GetLastWriteTime(strTargetFile);

											// Example: a source written later than the target
											// gives file_is_not_up_to_date; an earlier source
											// gives file_is_too_new, which fails the requirements;
											// equal times give file_is_up_to_date.
											if(sourceFileTime.CompareTo(targetFileTime) > 0)
											{
												logger.AddLogEntry("Update file is newer than existing file.  File: " + file.Target());
												logger.AddLogEntry("Source File DateTime: " + sourceFileTime.ToString());
												logger.AddLogEntry("Target File DateTime: " + targetFileTime.ToString());
												ProductFileState |= CLIENT_MACHINE_STATE.file_is_not_up_to_date;
											}
											else if (sourceFileTime.CompareTo(targetFileTime) < 0)
											{
												logger.AddLogEntry("Update file is older than existing file.  File: " + file.Target(), ENTRY_TYPE.GENERAL_ERROR);
												logger.AddLogEntry("Source File DateTime: " + sourceFileTime.ToString(), ENTRY_TYPE.GENERAL_ERROR);
												logger.AddLogEntry("Target File DateTime: " + targetFileTime.ToString(), ENTRY_TYPE.GENERAL_ERROR);
												ProductFileState |= CLIENT_MACHINE_STATE.file_is_too_new;
											}
											else
											{
												logger.AddLogEntry("Found file has same modification date as update file.  No update required for: " + file.Target());
												ProductFileState |= CLIENT_MACHINE_STATE.file_is_up_to_date;
											}
										}
										else if (file.IgnoreDateTimeCheck == true)
										{
											logger.AddLogEntry("Skipping date/time check on file: " + file.Target());
										}
									}
								}
							} // end foreach
						} // if product found
					} // end foreach
				} // machine is in a valid configuration

				// Each product is checked for certain flags that were found above
				// that tell us whether the proper release is installed on the client
				// machine, whether an update is required, and if the version requirements
				// have been met...

				if(MachineState == CLIENT_MACHINE_STATE.machine_invalid_configuration)
				{
					retStatus = UPDATE_STATUS.no_products_installed;
					logger.AddLogEntry (string.Format(Errors.ERROR_NO_PRODUCTS_INSTALLED, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.ERROR_NO_PRODUCTS_INSTALLED_TITLE);
				}	
				else if(bProductFound == false)
				{
					retStatus = UPDATE_STATUS.no_products_installed;
					logger.AddLogEntry (string.Format(Errors.ERROR_NO_PRODUCTS_INSTALLED, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.ERROR_NO_PRODUCTS_INSTALLED_TITLE);
				}				
				else if ((MachineState & CLIENT_MACHINE_STATE.pm_product_version_failure) == CLIENT_MACHINE_STATE.pm_product_version_failure)
				{
					retStatus = UPDATE_STATUS.requirements_failed;
					logger.AddLogEntry ("The required release was not found in the ProductManifest.xml.", ENTRY_TYPE.GENERAL_ERROR);
					logger.AddLogEntry (string.Format(Errors.ERROR_MACHINE_TOO_OLD, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.PATCH_WILL_NOT_BE_APPLIED);
				}
				else if((MachineState & CLIENT_MACHINE_STATE.file_is_too_old) == CLIENT_MACHINE_STATE.file_is_too_old)
				{
					retStatus = UPDATE_STATUS.requirements_failed;					
					logger.AddLogEntry ("At least one file is too old for this update to be applied.", ENTRY_TYPE.GENERAL_ERROR);
					logger.AddLogEntry (string.Format(Errors.ERROR_MACHINE_TOO_OLD, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.PATCH_WILL_NOT_BE_APPLIED);
				}
				else if((MachineState & CLIENT_MACHINE_STATE.file_is_too_new) == CLIENT_MACHINE_STATE.file_is_too_new)
				{					
					retStatus = UPDATE_STATUS.requirements_failed;
					logger.AddLogEntry ("At least one file is too new for this update to be applied.", ENTRY_TYPE.GENERAL_ERROR);
					logger.AddLogEntry (string.Format(Errors.ERROR_MACHINE_TOO_NEW, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.PATCH_WILL_NOT_BE_APPLIED);
				}
				else if((MachineState & CLIENT_MACHINE_STATE.file_is_missing) == CLIENT_MACHINE_STATE.file_is_missing)
				{					
					retStatus = UPDATE_STATUS.requirements_failed;
					logger.AddLogEntry ("At least one file required for this update to be applied does not exist on the machine.", ENTRY_TYPE.GENERAL_ERROR);
					logger.AddLogEntry (string.Format(Errors.ERROR_MISSING_FILES, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Messages.PATCH_WILL_NOT_BE_APPLIED);
				}
				else
				{
					// When the patch is forced again, we don't want to inform that the client machine
					// is not eligable for the patch because it has already been applied, so we need 
					// to check if the backup folder exists..

					if(((MachineState & CLIENT_MACHINE_STATE.file_meets_ver_requirement) == CLIENT_MACHINE_STATE.file_meets_ver_requirement ||												
						(MachineState & CLIENT_MACHINE_STATE.file_is_up_to_date) == CLIENT_MACHINE_STATE.file_is_up_to_date) &&
						Directory.Exists(StrMan.ExpVar(patch.PatchBackupFolder)) == false)
					{						
						retStatus = UPDATE_STATUS.requirements_met;
					}
					else 
					{	
						// No message required, requirements met...
						if((MachineState & CLIENT_MACHINE_STATE.file_meets_ver_requirement) == CLIENT_MACHINE_STATE.file_meets_ver_requirement &&
							(MachineState & CLIENT_MACHINE_STATE.file_is_up_to_date) != CLIENT_MACHINE_STATE.file_is_up_to_date)
						{
							retStatus = UPDATE_STATUS.requirements_met;
						}
						else if ((MachineState & CLIENT_MACHINE_STATE.file_meets_ver_requirement) != CLIENT_MACHINE_STATE.file_meets_ver_requirement &&
							(MachineState & CLIENT_MACHINE_STATE.file_is_up_to_date) == CLIENT_MACHINE_STATE.file_is_up_to_date)
						{
							DialogResult continueInstallation = logger.AddLogEntry (string.Format(Errors.ERROR_UPDATE_APPLIED, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Errors.ERROR_UPDATE_APPLIED_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
							// Yes and OK are both treated as agreement, and anything else cancels.
							if(continueInstallation == DialogResult.Yes || continueInstallation == DialogResult.OK)
								retStatus = UPDATE_STATUS.requirements_met;
							else
								retStatus = UPDATE_STATUS.update_cancelled;
						}
						else if((MachineState & CLIENT_MACHINE_STATE.file_meets_ver_requirement) == CLIENT_MACHINE_STATE.file_meets_ver_requirement &&
								   (MachineState & CLIENT_MACHINE_STATE.file_is_up_to_date) == CLIENT_MACHINE_STATE.file_is_up_to_date &&
								   (MachineState & CLIENT_MACHINE_STATE.file_is_not_up_to_date) == CLIENT_MACHINE_STATE.file_is_not_up_to_date)
						{
							DialogResult continueInstallation = logger.AddLogEntry (string.Format(Errors.ERROR_UPDATE_PARTIALLY_APPLIED, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Errors.ERROR_UPDATE_APPLIED_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
							if(continueInstallation == DialogResult.Yes || continueInstallation == DialogResult.OK)
								retStatus = UPDATE_STATUS.requirements_met;
							else
								retStatus = UPDATE_STATUS.update_cancelled;
						}
						else if((MachineState & CLIENT_MACHINE_STATE.file_meets_ver_requirement) == CLIENT_MACHINE_STATE.file_meets_ver_requirement &&
								(MachineState & CLIENT_MACHINE_STATE.file_is_up_to_date) == CLIENT_MACHINE_STATE.file_is_up_to_date &&
								(MachineState & CLIENT_MACHINE_STATE.file_is_not_up_to_date) != CLIENT_MACHINE_STATE.file_is_not_up_to_date)
						{
							DialogResult continueInstallation = logger.AddLogEntry (string.Format(Errors.ERROR_UPDATE_APPLIED, patch.AppliesTo), ENTRY_TYPE.GENERAL_ERROR, Errors.ERROR_UPDATE_APPLIED_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
							if(continueInstallation == DialogResult.Yes || continueInstallation == DialogResult.OK)
								retStatus = UPDATE_STATUS.requirements_met;
							else
								retStatus = UPDATE_STATUS.update_cancelled;
						}
						else
						{
							logger.AddLogEntry ("The update was unable to determine the machine's configuration.  The installation has been cancelled.", ENTRY_TYPE.GENERAL_ERROR);
							retStatus = UPDATE_STATUS.update_cancelled;
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in DoesMachineMeetRequirements() - " + Errors.ERROR_CHECKING_REQUIREMENTS + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_CHECKING_REQUIREMENTS, ex);
			}

			// Logged only when no exception was thrown above.
			logger.AddLogEntry ("Client machine state has been determined to be: " + MachineState.ToString());

			return retStatus;
		}

		/// <summary>
		/// Called by the main patch process to stop services required by the update...
		/// </summary>
		private void StopServices()
		{
			try
			{
				foreach (Product product in patch.Products) 
				{
					if(product.Found == false)
						continue;

					foreach (Service service in product.Services) 
					{
						// Only installed services flagged Stop are stopped. One failing service
						// throws for the whole stage, and since this stage is after the backup,
						// the constructor rolls back.
						if (service.Installed && service.Stop)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_STOPPING_SERVICES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_STOPPING_SERVICE, service.Name));
							logger.AddLogEntry("Stopping Service: " + service.Name);
							service.StopService();
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in StopServices() - " + Errors.ERROR_STOPPING_SERVICE_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_STOPPING_SERVICE_1, ex);
			}
		}

		/// <summary>
		/// Called by the main patch process to start services that were stopped for the update...
		/// </summary>
		private void StartServices()
		{
			try
			{
				foreach (Product product in patch.Products) 
				{
					if(product.Found == false)
						continue;

					foreach (Service service in product.Services) 
					{
						// Restarts installed services flagged Restart. Those uninstalled earlier
						// depend on InstallServices having run first.
						if (service.Installed && service.Restart)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_STARTING_SERVICES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_STARTING_SERVICE, service.Name));
							logger.AddLogEntry("Starting Service: " + service.Name);
							service.StartService();
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in StartServices() - " + Errors.ERROR_STARTING_SERVICE_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_STARTING_SERVICE_1, ex);
			}
		}

		/// <summary>
		/// Called by the main patch process to apply any registry actions that couldn't
		/// be applied before the files were copied or services stopped...
		/// </summary>
		private void ApplyingRegistryActions()
		{
			try
			{
				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						// Runs the per-product actions of Found products. Unlike
						// ReadRegistryValues, a failing action stops the stage and leads to
						// rollback.
						foreach (RegistryAction rsAction in product.RegistryActions)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_APPLYING_REGISTRY_ACTION, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_APPLYING_REGISTRY_ACTION, rsAction.Action));
							logger.AddLogEntry ("Performing RegistryAction:");
							logger.AddLogEntry ("      Action = " + rsAction.Action);
							logger.AddLogEntry ("     BaseKey = " + rsAction.BaseKey);
							logger.AddLogEntry ("      SubKey = " + rsAction.SubKey);
							logger.AddLogEntry ("   ValueName = " + rsAction.ValueName);
							logger.AddLogEntry ("   ValueData = " + rsAction.ValueData);

							rsAction.PerformAction();
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry("Exception Caught in ApplyingRegistryActions() - " + Errors.ERROR_APPLYING_REGISTRY_ACTION_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_APPLYING_REGISTRY_ACTION_1, ex);
			}
		}

		/// <summary>
		/// Called by the main patch process to uninstall services in preparation for updating
		/// the files on which they depend (like AccountingService.exe for a showstopper update)...
		/// </summary>
		private void UninstallServices()
		{
			try
			{
				foreach (Product product in patch.Products) 
				{
					if(product.Found == false)
						continue;

					foreach (Service service in product.Services)
					{						
						// Only services that are installed and flagged UnInstall are removed.
						// RollBack reinstalls any with HasBeenUnInstalled.
						if (service.Installed && service.UnInstall)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_UNINSTALL_SERVICES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_UNINSTALLING_SERVICE, service.Name));
							logger.AddLogEntry("Uninstalling Service: " + service.Name);
							service.Uninstall();
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry("Exception Caught in UninstallServices() - " + Errors.ERROR_UNINSTALL_SERVICE_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_UNINSTALL_SERVICE_1, ex);
			}
		}

		/// <summary>
		/// Reinstalls the services that were uninstalled earlier during the patch...
		/// </summary>
		private void InstallServices()
		{
			try
			{
				foreach (Product product in patch.Products) 
				{
					if(product.Found == false)
						continue;

					foreach (Service service in product.Services)
					{
						// There is no Installed test here, unlike the other service stages; the
						// ReInstall flag alone decides.
						if (service.ReInstall)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_INSTALLING_SERVICES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_INSTALLING_SERVICE, service.Name));
							logger.AddLogEntry("Installing Service: " + service.Name);
							service.Install();
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry("Exception Caught in InstallServices() - " + Errors.ERROR_INSTALLING_SERVICE_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_INSTALLING_SERVICE_1, ex);
			}
		}

		/// <summary>
		/// Copies all of the update files listed in the patch manifest to
		/// the local updates folder...
		/// </summary>
		private void PopulateUpdatesFolder()
		{
			try
			{
				string strTargetFile = "";
				string strSourceFile = "";
				string strPatchUpdateFolderByProduct = "";

				// The updates folder is deleted with all its contents and created again, so files
				// from an earlier run never remain. All products are staged, not only Found ones.
				string strLocalUpdatesFolder =	StrMan.ExpVar(patch.PatchUpdatesFolder);
		
				// Cleanup the patch updates folder...
				if(Directory.Exists(strLocalUpdatesFolder))							
					Directory.Delete(strLocalUpdatesFolder, true);

				if(!Directory.Exists(strLocalUpdatesFolder))							
					Directory.CreateDirectory(strLocalUpdatesFolder);

				foreach (Product product in patch.Products) 
				{
					progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_POPULATING_UPDATE_FOLDER, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_POPULATING_UPDATE_FOLDER, patch.PatchUpdatesFolder, "All Files"));

					foreach (PatchFile file in product.Files) 
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_POPULATING_UPDATE_FOLDER, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_POPULATING_UPDATE_FOLDER, patch.PatchUpdatesFolder, file.Target()));

						// Each file is staged in a subfolder named by its BackupFolder, so files
						// with the same name from different folders do not collide.
						strPatchUpdateFolderByProduct = System.IO.Path.Combine(strLocalUpdatesFolder, file.BackupFolder);
						strTargetFile = System.IO.Path.Combine(strPatchUpdateFolderByProduct, file.TargetFile);

						if (file.SourceType == PF_SOURCE_TYPE.EMBEDDED)
						{							
							logger.AddLogEntry ("Deploying file to Updates Folder: " + strTargetFile);
	
							// Country-specific embedded resources are named
							// SourceFolder.country.SourceFile. Example: folder "Files.Acc", en_can
							// and "x.scr" give "Files.Acc.en_can.x.scr". There is no fallback if
							// that resource is absent.
							if (this.CountryCode == COUNTRY_CODE.en_us || file.IsCountrySpecific == false)
								strSourceFile = file.Source();
							else
								strSourceFile = file.SourceFolder + "." + this.CountryCode + "." + file.SourceFile;

							EmbeddedResourceDeployer.DeployFile (strSourceFile, strTargetFile, true);
						}
						else if (file.SourceType == PF_SOURCE_TYPE.LOCAL || file.SourceType == PF_SOURCE_TYPE.NETWORK)
						{							
							logger.AddLogEntry ("Deploying file to Updates Folder: " + strTargetFile);

							if (this.CountryCode == COUNTRY_CODE.en_us || file.IsCountrySpecific == false)
								strSourceFile =  StrMan.ExpVar(file.Source());
							else
							{
								// Local and network sources look in a country subfolder, such as
								// SourceFolder\en_aus\SourceFile, and fall back to the default
								// source when that file does not exist.
								strSourceFile =  Path.Combine(Path.Combine(StrMan.ExpVar(file.SourceFolder), this.CountryCode.ToString()), file.SourceFile);

								if(File.Exists(strSourceFile) == false)
									strSourceFile =  StrMan.ExpVar(file.Source());
							}

							StdLib.CopyFile (strSourceFile, strPatchUpdateFolderByProduct);
						}
					} // end file iteration
				} // end product iteration
			}
			catch (Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in PopulateUpdatesFolder() - " + Errors.ERROR_POPULATING_UPDATES_FOLDER + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_POPULATING_UPDATES_FOLDER, ex);
			}
		}

		/// <summary>
		/// For each update file listed in the update, this module checks the client machine 
		/// for the actual file.  If the file exists, it copies the 
		/// file into the specified backup folder...
		/// </summary>
		private void BackupFiles()
		{
			try
			{
				string strTargetFile = "";
				// The folder is kept across runs, so repeated runs reuse it.
				string strBackupFolder = StrMan.ExpVar(patch.PatchBackupFolder);

				// When this update is run over and over to repair the files, the backup directory
				// will already exist, unless somebody deleted it...

				if (Directory.Exists(strBackupFolder) == false)
					Directory.CreateDirectory(strBackupFolder);

				// Backup the Product Manifest, if one exists on the client machine...
				
				string strProductManifestPath = StdLib.GetProductManifestPath();

				// The product manifest is copied into the root of the backup folder, where
				// RollBack looks for ProductManifest.xml under the support folder's Backups path.
				if(strProductManifestPath != "")
				{
					logger.AddLogEntry ("Backing up Product Manifest:  " + strProductManifestPath, ENTRY_TYPE.STANDARD_MESSAGE);
					StdLib.CopyFile(strProductManifestPath, strBackupFolder);
				}

				foreach (Product product in patch.Products) 
				{
					progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_BACKINGUP_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_BACKING_UP_PRODUCT, product.Name));

					foreach (PatchFile file in product.Files) 
					{	
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_BACKINGUP_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_BACKING_UP_FILE, file.Target()));

						// Only existing targets flagged Backup are copied, for every product
						// whether Found or not.
						if ((File.Exists(StrMan.ExpVar(file.Target()))) && file.Backup == true)
						{
							strTargetFile = System.IO.Path.Combine(strBackupFolder, file.BackupFolder);

							// An existing backup is never overwritten, so after repeated runs the
							// folder still holds the copy taken the first time.
							if(File.Exists(StrMan.ExpVar(System.IO.Path.Combine(strTargetFile, file.TargetFile))) == false)
							{
								logger.AddLogEntry("Backing up file: " + file.Target() + " to " + file.BackupFolder);
								StdLib.CopyFile(StrMan.ExpVar(file.Target()), strTargetFile);
							}
							else
							{
								logger.AddLogEntry("Skipping file backup, already exists in backup folder: " + file.Target());
							}
						}
					} // Patch File iteration
				} // Product iteration
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in BackupFiles() - " + Errors.ERROR_BACKINGUP_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_BACKINGUP_FILES, ex);
			}
		}

		/// <summary>
		/// Copies all of the update files to their required location on the client
		/// machine...
		/// </summary>
		private void DeployFiles()
		{
			try
			{
				bool bSkip;
				string strSourceFile = "";
				DateTime dtFileSource_LastWriteTime;
				DateTime dtFileTarget_LastWriteTime;
				// Built without configurations, so each local or network file can be checked
				// against its own AppliesToConfigurations list below.
				MachineConfigurationAnalyzer oMCA = new MachineConfigurationAnalyzer();

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_DEPLOYING_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_DEPLOYING_PRODUCT, product.Name));

						foreach (PatchFile file in product.Files) 
						{
							// Files whose target folder does not exist are skipped entirely; no
							// folders are created here.
							if (Directory.Exists(Path.GetDirectoryName(StrMan.ExpVar(file.Target()))))
							{
								progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_DEPLOYING_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_DEPLOYING_FILE, file.Target()));

								// A DeployOnlyIfFound file is written only when it already exists
								// on the machine; other files are always written.
								if((File.Exists(StrMan.ExpVar(file.Target())) && file.DeployOnlyIfFound == true) || file.DeployOnlyIfFound == false)
								{								
									bSkip = false;

									if(file.IgnoreDateTimeCheck == false &&	File.Exists(StrMan.ExpVar(file.Source())) && File.Exists(StrMan.ExpVar(file.Target())))
									{
										// The source date comes from the country-specific file
										// only when that file exists, matching the source chosen
										// for copying below.
										if(this.CountryCode == COUNTRY_CODE.en_us || file.IsCountrySpecific == false || !File.Exists(Path.Combine(Path.Combine(StrMan.ExpVar(file.SourceFolder), this.CountryCode.ToString()), file.SourceFile)))
											dtFileSource_LastWriteTime = File.GetLastWriteTime(StrMan.ExpVar(file.Source()));
										else
											dtFileSource_LastWriteTime = File.GetLastWriteTime(StrMan.ExpVar(Path.Combine(Path.Combine(StrMan.ExpVar(file.SourceFolder), this.CountryCode.ToString()), file.SourceFile)));

										dtFileTarget_LastWriteTime = File.GetLastWriteTime(StrMan.ExpVar(file.Target()));

										// compare last write times, skip copying if the source file is older than the target
										if (dtFileSource_LastWriteTime.CompareTo(dtFileTarget_LastWriteTime) < 0)
										{
											logger.AddLogEntry("Source file is older to or equal to the target, not deploying " + file.Target());
											logger.AddLogEntry("Source file date: " + dtFileSource_LastWriteTime.ToString() + "   Target file date: " + dtFileTarget_LastWriteTime.ToString());
											bSkip = true;
										}
									}
										
									if(file.SourceType == PF_SOURCE_TYPE.EMBEDDED && bSkip == false) 
									{										
											if(this.CountryCode == COUNTRY_CODE.en_us || file.IsCountrySpecific == false)
												strSourceFile = file.Source();
											else
												strSourceFile = file.SourceFolder + "." + this.CountryCode + "." + file.SourceFile;
										
											// Embedded files skip the per-file configuration check
											// that local and network files go through.
											EmbeddedResourceDeployer.DeployFile (strSourceFile, StrMan.ExpVar(file.Target()), file.DeployOnlyIfFound == false);
	
											// Deployed is what RollBack uses to decide which files
											// to restore.
											file.Deployed = true;
									}
									else if(file.SourceType == PF_SOURCE_TYPE.LOCAL || file.SourceType == PF_SOURCE_TYPE.NETWORK) 
									{
										if(bSkip == false)
										{
											if(this.CountryCode == COUNTRY_CODE.en_us || file.IsCountrySpecific == false)
												strSourceFile = StrMan.ExpVar(file.Source());
											else
											{
												strSourceFile = Path.Combine(Path.Combine(StrMan.ExpVar(file.SourceFolder), this.CountryCode.ToString()), file.SourceFile);

												if(File.Exists(strSourceFile) == false)
													strSourceFile = StrMan.ExpVar(file.Source());
											}
										
											if(oMCA.IsMachineInAValidConfiguration(file.AppliesToConfigurations))
											{
												logger.AddLogEntry ("Deploying file: " + file.Target());
												// The file is copied into the expanded target
												// folder, not to an explicit target file path.
												StdLib.CopyFile (strSourceFile, StrMan.ExpVar(file.TargetFolder));

												file.Deployed = true;
											}
											else
											{
												logger.AddLogEntry ("Machine not in required configuration, not deploying: " + file.Target());
											}											
										}
									}
								} // if Found or not set to Found required...
							}
						} // Patch File iteration
					} // Product found
				} // Product iteration
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in DeployFiles() - " + Errors.ERROR_DEPLOYING_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_DEPLOYING_FILES, ex);
			}
		}
		
		/// <summary>
		/// Called by the main patch process to register COM files..
		/// </summary>
		private void RegisterComFiles()
		{
			try
			{					
				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_REGISTERING_COM_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_REGISTERING_COM_FILES, product.Name));

						foreach (PatchFile file in product.Files) 
						{
							if((File.Exists(StrMan.ExpVar(file.Target()))) && file.ComRegister)
							{
								progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_REGISTERING_COM_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_REGISTERING_COM_FILE, file.Target()));

								System.Diagnostics.Process proc = new Process();

								// regsvr32 runs with /s so no dialog appears, and the target path
								// is quoted so spaces are allowed. WaitForExit makes each
								// registration finish before the next starts.
								proc.StartInfo.FileName = "regsvr32.exe";
								proc.StartInfo.Arguments = "/s \"" + StrMan.ExpVar(file.Target()) + "\"";
								proc.StartInfo.UseShellExecute = false;
								proc.StartInfo.RedirectStandardOutput = true;

								proc.Start();
								proc.WaitForExit();

								logger.AddLogEntry("Registering COM file: " + file.Target());
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in RegisterComFiles() - " + Errors.ERROR_REGISTERING_COM_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_REGISTERING_COM_FILES, ex);
			}
		}

		/// <summary>
		/// Called by the main patch process to register GAC files
		/// </summary>
		private void InstallGACFiles()
		{
			try
			{
				// One Publish instance from System.EnterpriseServices.Internal serves every GAC
				// install in the loop.
				Publish depObj = new Publish();

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_INSTALLING_GAC_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_INSTALLING_GAC_FILES, product.Name));

						foreach (PatchFile file in product.Files) 
						{
							if((File.Exists(StrMan.ExpVar(file.Target()))) && file.GACInstall)
							{
								progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_INSTALLING_GAC_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_INSTALLING_GAC_FILE, file.Target()));
								logger.AddLogEntry("Installing file in GAC: " + file.Target());
								depObj.GacInstall (StrMan.ExpVar(file.Target()));
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in RegisterGACFiles() - " + Errors.ERROR_INSTALLING_GAC_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_INSTALLING_GAC_FILES, ex);
			}
		}
		
		/// <summary>
		/// Called by the main patch process to register assemblies in the 
		/// component services (COM+) manifest...
		/// </summary>
		private void RegisterAssemblies()
		{
			try
			{
				Publish depObj = new Publish();

				foreach (Product product in patch.Products) 
				{
					if(product.Found)
					{
						progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_REGISTERING_ASSEMBLY_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_REGISTERING_ASSEMBLY_FILES, product.Name));

						foreach (PatchFile file in product.Files) 
						{
							if((File.Exists(StrMan.ExpVar(file.Target()))) && file.RegisterAssembly)
							{								
								progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_REGISTERING_ASSEMBLY_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_REGISTERING_ASSEMBLY_FILE, file.Target()));
								logger.AddLogEntry("Registering .NET Assembly: " + file.Target());

								try
								{								
									// A failure for one assembly is logged and the loop goes on to
									// the next file.
									depObj.RegisterAssembly (StrMan.ExpVar(file.Target()));
								}
								catch(Exception ex)
								{
									logger.AddLogEntry ("Exception Caught in RegisterAssemblies.RegisterAssembly() - " + Errors.ERROR_REGISTERING_ASSEMBLY_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
								}
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// This stage never throws, so an assembly registration failure cannot trigger
				// rollback.
				logger.AddLogEntry ("Exception Caught in RegisterAssemblies() - " + Errors.ERROR_REGISTERING_ASSEMBLY_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
			}
		}

		/// <summary>
		/// Sets the screen activation status of each new screen file on the 
		/// system to the value of the backed up version of the screen file...
		/// </summary>
		private void TransferScreenFileActivation()
		{			
			try
			{
				// Because && binds tighter than ||, the test reads as (ACC_SERVER configuration
				// and "ACC_SERVER" listed) or (ESTIMATING configuration and "ESTIMATING" listed).
				if(this._oMCA.tcACC_SERVER() && -1 != this._oMCA.AppliesToConfigurations.IndexOf("ACC_SERVER") || this._oMCA.tcESTIMATING() && -1 != this._oMCA.AppliesToConfigurations.IndexOf("ESTIMATING"))
				{
					foreach (Product product in patch.Products) 
					{
						if(product.Found)
						{
							progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_TRANSFERING_SCREENFILE_ACTIVATION, "");

							foreach(PatchFile file in product.Files)
							{
								if(file.SourceFile.ToLower().EndsWith(".scr"))
								{
									// The backup copy is looked up by SourceFile name under the
									// file's BackupFolder, while the installed file uses
									// TargetFile. Both must exist before activation is
									// transferred.
									string backupFile = System.IO.Path.Combine(StrMan.ExpVar(patch.PatchBackupFolder), file.BackupFolder);
									backupFile = System.IO.Path.Combine(backupFile, file.SourceFile);
									string targetFile = StrMan.ExpVar(file.Target());

									if(System.IO.File.Exists(targetFile) && System.IO.File.Exists(backupFile))
									{
										progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_TRANSFERING_SCREENFILE_ACTIVATION, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_TRANSFERING_SCREENFILE_ACTIVATION, file.Target()));
										logger.AddLogEntry("Transferring screen file information from: " + backupFile + " to " + targetFile);
										tsScreenFile target = new tsScreenFile(targetFile, registry.AccountingPath, System.IO.Path.GetFileNameWithoutExtension(file.TargetFile));
										// The base name without extension identifies the screen in
										// both places, and the backup folder is given as the place
										// to read the old activation from.
										target.TransferActivationInformation(System.IO.Path.GetFileNameWithoutExtension(file.TargetFile), System.IO.Path.Combine(StrMan.ExpVar(patch.PatchBackupFolder), file.BackupFolder));
									} // end if file exists
								} // end if .scr file
							} // end foreach patch file...
						} // end if product found...
					} // end foreach product
				} // end if client machine is set to ACC_SERVER or ESTIMATING...
			}
			catch (Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in TransferScreenFileActivation() - " + Errors.FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1 + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.FAILURE_SCREENFILE_TRANSFERING_ACTIVATION_1, ex);
			}
		}
		
		/// <summary>
		/// Updates the dictionary files to the latest version...
		/// </summary>
		public void UpdateDictionaries()
		{
			try
			{
				// The dictionary update runs only on an accounting server configuration; otherwise
				// the stage does nothing.
				if(_oMCA.tcACC_SERVER())
				{
					// Cleanup the Wininst folder before proceeding...

					logger.AddLogEntry ("Deleting dictionary files found in Wininst folder.", ENTRY_TYPE.STANDARD_MESSAGE);

					// Clearing *.dct files from Wininst first means only dictionaries copied in
					// below are present when the native updater runs.
					StdLib.CleanFolderByExtension(Path.Combine(registry.AccountingPath, "Wininst"), "*.dct");

					// Backup the current dictionaries to the Wininst folder...

					foreach (Product product in patch.Products) 
					{
						if(product.Found)
						{
							foreach (PatchFile file in product.Files)
							{
								if(file.TargetExists())
								{
									FileInfo tf = new FileInfo(file.Target());

									// Only .dct files whose BackupFolder is empty are copied,
									// taken from the root of the patch backup folder under their
									// TargetFile name.
									if(tf.Extension.ToLower() == ".dct" && file.BackupFolder == "")
									{
										logger.AddLogEntry ("Copying original dictionary file to Wininst folder: " + file.TargetFile, ENTRY_TYPE.STANDARD_MESSAGE);

										StdLib.CopyFile (StrMan.ExpVar(System.IO.Path.Combine(System.IO.Path.Combine(patch.PatchBackupFolder, file.BackupFolder), file.TargetFile)), Path.Combine(registry.AccountingPath, "Wininst"));
									}
								}
							}
						} // end if product found...
					} // end foreach product

					logger.AddLogEntry ("Updating dictionary files.", ENTRY_TYPE.STANDARD_MESSAGE);

					// The native call returns 0 on failure, which is turned into an exception and
					// leads to rollback.
					if( 0 == UpdateDictionaryFiles() )
					{
						throw new ApplicationException(Errors.ERROR_DICT_CANNOT_UPGRADE);
					}

					// Delete any remaining Wininst .dct files...
					logger.AddLogEntry ("Deleting dictionary files found in Wininst folder.", ENTRY_TYPE.STANDARD_MESSAGE);

					// Wininst is cleared again after a successful update.
					StdLib.CleanFolderByExtension(Path.Combine(registry.AccountingPath, "Wininst"), "*.dct");
				}
			}
			catch (Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in UpdateDictionaries() - " + Errors.ERROR_UPDATING_DICT_FILES + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_UPDATING_DICT_FILES, ex);
			}			
		}

		/// <summary>
		/// Writes the ProductManifest.xml file to the client machine...
		/// </summary>
		private void UpdateProductManifestXML()
		{
			// Machines without a product manifest skip this stage without touching the progress
			// bar.
			if(StdLib.GetProductManifestPath() == "")
				return;

			progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_UPDATING_PRODUCTMANIFEST, "");

			try
			{
				Product lastProduct = null;
				foreach (Product product in patch.Products) 
				{
					// We want to update the PM.xml file once for each product that we found...
					if(product.Found)
					{
						logger.AddLogEntry ("Updating ProductManifest.xml file: " + patch.SuiteName + ", " + patch.SuiteVersion + ", " + product.Name + ", " + product.ProductManifestVersion + ", " +  product.Version);
						ProductManifestWriter.UpdateManifest(patch.SuiteName, patch.SuiteVersion, product.Name, product.ProductManifestVersion, product.Version);
					}

					// Set for every product, Found or not, so the applications entry below is
					// written whenever the patch lists any product.
					lastProduct = product;
				}

				if(lastProduct != null)
				{					
					logger.AddLogEntry ("Updating ProductManifest.xml file for applications: " + patch.AssociatedApplications);
					ProductManifestWriter.UpdateManifest(patch.SuiteName, patch.SuiteVersion, patch.PatchVersion, patch.AssociatedApplications);
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in UpdateProductManifestXML() - " + Errors.ERROR_UPDATING_PRODUCTMANIFEST + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_UPDATING_PRODUCTMANIFEST, ex);
			}
		}

		/// <summary>
		/// Writes the MANIFEST.txt patch history file into the given folder...
		/// </summary>
		/// <param name="WriteToPath">The path to write out the MANIFEST.txt file</param>
		private void WriteManifestTXT (string WriteToPath)
		{					
			progressForm.IncrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_WRITING_MANIFESTTXT, "");
			
			try
			{
				// When the folder does not exist, nothing is written and no error is raised.
				if(System.IO.Directory.Exists(WriteToPath))
				{
					logger.AddLogEntry ("Writing Manifest.txt: " + System.IO.Path.Combine(WriteToPath, patch.Name + " MANIFEST.txt"),  ENTRY_TYPE.STANDARD_MESSAGE);

					// The file is named after the patch, for example "Update 5 MANIFEST.txt", and
					// an existing file with that name is replaced.
					TextWriter tw = new StreamWriter(System.IO.Path.Combine(WriteToPath, patch.Name + " MANIFEST.txt"));
					tw.WriteLine("Patch Description: " + patch.Description);
					tw.WriteLine("Version:" + patch.PatchVersion);
					tw.WriteLine("Suite Build Version: " + patch.PatchSuiteBuild);
					tw.WriteLine("Last Applied on: " + DateTime.Now.ToLongDateString() + " at " + DateTime.Now.ToLongTimeString());
					tw.Close();
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in WriteManifestTXT() - " + Errors.ERROR_WRITING_MANIFESTTXT + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_WRITING_MANIFESTTXT, ex);
			}
		}
		
		/// <summary>
		/// Attempts to determine the country of the client machine.  This is done by analyzing a
		/// screen file of the update that exists on the client machine, looking for the country code...
		/// </summary>
		/// <returns>Returns the COUNTRY_CODE value</returns>
		private COUNTRY_CODE DetermineCountryCode()
		{
			COUNTRY_CODE countryCode;
			PatchFile pfScreenFile;

			try
			{
				// en_us is returned unless the registry gives an accounting path and an installed
				// screen file reports another country.
				countryCode = COUNTRY_CODE.en_us;

				if(registry.AccountingPath != "")
				{
					pfScreenFile = null;
					foreach (Product product in patch.Products) 
					{
						foreach (PatchFile file in product.Files) 
						{
							// Look through the patch file screen files until we find one
							// that exists on the client machine...

							if(5 < file.TargetFile.Length && file.TargetFile.Substring(file.TargetFile.Length - 4, 4).ToLower() == ".scr" && System.IO.File.Exists(StrMan.ExpVar(file.Target())))
							{
								pfScreenFile = file;
								logger.AddLogEntry ("Found screen file for country code analysis: " + StrMan.ExpandVariables(file.Target()), ENTRY_TYPE.STANDARD_MESSAGE);

								break;
							}
						}

						if(pfScreenFile != null)
							break;
					}
				
					if(pfScreenFile != null)
					{
						string SourceFilenameStripExt = pfScreenFile.TargetFile.Substring(0, pfScreenFile.TargetFile.Length - 4);
						
						tsScreenFile screenFile = new tsScreenFile(StrMan.ExpVar(pfScreenFile.Target()), registry.AccountingPath, SourceFilenameStripExt);
						
						// Canada is checked after Australia, so a file reporting both ends as
						// en_can.
						if(screenFile.IsCountryCodeAustralia)
							countryCode = COUNTRY_CODE.en_aus;
						if(screenFile.IsCountryCodeCanada)
							countryCode = COUNTRY_CODE.en_can;
					}
				}
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in DetermineCountryCode() - " + Errors.ERROR_DETERMINING_COUNTRY_CODE + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				throw new ApplicationException(Errors.ERROR_DETERMINING_COUNTRY_CODE, ex);
			}

			return countryCode;
		}
		
		/// <summary>
		/// Restores the backup files to their original location to revert the system back to what
		/// it was prior to patching...
		/// </summary>
		private void RollBack()
		{
			try
			{
				string strProductManifestPath = StdLib.GetProductManifestPath();
				// Restores from the Backups subfolder of the support folder, and copies the
				// product manifest back only if a backup of it and a live product manifest path
				// both exist.
				string strLocalRollbackFolder = StrMan.ExpVar(System.IO.Path.Combine(patch.PatchLocalLocation, "Backups"));

				if(System.IO.File.Exists(System.IO.Path.Combine(strLocalRollbackFolder, "ProductManifest.xml")) && strProductManifestPath != "")
				{
					logger.AddLogEntry ("Restoring Product Manifest:  " + strProductManifestPath, ENTRY_TYPE.STANDARD_MESSAGE);
					StdLib.CopyFile(System.IO.Path.Combine(strLocalRollbackFolder, "ProductManifest.xml"), System.IO.Path.GetDirectoryName(strProductManifestPath));
				}

				foreach (Product product in patch.Products) 
				{
					foreach (Service service in product.Services) 
					{
						// Every installed service is stopped first so restored files are not held
						// open. Services reinstalled during this run are uninstalled again.
						if(service.Installed)
						{
							progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_STOPPING_SERVICE, service.Name));
							logger.AddLogEntry(string.Format (Sage.Install.Sparrow.Resources.Progress.ACTION_STOPPING_SERVICE, service.Name));
							service.StopService();

							if(service.HasBeenReInstalled)
							{
								progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_UNINSTALLING_SERVICE, service.Name));
								logger.AddLogEntry(string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_UNINSTALLING_SERVICE, service.Name));
								service.Uninstall();
							}
						}
					}
				} // Service iteration
						
				foreach (Product product in patch.Products) 
				{
					foreach (PatchFile file in product.Files) 
					{
						// Moves the progress bar back two steps per file, and a third either when
						// the file is restored or in the else branch.
						progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES);
						progressForm.DecrementProgress ();

						if(file.Deployed)
						{
							progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_ROLLING_BACK, file.Target()));
							logger.AddLogEntry(string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_ROLLING_BACK, file.Target()));
						
							// The backed-up copy is taken from the file's BackupFolder subfolder
							// and copied into the expanded target folder.
							string strFileSource = System.IO.Path.Combine(System.IO.Path.Combine(strLocalRollbackFolder, file.BackupFolder), file.TargetFile);
							string strFileTarget = StrMan.ExpVar(file.TargetFolder);
							StdLib.CopyFile (strFileSource, strFileTarget);
						}
						else
						{
							progressForm.DecrementProgress ();
						}
					}
				} // Patch file iteration

				foreach (Product product in patch.Products) 
				{
					foreach (Service service in product.Services) 
					{
						// After files are restored, services this run uninstalled are reinstalled
						// and services it stopped are started again.
						if(service.HasBeenUnInstalled)
						{
							progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_INSTALLING_SERVICE, service.Name));
							logger.AddLogEntry(string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_INSTALLING_SERVICE, service.Name));
							service.Install();
						}

						if(service.HasBeenStopped)
						{
							progressForm.DecrementProgress (Sage.Install.Sparrow.Resources.Progress.STAGE_ROLLING_BACK_FILES, string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_STARTING_SERVICE, service.Name));
							logger.AddLogEntry(string.Format(Sage.Install.Sparrow.Resources.Progress.ACTION_STARTING_SERVICE, service.Name));
							service.StartService();
						}
					}
				} // Service iteration
			}
			catch(Exception ex)
			{
				logger.AddLogEntry ("Exception Caught in RollBack() - " + Errors.ERROR_ROLLING_BACK + ": " + ex.Message, ENTRY_TYPE.FATAL_ERROR);
				// Any failure stops the remaining restore steps and is rethrown. The constructor
				// catches it so Finalize still runs.
				throw new ApplicationException(Errors.ERROR_ROLLING_BACK, ex);
			}
		}
	}
}
