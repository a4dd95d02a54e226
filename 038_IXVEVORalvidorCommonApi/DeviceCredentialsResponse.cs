namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The outcome of work on device credentials.
    /// </summary>
    public class DeviceCredentialsResponse
    {
        public DeviceCredentialsAction Action { get; set; }
        public CredentialType CredType { get; set; }
        public bool ActionSuccessful { get; set; }
        public bool IsGlobal { get; set; }
        public bool IsCredentialSync { get; set; }
    }
}
