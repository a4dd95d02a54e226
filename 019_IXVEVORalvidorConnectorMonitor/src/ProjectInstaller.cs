/*
 * Installer that registers the monitor as an automatically starting Windows service running under
 * the LocalSystem account.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace IXVEVO.Ralvidor.Connector.Monitor
{
    /// <summary>
    /// RunInstaller(true) lets installation tools discover this class and run the installers added
    /// to Installers.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Holds designer components; it is disposed only when it is not null.
        /// </summary>
        private IContainer components;
        private ServiceProcessInstaller jamcMonitorServiceProcessInstaller;
        /// <summary>
        /// Its ServiceName must match the one MonitorService sets.
        /// </summary>
        private ServiceInstaller jamcMonitorServiceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        // Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            jamcMonitorServiceProcessInstaller = new ServiceProcessInstaller();
            jamcMonitorServiceInstaller = new ServiceInstaller();

            jamcMonitorServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            jamcMonitorServiceProcessInstaller.Password = null;
            jamcMonitorServiceProcessInstaller.Username = null;

            jamcMonitorServiceInstaller.ServiceName = "HPJamcMonitor";
            jamcMonitorServiceInstaller.Description = "Monitors the IXVEVO Jetadvantage Management Connector.";
            jamcMonitorServiceInstaller.DisplayName = "IXVEVO Jetadvantage Management Connector Monitor";
            jamcMonitorServiceInstaller.StartType = ServiceStartMode.Automatic;
            
            Installers.AddRange(new Installer[] { this.jamcMonitorServiceProcessInstaller, this.jamcMonitorServiceInstaller });
        }
        #endregion
    }
}
