/*
 * Defines two router events: a parameterless reboot event, and a triggered event that stores its
 * cid under the cid key and has a separate Status property.
 */
using IXVEVO.Ralvidor.Common.Code.EventRouter;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class RebootDeviceMonitorEvent : RalvidorEvent
    {
        public RebootDeviceMonitorEvent()
        {
        }
    }

    public class DeviceMonitorTriggeredEvent : RalvidorEvent
    {
        public DeviceMonitorTriggeredEvent(string cid)
        {
            this["cid"] = cid;
        }

        public string Status { get; set; }
    }
}
