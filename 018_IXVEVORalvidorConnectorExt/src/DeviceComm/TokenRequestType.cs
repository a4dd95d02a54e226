namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    //This type indicates the AuthUtil variability to be performed to derive a token based on the requirement
    public enum TokenRequestType
    {
        /// <summary>
        /// Cached is zero, the default when no type is set.
        /// </summary>
        Cached,
        Refreshed,
        Exchanged
    }
}
