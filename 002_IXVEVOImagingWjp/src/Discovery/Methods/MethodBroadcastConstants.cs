namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    //======================================================================================
    // MethodBroadcastConstants
    //
    /// <summary>
    /// Internal class that stores the constants for Broadcast.
    /// </summary>
    //======================================================================================
    internal static class MethodBroadcastConstants
    {
        /// <summary>
        /// 1500 bytes is the usual Ethernet MTU.
        /// </summary>
        internal const int MAX_PACKET_SIZE = 1500;          // Use 1500 as the MTU of network.
        /// <summary>
        /// 161 is the standard UDP port of SNMP agents.
        /// </summary>
        internal const int SNMP_BROADCAST_PORT = 161;       // Use 161 as well known Snmp port.
        internal const string TREE_MIB2 = "1.3.6.1.2.1";    // MIB2 tree
        internal const string OID_INSTANCE = ".0";          // Snmp standard instance
        internal const string OID_SYS_DESCR = "1.3.6.1.2.1.1.1";    // OID for system description
        /// <summary>
        /// Equals OID_SYS_DESCR followed by OID_INSTANCE.
        /// </summary>
        internal const string OID_INSTANCE_SYS_DESCR = "1.3.6.1.2.1.1.1.0"; // OID for system description in instance form
      
        internal const int RETRIES = 2;     // How many time will send broadcast packet.

        internal const int TIMEOUT = 3000;  // Wait 3 seconds for get response from devices.

        /// <summary>
        /// 1024000 is 1000 × 1024 bytes, a little under 1 MiB (1048576).
        /// </summary>
        internal const int RECEIVE_BUFFER = 1024000; // 1M bytes buffer for receiving data

        /// <summary>
        /// Only this community is tried in broadcast discovery.
        /// </summary>
        internal const string COMMUNITY = "public"; // Assume it is the only one world readable community name.
    }
}
