/*
 * Builds Mco device requests from an internal or a common request, with a device verification
 * flag, and a DeviceAccess from a common request; the alias fixes which DeviceRequest is meant.
 */
using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using McoTranslation.Message;
using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IMcoRequestBuilder
    {
        McoDeviceRequest BuildMcoDeviceRequest(InternalDeviceRequest request, bool performDeviceVerification);
        McoDeviceRequest BuildMcoDeviceRequest(DeviceRequest deviceRequest, bool doDeviceVerification);

        DeviceAccess BuildDeviceAccess(DeviceRequest deviceRequest);
    }
}
