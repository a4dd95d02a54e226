namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The OAuth token a device is reached with.
    /// </summary>
    public class OAuthCredentials
    {
        public string Token { get; set; }
    }
}
