using System;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Mutable data holder for one firmware job: the image, the target device, its credentials and
    /// its address.
    /// </summary>
    public class FirmwareJob
    {
        public FirmwareImageInfo image;
        public DeviceIdentifier deviceID;
        public DeviceCredentials credentials;
        public string deviceAddress;
        public AddressType deviceAddressType;
        public Int64 fileBlocks;

        public FirmwareJob(FirmwareImageInfo ii, DeviceIdentifier id, DeviceCredentials creds, string address, AddressType addressType)
        {
            this.image = ii;
            this.deviceID = id;
            this.credentials = creds;
            this.deviceAddress = address;
            this.deviceAddressType = addressType;
            // Starts at zero. The constructor takes no block count, so callers set it later.
            this.fileBlocks = 0x00;
        }
    }
}
