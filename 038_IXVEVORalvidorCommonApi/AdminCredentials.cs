namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The administrator of a device.
    /// </summary>
    public class AdminCredentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
