namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Net.Security;

    /// <summary>
    /// Interface to set up the certificate validation in the main program
    /// </summary>
    public interface ISetupCertificateValidation
    {
        /// <summary>
        /// Setup the HttpWebRequest Service point manager.
        /// </summary>
        /// <param name="callback">the callback.</param>
        void SetupServicePointManager(RemoteCertificateValidationCallback callback);
    }
}
