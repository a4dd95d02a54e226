/*
 * Declares JSON shapes for SNMPv1/v2 configuration: a full document, and a smaller one that
 * carries only the enabled flag and the access option.
 */
namespace MelteRo.Steps
{
    using McoTranslation.Message;
    using Newtonsoft.Json;
    using System.Net.Http;


    // classes for SNMPv1v2
    public class SNMPv1v2
    {
        public string version { get; set; }
        public string snmpv1v2Enabled { get; set; }
        public string accessOption { get; set; }
        public string readOnlyCommunityName { get; set; }
        public string readOnlyPublicAllowed { get; set; }
        public string writeOnlyCommunityName { get; set; }
    }
    /// <summary>
    /// Reduced SNMPv1/v2 document that holds only the enable flag and the access option.
    /// </summary>
    public class SNMPv1v2RW
    {
        public string snmpv1v2Enabled { get; set; }
        public string accessOption { get; set; }
    }
}
