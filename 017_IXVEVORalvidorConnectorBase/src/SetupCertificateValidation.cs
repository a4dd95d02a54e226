using System.Net;
using System.Net.Security;

namespace IXVEVO.Ralvidor.Connector.Base
{
	public class SetupCertificateValidation : ISetupCertificateValidation
    {
		public void SetupServicePointManager(RemoteCertificateValidationCallback callback)
		{
            // Both settings are process-wide and affect every request in the process, and TLS 1.2
            // becomes the only allowed protocol.
            ServicePointManager.ServerCertificateValidationCallback = callback;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }
	}
}
