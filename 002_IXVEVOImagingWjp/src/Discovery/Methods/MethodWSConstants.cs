namespace IXVEVO.Imaging.Wjp.Discovery.Methods
{
    //=================================================================================
    // MethodWSConstants
    //
    /// <summary>
    /// Internal class that stores the constants for WS probing.
    /// </summary>
    //=================================================================================
    static class MethodWSConstants
    {
        /// <summary>
        /// 3702 is the standard WS-Discovery port, the same value as WSConstants.WSDiscoveryPort.
        /// </summary>
        internal const int WSDiscoveryPort = 3702; // port used for WS Discovery

        /// <summary>
        /// Must remain a parseable GUID string.
        /// </summary>
        internal const string WSDISCOVERY_LISTENER_DISCOVERY_GUID = "CB23B5F2-CC7A-4709-A253-C363BC378A45";
    }
}
