using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ServiceProcess;
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;
using Sage.Install.Sparrow.Libraries;
using Sage.Install.Sparrow.Resources;

namespace Sage.Install.Sparrow.CoreObjects
{
    /// <summary>
    /// This class is used to create and control WIN32 services.
    /// </summary>
    /// <remarks>
    /// Sample xml:<br/><br/>&lt;Services&gt;<br/>
    /// &lt;Service 
    ///    Name="ExampleService" 
    ///    FileName="" 
    ///    Stop="true" 
    ///    Restart="true" 
    ///    UnInstall="false" 
    ///    ReInstall="false" 
    ///    AppliesToConfigurations="" 
    ///    xsi:noNamespaceSchemaLocation="service.xsd"/&gt;<br/>
    ///&lt;/Services&gt;<br/>
    /// </remarks>
	[Serializable()]
    public partial class Service
    {
        /// <summary>
        /// Creates an instance of the service object.
        /// </summary>
        /// <param name="Name">Name of the service. This is a required value.</param>
        /// <param name="Stop">Indicates whether the service should be stopped.</param>
        /// <param name="Restart">Indicates whether the service should be restarted.</param>
        public Service (String Name, Boolean Stop, Boolean Restart)
            : this (Name, "", Stop, Restart, false, false)
        {
        }

        /// <summary>
        /// Creates an instance of the service object.
        /// </summary>
        /// <param name="Name">Name of the service. This is a required value.</param>
        /// <param name="FullyQualifiedFilename">Service filename.</param>
        /// <param name="Stop">Indicates whether the service should be stopped.</param>
        /// <param name="Restart">Indicates whether the service should be restarted.</param>
        public Service (String Name, String FullyQualifiedFilename, Boolean Stop, Boolean Restart)
            : this (Name, FullyQualifiedFilename, Stop, Restart, false, false)
        {
        }

        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
        public string Name   
        {
            get { return sName; }
            set 
            {
                sName = value; 
                // Every assignment enumerates the installed services to resolve the controller,
                // including when the XmlSerializer sets Name. Uninstall, StopService and
                // StartService rely on that cached controller.
                service = FindService ();
            } 
        }

        /// <summary>
        /// Gets or sets the service filename (InstallUtil.exe/-u filename for install and uninstall).
        /// </summary>
        /// <example>  
        /// C:\Program Files\ExampleProduct\ExampleService.exe
        /// </example>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
        public String FileName
        {
            get { return this.sFilename; }
            set 
            { 
                this.sFilename = value; 
            } 
        }

        /// <summary>
        /// Gets or sets whether to stop the service.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="boolean")]
        public Boolean Stop   
        {
            get { return this.bStop; }
            set { this.bStop = value; }

        }

        /// <summary>
        /// Gets or sets whether to restart the service.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="boolean")]
        public Boolean Restart   
        {
            get { return this.bRestart; }
            set { this.bRestart = value; }

        }

        /// <summary>
        /// Gets or sets whether to uninstall the service.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="boolean")]
        public Boolean UnInstall
        {
            get { return this.bUnInstall; }
            set { this.bUnInstall = value; }
        }

        /// <summary>
        /// Gets or sets whether to re-install the service.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="boolean")]
        public Boolean ReInstall
        {
            get { return this.bReInstall; }
            set { this.bReInstall = value; }
        }

        /// <summary>
        /// Gets or sets whether the service has been stopped.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean HasBeenStopped   
        {
            get { return this.bHasBeenStopped; }
            set { this.bHasBeenStopped = value; }

        }

        /// <summary>
        /// Gets or sets whether the service has been restarted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean HasBeenRestarted
        {
            get { return this.bHasBeenRestarted; }
            set { this.bHasBeenRestarted = value; }
        }

        /// <summary>
        /// Gets or sets whether the service has been uninstalled.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean HasBeenUnInstalled
        {
            get { return this.bHasBeenUnInstalled; }
            set { this.bHasBeenUnInstalled = value; }
        }

        /// <summary>
        /// Gets or sets whether the service has been re-installed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Boolean HasBeenReInstalled
        {
            get { return this.bHasBeenReInstalled; }
            set { this.bHasBeenReInstalled = value; }
        }

        /// <summary>
        /// Gets or sets which product configurations this service applies to.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType="string")]
        public String AppliesToConfigurations
        { 
            get 
            {
                if (sAppliesToConfigurations == null)
                {
                    sAppliesToConfigurations = "";
                }
                return this.sAppliesToConfigurations;
            }
            set 
            {
                if (value == null)
                {
                    sAppliesToConfigurations = "";
                    return;
                }
                sAppliesToConfigurations = value;
            }
		}

