namespace MelteRo
{
    /// <summary>
    /// The constructor that is called fixes the proxy kind and USB port. The LEDM port, prefix UUID
    /// and MCID can be set at any time, and all five take part in equality and hashing.
    /// </summary>
    public class PCConnectedAccess
    {
        /// <summary>
        /// Defines an OID that is used by the proxy subagent to forward SNMP requests to the devices.
        /// This OID can be queried from a device over USB or Network if it is setup to proxy SNMP requests.
        /// </summary>
        public const string SnmpRedirectorOid = "1.3.6.1.4.1.11.2.3.9.14.1.5";

        private readonly Proxy proxySetting;
        private readonly int usbPort;

        /// <summary>
        /// Constructor for a LEDM Proxy connection to a device
        /// </summary>
        public PCConnectedAccess()
        {
            // The USB port stays 0 for a LEDM proxy.
            proxySetting = Proxy.LedmProxy;
        }

        /// <summary>
        /// Constructor for a SNMP Proxy connection to a device 
        /// </summary>
        public PCConnectedAccess(int usbPort)
        {
            proxySetting = Proxy.SnmpProxy;
            this.usbPort = usbPort;
        }

        /// <summary>
        /// Returns the kind of proxy used to access the device
        /// </summary>
        public Proxy ProxySetting
        {
            get { return proxySetting; }
        }

        /// <summary>
        /// Returns whether the PCConnectedAccess object was created for accessing a device with a LEDM proxy
        /// </summary>
        public bool IsLedmProxy
        {
            get { return ProxySetting == Proxy.LedmProxy; }
        }

        /// <summary>
        /// Returns whether the PCConnectedAccess object was created for accessing a device with a SNMP proxy
        /// </summary>
        public bool IsSnmpProxy
        {
            get { return ProxySetting == Proxy.SnmpProxy; }
        }

        /// <summary>
        /// Returns the port number of the proxy，If there is no proxy on the device, the port is 0
        /// </summary>
        /// <value>The proxy port.</value>
        public int LedmProxyPort
        {
            // Stays 0 until it is set, whichever constructor ran. Nothing ties it to the proxy
            // kind.
            get; set;
        }

        /// <summary>
        /// Returns the COM port the proxy communicates over
        /// </summary>
        public int USBPort
        {
            get { return usbPort; }
        }

        /// <summary>
        /// Return the LEDM target URI needed to switch to the device by sending PC_CONNECTED command
        /// </summary>
        public string LedmPrefixUUID { get; set; }

        /// <summary>
        /// Return the proxy's copy of the MCID (Multi Function Connection ID) for synchronization purpose
        /// </summary>
        public string MCID { get; set; }

        #region operators
        /// <summary>
        /// Compares every field. The string fields use ordinal, case-sensitive ==, under which two
        /// nulls are equal.
        /// </summary>
        public static bool operator ==(PCConnectedAccess pcConnectedAccess, PCConnectedAccess otherPCConnectedAccess)
        {
            if (ReferenceEquals(pcConnectedAccess, otherPCConnectedAccess))
            {
                return true;
            }
            if (ReferenceEquals(pcConnectedAccess, null) || ReferenceEquals(otherPCConnectedAccess, null))
            {
                return false;
            }
            return pcConnectedAccess.LedmPrefixUUID == otherPCConnectedAccess.LedmPrefixUUID &&
                pcConnectedAccess.LedmProxyPort == otherPCConnectedAccess.LedmProxyPort &&
                pcConnectedAccess.MCID == otherPCConnectedAccess.MCID &&
                pcConnectedAccess.ProxySetting == otherPCConnectedAccess.ProxySetting &&
                pcConnectedAccess.USBPort == otherPCConnectedAccess.USBPort;
        }

        public static bool operator !=(PCConnectedAccess pcConnectedAccess, PCConnectedAccess otherPCConnectedAccess)
        {
            return !(pcConnectedAccess == otherPCConnectedAccess);
        }

        /// <summary>
        /// Uses the same fields and rules as the == operator. Keep both in step with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherPCConnectedAccess = obj as PCConnectedAccess;
            return otherPCConnectedAccess != null && LedmPrefixUUID == otherPCConnectedAccess.LedmPrefixUUID &&
                LedmProxyPort == otherPCConnectedAccess.LedmProxyPort &&
                MCID == otherPCConnectedAccess.MCID &&
                ProxySetting == otherPCConnectedAccess.ProxySetting &&
                USBPort == otherPCConnectedAccess.USBPort;
        }

        /// <summary>
        /// A null string contributes 0, which is consistent with == treating two null strings as
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 4339;
            unchecked
            {
                hash = (hash * 2897) + (LedmPrefixUUID?.GetHashCode() ?? 0);
                hash = (hash * 2897) + LedmProxyPort.GetHashCode();
                hash = (hash * 2897) + (MCID?.GetHashCode() ?? 0);
                hash = (hash * 2897) + ProxySetting.GetHashCode();
                hash = (hash * 2897) + USBPort.GetHashCode();
            }
            return hash;
        }

        #endregion

        public override string ToString()
        {
            return "PCConnectedAccess: " +
                $"{nameof(IsLedmProxy)}={IsLedmProxy}, " +
                $"{nameof(IsSnmpProxy)}={IsSnmpProxy}, " +
                $"{nameof(LedmPrefixUUID)}={LedmPrefixUUID}, " +
                $"{nameof(LedmProxyPort)}={LedmProxyPort}, " +
                $"{nameof(MCID)}={MCID}, " +
                $"{nameof(ProxySetting)}={ProxySetting}, " +
                $"{nameof(USBPort)}={USBPort}";
        }

        /// <summary>
        /// LedmProxy is 0, so default(Proxy) is LedmProxy.
        /// </summary>
        public enum Proxy { LedmProxy, SnmpProxy }
    }
}
