/*
 * Credential set extended with the keys it is stored under: a device document id, the credential
 * type as the text of its enum name, and a row id.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.Credentials
{
    public class DeviceDSCredentials : DeviceCredentials
    {
        public DeviceDSCredentials()
        {
        }

        public DeviceDSCredentials(int deviceDocumentId, DeviceCredentials credentials, string credentialsType) : base(credentials)
        {
            DeviceDocumentId = deviceDocumentId;
            DSCredentialsType = credentialsType;
        }

        public int DeviceDocumentId { get; set; }
        public string DSCredentialsType { get; set; }
        public int Id { get; set; }
    }
}
