namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    //=================================================================================
    // MethodSlpConstants
    //
    /// <summary>
    /// Internal class that stores the constants for MethodSlp.
    /// </summary>
    //=================================================================================

    static class MethodSlpConstants
    {
        internal const string HP_MULTICAST_ADDR = "224.0.1.60";      // HP multicast address for SLP discovery
        internal const string STD_SLP_MULTICAST_ADDR = "224.0.1.22"; // Std multicast address for SLP discovery
        internal const int MULTICAST_PORT = 427;                     // Multicast port

        /// <summary>
        /// Must remain a parseable GUID string.
        /// </summary>
        internal const string SLP_LISTENER_DISCOVERY_GUID = "d34b01bf-7b2d-4bbd-8542-ef113664395a";

        /// <summary>
        /// Same 1024000-byte size as the broadcast receive buffer.
        /// </summary>
        internal const int RECEIVE_BUFFER = 1024000; // 1M bytes buffer for receiving data

        /// <summary>
        /// 1400 bytes stays under a 1500-byte MTU even after the 28 bytes of IPv4 and UDP headers.
        /// </summary>
        internal const int MAX_UDP_BYTE_SIZE = 1400; // The max byte size for unicast packet
    }
}
