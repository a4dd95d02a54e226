namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Device list uri info
    /// </summary>
    public class DeviceListUriInfo
    {
        /// <summary>
        /// Is Device List Uri Enabled
        /// </summary>
        public bool IsDeviceListUriEnabled { get; set; }
    }
}
