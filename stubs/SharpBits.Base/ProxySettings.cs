// Stand-in for SharpBits.Base.ProxySettings: the proxy a job downloads through.
namespace SharpBits.Base
{
    public class ProxySettings
    {
        public ProxyUsage ProxyUsage { get; set; }

        public string ProxyList { get; set; }

        public string ProxyBypassList { get; set; }
    }
}
