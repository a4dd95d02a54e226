using System.Security;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// Proxy info 
    /// </summary>
    public class ProxyInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether to use proxy credentials
        /// </summary>
        private bool useProxyCred = false;

        /// <summary>
        /// Gets or sets a value indicating whether to use proxy credentials
        /// </summary>
        public bool UseProxyCred
        {
            // Defaults to false, so credentials are used only when set explicitly.
            get
            {
                return this.useProxyCred;
            }

            set
            {
                this.useProxyCred = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use default
        /// </summary>
        public bool UseDefault
        {
            // Defaults to true through the field initializer, so a new ProxyInfo means "use the
            // default proxy" until the caller clears it.
            get
            {
                return this.useDefault;
            }

            set
            {
                this.useDefault = value;
            }
        }

        /// <summary>
        /// Gets or sets proxy address
        /// </summary>
        public string ProxyAddress { get; set; }

        /// <summary>
        /// Gets or sets proxy port
        /// </summary>
        public string ProxyPort { get; set; }

        /// <summary>
        /// Gets or sets user name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets password
        /// </summary>
        public SecureString Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use default
        /// </summary>
        private bool useDefault = true;
    }
}
