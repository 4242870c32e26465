using System;

namespace Sage.Install.Sparrow.CoreObjects
{
    public partial class Service
    {
        /// <summary>
        /// Creates an empty instance of the service object (required by the XmlSerializer).
        /// </summary>
        public Service ()
            : this ("", "", false, false, false, false)
        {
        }

        /// <summary>
        /// Creates an instance of the service object.
        /// </summary>
        /// <param name="Name">Name of the service. This is a required value.</param>
        /// <param name="FullyQualifiedFilename">Service filename.</param>
        /// <param name="Stop">Indicates whether the service should be stopped.</param>
        /// <param name="Restart">Indicates whether the service should be restarted.</param>
        /// <param name="UnInstall">Indicates whether the service should be uninstalled.</param>
        /// <param name="ReInstall">Indicates whether the service should be re-installed.</param>
        public Service (String Name, String FullyQualifiedFilename, Boolean Stop, Boolean Restart, Boolean UnInstall, Boolean ReInstall)
        {
            // Fields are assigned directly rather than through Name, so no service lookup happens
            // here. The controller stays null until Name is set or a status property is read.
            this.sName = Name;
            this.sFilename = FullyQualifiedFilename;
            this.bStop = Stop;
            this.bRestart = Restart;
            this.bUnInstall = UnInstall;
            this.bReInstall = ReInstall;
            this.sAppliesToConfigurations = "";
            // Two minutes is the limit StopService and StartService wait for a status change.
            this._MaxServiceWaitTimeSpan = new TimeSpan (0, 2, 0);
        }
    }
}
