namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A password alone (PJL, file system, bootloader).
    /// </summary>
    public class PasswordCredentials
    {
        public string Password { get; set; }
    }
}
