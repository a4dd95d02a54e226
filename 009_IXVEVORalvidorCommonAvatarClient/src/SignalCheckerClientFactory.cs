namespace IXVEVO.Ralvidor.Common.AvatarClient
{
    using System.Net;

    using IXVEVO.Ralvidor.Common.AvatarClient.Clients;

    /// <summary>
    /// Builds the HTTP signal and connectivity-config clients, both reaching the cloud through the given web proxy.
    /// </summary>
    public class SignalCheckerClientFactory : ISignalCheckerClientFactory
    {
        private readonly IWebProxy webProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalCheckerClientFactory"/> class.
        /// </summary>
        /// <param name="webProxy">The web proxy to reach the cloud through, or null.</param>
        public SignalCheckerClientFactory(IWebProxy webProxy)
        {
            this.webProxy = webProxy;
        }

        public ISignalClient CreateSignalClient()
        {
            return new SignalClient(this.webProxy);
        }

        public IConnectivityConfigClient CreateConnectivityConfigClient()
        {
            return new ConnectivityConfigClient(this.webProxy);
        }
    }
}