        /// <summary>
        /// Gets or sets a value indicating that the service object is stopped.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Stopped 
        {
            get 
            {
                // Each read re-queries the service and replaces the cached controller. Returns
                // false when the service is not installed, so false does not mean running.
                service = FindService ();

                if (service != null)
                {
                    if (service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                        return true;
                    else
                        return false;
                }
                return false;
            }
            // Assigning has no effect; the value is always computed from the live service.
            set {}
        }

        /// <summary>
        /// Gets or sets whether the service object is installed.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Installed
        {
            get 
            {
                // Re-resolves the cached controller as a side effect.
                this.service = FindService ();
                if (this.service != null)
                                return true;
                return false;
            }
            set {}
        }

        /// <summary>
        /// Gets or sets whether the service object has started.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Started
        {
            get 
            {
                service = FindService ();

                if (service != null)
                {
                    // Only Running counts; StartPending and other transitional states return
                    // false.
                    if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                        return true;
                    else
                        return false;
                }
                return false;
            }
            set {}
        }

        /// <summary>
        /// Installs the service.
        /// </summary>
        public void Install()
        {
            try
            {
                // An empty filename makes install a silent no-op.
                if (0 < sFilename.Length)
                {
                    Process p = new Process ();

                    // Quotes are stripped from the expanded path and one pair is added back, so
                    // the path stays a single argument even when it contains spaces. The space
                    // after /LogFile= leaves that option empty and keeps the path as a separate
                    // argument.
                    p.StartInfo.Arguments = "/LogFile= \"" + 
                        StrMan.ExpVar (sFilename).Replace ("\"", "") + "\"";

                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // InstallUtil is expected under windir plus Paths.DOT_NET_1_FOLDER. Checking
                    // first gives the DOT_NET_1_NOT_INSTALLED message instead of a process start
                    // failure.
                    p.StartInfo.FileName = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("windir"), Paths.DOT_NET_1_FOLDER), "InstallUtil.exe");
                    if (!File.Exists(p.StartInfo.FileName))
                        throw new ApplicationException(Messages.DOT_NET_1_NOT_INSTALLED);
                    p.Start();

                    // Wait for the process to exit.
                    p.WaitForExit();
                    // ExitCode must be read before Close, which releases the process and makes
                    // ExitCode unavailable.
                    int iExitCode = p.ExitCode;
                    p.Close();
                    if (0 != iExitCode)
                        throw new ApplicationException("InstallUtil.exe returned " + iExitCode);
                    // A successful install is recorded in HasBeenReInstalled. The controller is
                    // re-resolved so later calls see the new service.
                    this.bHasBeenReInstalled = true;
                    this.service = FindService ();
                }
            }

            catch (System.Exception e)
            {
                // All failures, including a nonzero exit code, are rethrown with the service name
                // and the inner message.
                throw new ApplicationException ( string.Format(Errors.ERROR_INSTALLING_SERVICE_2, 
                    this.sName, e.Message), e);
            }

        }

