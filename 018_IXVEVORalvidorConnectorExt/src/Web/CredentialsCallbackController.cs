namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    using System;
    using System.Web.Http;

    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;
    using IXVEVO.Ralvidor.Connector.Base.Web;

    /// <summary>
    /// Controller that handles cloud proxy callback updates.
    /// </summary>
    [RoutePrefix("api/credentialsCallback")]
    public class CredentialsCallbackController : BaseInternalController
    {
        /// <summary>
        /// Reference to the cloud proxy configuration.
        /// </summary>
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsCallbackController"/> class.
        /// </summary>
        /// <param name="cloudProxyData">
        /// The cloud proxy data.
        /// </param>
        public CredentialsCallbackController(ICloudProxyData cloudProxyData)
        {
            this.cloudProxyData = cloudProxyData;
        }

        /// <summary>
        /// Assigns how to refresh the credentials for the credentials object.
        /// </summary>
        /// <param name="credentialsCallback">
        /// The callback information about the cloud proxy.
        /// </param>
        [Route("")]
        [RequireApiKey]
        public void Post(CredentialsCallback credentialsCallback)
        {
            Guard.ArgumentNotNull(credentialsCallback, "CredentialsCallback");
            var uriBuilder = new UriBuilder
            {
                Host = "localhost",
                Port = credentialsCallback.Port,
                Path = credentialsCallback.Path
            };
            this.cloudProxyData.CredentialCallbackUri = uriBuilder.Uri;
        }
    }
}
