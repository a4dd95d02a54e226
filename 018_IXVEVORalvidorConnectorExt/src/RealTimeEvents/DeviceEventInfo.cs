/*
 * Holds one device-change event: an event type string plus the devices to notify or the invalid
 * devices it concerns.
 */
using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    public class DeviceEventInfo
    {
        public string EventType { get; set; }
        public IEnumerable<DeviceChangeNotificationData> DevicesToNotify { get; set; }
        public IEnumerable<ProxyInvalidDevice> InvalidDevices { get; set; }
    }

}
