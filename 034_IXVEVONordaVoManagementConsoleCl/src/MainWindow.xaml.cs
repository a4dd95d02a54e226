using Cassia;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Xml.Linq;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// The tray's main window: registration of this instance, the JAM connector's state and the
    /// diagnostic commands. The client service answers through the tray's CommunicationManager,
    /// which updates this window.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Name of the last diagnostic command started from this window; ShowResult shows its result.
        /// </summary>
        private string executedCommand = string.Empty;

        public DataContexts DataContextsObj { get; private set; }

        /// <summary>
        /// Ends a diagnostic run that gets no answer; replaced on each run, since it is closed when the answer comes.
        /// </summary>
        public System.Timers.Timer DiagExecutiontimer { get; private set; }

        public bool IsDiagnosticExecuted { get; set; }

        public bool IsRebootRequired { get; set; }

        public MainWindow()
        {
            InitializeComponent();
            DataContextsObj = new DataContexts();
            DataContext = DataContextsObj;
            DiagExecutiontimer = new System.Timers.Timer();
            txtRegistrationkey.Text = RegistryClass.RegClassInstance.GetRegistryFieldValue("RegistrationKey");
            txtCustomerID.Text = RegistryClass.RegClassInstance.GetRegistryFieldValue("CustomerID");
            if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim().ToUpper() == "Y")
            {
                DataContextsObj.Status = "Registered; Status:" + GetServerStatus();
                txtRegistrationkey.IsEnabled = false;
                txtCustomerID.IsEnabled = false;
            }
            else
            {
                DataContextsObj.Status = "Not Registered; Status:" + GetServerStatus();
            }
            // Set before the version request, since JAMVersionStateMessage reads it.
            TxtJAMServiceStatus.Text = ServiceStatus("IXVEVO JetAdvantage Management Connector", "JAM Service not found");
            // Made on this window's thread, the CommunicationManager hosts the tray's pipe here, so the
            // service's answers (JAMVersionStateMessage for this request) run on this thread.
            CommunicationManager.CommunicationManagerInstance.GetJAMVersionStatefromServer();
        }

        /// <summary>
        /// State of the client service, the server end of the tray's pipes.
        /// </summary>
        public string GetServerStatus()
        {
            return ServiceStatus("HPNordaVoClientService", "Client Service not found");
        }

        /// <summary>
        /// Shows the result file of the last diagnostic command:
        /// CommandResults\&lt;command file name without extension&gt;_Result.xml in the command library.
        /// </summary>
        public void ShowResult()
        {
            string libraryPath = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
            string fileName = XDocument.Load(Path.Combine(libraryPath, "CommandLibrary.xml")).Descendants("Command")
                .First(o => o.Attribute("Name").Value.Trim().ToUpper() == executedCommand).Attribute("FileName").Value.Trim();
            new ResultWindow(Path.Combine(Path.Combine(libraryPath, "CommandResults"), Path.GetFileNameWithoutExtension(fileName) + "_Result.xml")).Show();
        }

        private static string ServiceStatus(string serviceName, string notFound)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    return service.Status.ToString();
                }
            }
            catch (InvalidOperationException)
            {
                return notFound;
            }
        }

        /// <summary>
        /// Sends the key to the client service; the panels stay locked until RegistrationStatusMessage
        /// brings its answer.
        /// </summary>
        private void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            EnablePanels(false);
            try
            {
                CommunicationManager.CommunicationManagerInstance.SendRegistrationKeyToServer(txtRegistrationkey.Text.Trim(), Environment.MachineName, string.Empty, string.Empty, string.Empty);
            }
            catch (Exception)
            {
                // The service was not reached (already shown to the user): no answer will come.
                EnablePanels(true);
            }
        }

        private void EnablePanels(bool isEnabled)
        {
            ProxySetting.IsEnabled = isEnabled;
            Command.IsEnabled = isEnabled;
            btnServiceRestart.IsEnabled = isEnabled;
            RegisterButton.IsEnabled = isEnabled;
            Status.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Runs the chosen library command for this tray through the command line (-EC ... SYSTEMTRAY
        /// &lt;user&gt;&lt;session&gt;); the command's -CS report reaches NotifyCommandExecutionStatusToTray
        /// on this tray's pipe, which unlocks the panel and shows the result.
        /// </summary>
        private void BtnCommandExecute_Click(object sender, RoutedEventArgs e)
        {
            executedCommand = cmbCommand.Text;
            IsDiagnosticExecuted = true;
            pnldiagnostics.IsEnabled = false;
            btnCommandExecute.Content = "Executing";
            circularBar.Visibility = Visibility.Visible;
            // The library's CommandProcessingTimeOutInSeconds (300).
            DiagExecutiontimer = new System.Timers.Timer(300000);
            DiagExecutiontimer.AutoReset = false;
            DiagExecutiontimer.Elapsed += (s, a) => Dispatcher.Invoke(() =>
            {
                IsDiagnosticExecuted = false;
                pnldiagnostics.IsEnabled = true;
                btnCommandExecute.Content = "Execute";
                circularBar.Visibility = Visibility.Hidden;
            });
            DiagExecutiontimer.Start();
            ITerminalServicesSession session = new TerminalServicesManager().CurrentSession;
            ProcessStartInfo startInfo = new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "IXVEVO.NordaVo.MC.ClientServiceInterface.exe",
                "-EC " + executedCommand + " [EMPTY] SYSTEMTRAY " + session.UserAccount.Value + session.SessionId);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            Process.Start(startInfo);
        }
    }
}