        /// <summary>
        /// Uninstalls the service.
        /// </summary>
        public void Uninstall()
        {
            try
            {                           
                // Does nothing unless the service was found on the last lookup and a filename is
                // set. The cached controller is not refreshed first.
                if ((service != null)&&(0 < sFilename.Length))
                {
                    Process p = new Process ();
                                        
                    // Arguments follow the same shape as Install with /u first, e.g. /u /LogFile=
                    // "C:\Svc\A.exe".
                    string filename = StrMan.ExpVar (sFilename).Replace ("\"", "");

                    // Start the process.
                    p.StartInfo.Arguments = "/u /LogFile=  \"" + filename + "\"";
                    p.StartInfo.FileName = Path.Combine(Path.Combine(Environment.GetEnvironmentVariable("windir"), Paths.DOT_NET_1_FOLDER), "InstallUtil.exe");
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    if (!File.Exists(p.StartInfo.FileName))
                        throw new ApplicationException(Messages.DOT_NET_1_NOT_INSTALLED);
                    p.Start();


                    // Wait for the process to exit.
                    p.WaitForExit();
                    int iExitCode = p.ExitCode;
                    p.Close();
                    if (0 != iExitCode)
                        throw new ApplicationException("InstallUtil.exe returned " + iExitCode);
                    this.bHasBeenUnInstalled = true;
                    // After a successful uninstall, this lookup normally finds nothing and leaves
                    // the controller null.
                    this.service = FindService ();

                }

            }

            catch (System.Exception e)
            {
                throw new ApplicationException ( string.Format(Errors.ERROR_UNINSTALL_SERVICE_2, 
                    this.sName, e.Message), e);
            }

        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void StopService ()
        {
            try
            {
                // An already stopped service is left alone, and HasBeenStopped stays unset.
                if ((service != null)&&(this.service.Status != System.ServiceProcess.ServiceControllerStatus.Stopped))
                {
                    service.Stop ();
                    // WaitForStatus throws System.ServiceProcess.TimeoutException when
                    // _MaxServiceWaitTimeSpan passes. The check below treats any other final state
                    // as a timeout too.
                    this.service.WaitForStatus (ServiceControllerStatus.Stopped, _MaxServiceWaitTimeSpan);

                    if (this.service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        this.bHasBeenStopped = true;
                    }
                    else
                    {
                       throw new System.ServiceProcess.TimeoutException();
                    }
                }
            }

            catch (System.Exception e)
            {
                // The wrapped message carries only the service name; the cause is in the inner
                // exception.
                throw new ApplicationException ( string.Format (Errors.ERROR_STOPPING_SERVICE_2, 
                    this.sName), e);
            }

        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public void StartService ()
        {
            try
            {
                if (this.service != null)
                {
                    // An already running service is skipped, and HasBeenRestarted stays unset.
                    if (this.service.Status != System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        service.Start ();
                        this.service.WaitForStatus (ServiceControllerStatus.Running, this._MaxServiceWaitTimeSpan);

                        if (this.service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                        {
                            // Set only after the service reaches Running within the wait limit.
                            this.bHasBeenRestarted = true;
                        }
                        else
                        {
                            throw new System.ServiceProcess.TimeoutException ();
                        }
                    }
                }
            }

            catch (System.Exception e)
            {
                throw new ApplicationException ( string.Format (Errors.ERROR_STARTING_SERVICE_2, 
                    this.sName), e);
            }

        }

        /// <summary>
        /// Gets or sets the status of the service.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Status 
        {
            get
            {
                this.service = FindService ();

                if (service != null)
                {
                    // Returns the ServiceControllerStatus name, e.g. "Running", or "" when the
                    // service is not installed.
                    return service.Status.ToString();
                }
                return "";
            }
            set {}
        }

        /// <summary>
        /// Finds the service.
        /// </summary>
        /// <returns>a ServiceController instance if found, otherwise, null.</returns>
        private ServiceController FindService ()
        {
            // Matches on DisplayName, not the short service name, ignoring case; the first match
            // wins.
            try
            {
                // Get the list of services installed and see if a match is found.
                System.ServiceProcess.ServiceController [] services = System.ServiceProcess.ServiceController.GetServices ();

                foreach (System.ServiceProcess.ServiceController sc in services)
                {
                    // Compare ignoring case.
                    if (sc.DisplayName.ToLower () == this.sName.ToLower ())
                    {
                        // Refresh makes Status reflect the current state rather than the state
                        // captured when GetServices ran.
                        sc.Refresh ();
                        return sc;
                    }
                }
                return null;
            }

            catch (System.Exception e)
            {
                // A failure to enumerate services surfaces as ApplicationException, so every
                // property that calls FindService can throw.
                throw new ApplicationException ( string.Format (Errors.ERROR_FINDING_SERVICE, 
                    this.sName), e);
            }
        }

        /// <summary>
        /// Holds the controller of the service.
        /// </summary>
        private System.ServiceProcess.ServiceController service;
        /// <summary>
        /// Holds the display name of the service.
        /// </summary>
        private String sName;
        /// <summary>
        /// Holds the service filename.
        /// </summary>
        /// <example>
        /// C:\Program Files\ExampleProduct\ExampleService.exe
        /// </example>
        private String sFilename;
        /// <summary>
        /// Indicates whether the service should be stopped.
        /// </summary>
        private Boolean bStop;
        /// <summary>
        /// Indicates whether the service should be restarted.
        /// </summary>
        private Boolean bRestart;
        /// <summary>
        /// Indicates whether the service should be uninstalled.
        /// </summary>
        private Boolean bUnInstall;
        /// <summary>
        /// Indicates whether the service should be reinstalled.
        /// </summary>
        private Boolean bReInstall;
        /// <summary>
        /// Indicates whether the service has been stopped.
        /// </summary>
        private Boolean bHasBeenStopped;
        /// <summary>
        /// Indicates whether the service has been restarted.
        /// </summary>
        private Boolean bHasBeenRestarted;
        /// <summary>
        /// Indicates whether the service has been uninstalled.
        /// </summary>
        private Boolean bHasBeenUnInstalled;
        /// <summary>
        /// Indicates whether the service has been reinstalled.
        /// </summary>
        private Boolean bHasBeenReInstalled;
        /// <summary>
        /// Indicates which product configurations this service applies to.
        /// </summary>
        private String sAppliesToConfigurations;
        /// <summary>
        /// Holds the maximum time to wait for a service to change status. 
        /// </summary>
        private TimeSpan _MaxServiceWaitTimeSpan;
    }
}
