// Stand-in for SharpBits.Base.BitsCredentials: a user and password for the server or the proxy.
namespace SharpBits.Base
{
    public class BitsCredentials
    {
        public AuthenticationScheme AuthenticationScheme { get; set; }

        public AuthenticationTarget AuthenticationTarget { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
