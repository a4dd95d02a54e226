namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A device as the cloud names it: who it is, where it is, and the credentials to reach it.
    /// </summary>
    public class DeviceIdentifier
    {
        public DeviceIdentity DeviceIdentity { get; set; }
        public Addressing Addressing { get; set; }
        public DeviceCredentials DeviceCredentials { get; set; }
    }
}
