/*
 * Carries operating system name, model name and CPU core count as strings, each starting null.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class SystemdataValuePayload
    {
        private string osName;
        private string modelName;
        private string cores;

        public string OSName
        {
            get { return osName; }
            set { osName = value; }
        }

        public string ModelName
        {
            get { return modelName; }
            set { modelName = value; }
        }

        /// <summary>
        /// The core count is kept as text in the field named cores, so callers parse it themselves.
        /// </summary>
        public string CPUCores
        {
            get { return cores; }
            set { cores = value; }
        }
    }
}
