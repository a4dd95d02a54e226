/*
 * Sends a notification when a device changes, described by DeviceEventInfo.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.RealTimeEvents
{
    public interface IEventNotification
    {
        void SendDeviceChangeNotification(DeviceEventInfo eventInfo);
    }
}
