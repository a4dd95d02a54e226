/*
 * Holds a device's address, credentials, model, serial number, MAC address, PC-connected access
 * setting and operation type as plain settable properties. It can also be built as a copy of any
 * other IDeviceInfo.
 */
using MelteRo;
using McoTranslation;

namespace McoTranslation.Message
{
    #region DeviceInformation

    public class DeviceInformation : IDeviceInfo
    {
        #region Constructor
        public DeviceInformation() { }

        public DeviceInformation(IDeviceInfo deviceInformation)
        {
            // A null source leaves every property at its default. SerialNumber and MacAddress are
            // not taken from the source and stay null.
            if (deviceInformation != null)
            {
                DeviceAddress = deviceInformation.DeviceAddress;
                DeviceCredentials = deviceInformation.DeviceCredentials;
                ModelName = deviceInformation.ModelName;
                PcConnectedAccess = deviceInformation.PcConnectedAccess;
                RequestOperationType = deviceInformation.RequestOperationType;
            }
        }

        #endregion

        #region public Properties

        public string DeviceAddress { get; set; }

        public DeviceCredentials DeviceCredentials { get; set; }

        public string ModelName { get; set; }

        public string SerialNumber { get; set; }

        public string MacAddress { get; set; }

        public PCConnectedAccess PcConnectedAccess { get; set; }

        public RequestOperationType RequestOperationType { get; set; }

        #endregion
    }
    #endregion
}
