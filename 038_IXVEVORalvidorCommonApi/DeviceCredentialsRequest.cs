namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work on the credentials of a device, or on the global credentials.
    /// </summary>
    public class DeviceCredentialsRequest
    {
        public DeviceCredentialsAction Action { get; set; }
        public CredentialType CredType { get; set; }
        public DeviceCredentials Credentials { get; set; }
        public bool GlobalCredential { get; set; }
        public bool IsCredentialSync { get; set; }
    }
}
