namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Plain mutable holder; both properties start null until assigned.
    /// </summary>
    public class DeviceInformations
    {
        /// <summary>
        /// can be a hostname, an ip address or a mDNS name
        /// </summary>
        public string HostNameOrIp { get; set; }
        public string InstrinsicId { get; set; }
    }
}
