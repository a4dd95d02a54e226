/*
 * Builds both Basic and OAuth credential objects from device credentials. Either one is null when
 * its input is null, and both are null when the credentials object itself is null.
 */
namespace EapNetworkLib
{
    public class HttpCredentials
    {
        public HttpCredentials(NetLibDeviceCredentials credentials)
        {
            BasicAuthCredentials = HttpBasicAuthCredentials.Create(credentials?.AdminUserName, credentials?.AdminPassword);
            OAuthCredentials = HttpOAuthCredentials.Create(credentials?.OAuthToken);
        }

        public HttpBasicAuthCredentials BasicAuthCredentials { get; }

        public HttpOAuthCredentials OAuthCredentials { get; }
    }
}
