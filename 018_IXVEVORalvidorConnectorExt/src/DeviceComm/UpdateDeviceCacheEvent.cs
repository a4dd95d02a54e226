using IXVEVO.Ralvidor.Common.Code.EventRouter;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Asks for the device cache to be loaded again from the cloud.
    /// </summary>
    public class UpdateDeviceCacheEvent : RalvidorEvent
    {
        public UpdateDeviceCacheEvent()
        {
        }
    }
}
