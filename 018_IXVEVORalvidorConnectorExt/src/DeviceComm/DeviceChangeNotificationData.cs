/*
 * Carries the addressing, identity and optional active flag of one changed device inside a device
 * change event.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using Newtonsoft.Json;

    public class DeviceChangeNotificationData
    {
        public Addressing Addressing { get; set; }

        public DeviceIdentity DeviceIdentity { get; set; }

        public bool? IsActiveDevice { get; set; }
    }
}
