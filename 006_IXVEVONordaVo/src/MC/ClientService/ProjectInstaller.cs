/*
 * Registers the client service with Windows at install time, running under the NetworkService
 * account with automatic start, and starts it once the install is committed. The constructor
 * builds a process installer and a service installer and adds both to Installers. The Committed
 * handler then starts the service by strServiceName, so the name it starts must be the one it
 * registered.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;

namespace IXVEVO.NordaVo.MC.ClientService
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private string strServiceName = string.Empty;
        private string strServiceDisplayName = string.Empty;
        private ServiceInstaller serviceInstaller1;
        private ServiceProcessInstaller serviceProcessInstaller1;

        public ProjectInstaller()
        {
            // This must equal the ServiceName the service class sets on itself, or the installed
            // entry and the running service will not match.
            strServiceName = "HPNordaVoClientService";
            strServiceDisplayName = "HPDeviceConnectClientService";
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            // NetworkService is a built-in account, so no username or password is supplied.
            processInstaller.Account = ServiceAccount.NetworkService;
            serviceInstaller.DisplayName = strServiceDisplayName;
            serviceInstaller.Description = "Device Connect-Management Console client service";
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.ServiceName = strServiceName;
            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
            // Start the service once the installation has been committed.
            this.Committed += new InstallEventHandler(ServiceInstaller_Committed);


        }

        private void ServiceInstaller_Committed(object sender, InstallEventArgs e)
        {
            // This is process-wide for this installer process: a server certificate is accepted
            // only when it has no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)((sender1, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None);
            // Looks up the service by the same name set on serviceInstaller.ServiceName in the
            // constructor.
            ServiceController serviceController = new ServiceController(strServiceName);
            serviceController.Start();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless assigned elsewhere, so this guard usually skips
            // straight to the base cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.NetworkService;
            this.serviceProcessInstaller1.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceInstaller1});
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.DisplayName = strServiceDisplayName;
            this.serviceInstaller1.ServiceName = "NordaVoClientService";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1});

        }

        #endregion
    }
}
