/*
 * Device connection and identity settings as read-write properties: address, credentials,
 * operation type, PC-connected access, model, serial number and MAC address.
 */
using MelteRo;

namespace McoTranslation.Message
{
    public interface IDeviceInfo
    {
        string DeviceAddress { get; set; }

        DeviceCredentials DeviceCredentials { get; set; }

        RequestOperationType RequestOperationType { get; set; }

        PCConnectedAccess PcConnectedAccess {get;set;}

        string ModelName { get; set; }

        string SerialNumber { get; set; }

        string MacAddress { get; set; }
    }
}
