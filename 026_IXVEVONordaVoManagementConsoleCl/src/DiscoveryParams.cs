/*
 * Plain data holders with no behaviour. DiscoveryParams groups a discovery's type, recurrence and
 * address ranges with proxy, contact and connector fields. RootObject, Result, Settings and Info
 * nest as RootObject.results, where each Result holds one Settings and one Info, and their member
 * names are lower-case.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using System.Collections.Generic;
    using System.Security;

    public class DiscoveryParams
    {
        public string DiscoveryType { get; set; }
        public string Recurrence { get; set; }
        public List<AddressRange> AddressRanges { get; set; }
        public string IsvApiKey { get; set; }

        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; }
        /// <summary>
        /// Null means no proxy port was given, which is not the same as 0.
        /// </summary>
        public int? ProxyPort { get; set; }
        public bool UseProxyCredentials { get; set; }
        public string ProxyUserName { get; set; }
        /// <summary>
        /// SecureString keeps the proxy password out of a plain managed string.
        /// </summary>
        public SecureString ProxyPassword { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Notes { get; set; }

        public string ConnectorId { get; set; }
        public string ConnectorGUID { get; set; }
    }

    public class AddressRange
    {
        public string StartAddress { get; set; }
        public string EndAddress { get; set; }
    }

    public class Settings
    {
        /// <summary>
        /// Numeric here, while DiscoveryParams holds discovery type and recurrence as strings.
        /// </summary>
        public int discoveryType { get; set; }
        public int recurrence { get; set; }
        /// <summary>
        /// Typed as object, so its entries are not turned into AddressRange instances.
        /// </summary>
        public List<object> addressRanges { get; set; }
    }

    public class Info
    {
        public string lastRun { get; set; }
        public string nextRun { get; set; }
        public int deviceFound { get; set; }
        public string elapsedTime { get; set; }
    }

    public class Result
    {
        public int scheduleId { get; set; }
        public Settings settings { get; set; }
        public Info info { get; set; }
    }

    public class RootObject
    {
        public List<Result> results { get; set; }
    }
}
