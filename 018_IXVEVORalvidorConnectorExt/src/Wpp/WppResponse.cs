namespace IXVEVO.Ralvidor.Connector.Ext.Wpp
{
    using System.Net;

    /// <summary>
    /// The response type from a CloudService request.
    /// </summary>
    public class WppResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WppResponse"/> class.
        /// </summary>
        /// <param name="status">
        /// The status value.
        /// </param>
        /// <param name="cloudId">
        /// The cloud id.
        /// </param>
        public WppResponse(HttpStatusCode status, string cloudId)
        {
            this.Status = status;
            this.CloudId = cloudId;
        }

        /// <summary>
        /// Gets the status code.
        /// </summary>
        public HttpStatusCode Status { get; private set; }

        /// <summary>
        /// Gets the cloud id.
        /// </summary>
        public string CloudId { get; private set; }
    }
}
