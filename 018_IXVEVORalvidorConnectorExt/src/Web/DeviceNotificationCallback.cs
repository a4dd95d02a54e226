using System;
namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    /// <summary>
    /// Device Notification Callback details
    /// </summary>
    public class DeviceNotificationCallback
    {
        /// <summary>
        /// Path to attach to localhost for the URI
        /// </summary>
        public String Path { get; set; }

        /// <summary>
        /// port for localhost
        /// </summary>
        public int Port { get; set; }
    }
}
