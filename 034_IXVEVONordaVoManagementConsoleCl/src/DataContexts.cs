using System.ComponentModel;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// What the main window shows by binding: the registration status and the JAM status.
    /// </summary>
    public class DataContexts : INotifyPropertyChanged
    {
        private string status = string.Empty;
        private string jamStatus = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        public string JAMStatus
        {
            get { return jamStatus; }
            set
            {
                jamStatus = value;
                NotifyPropertyChanged("JAMStatus");
            }
        }

        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
