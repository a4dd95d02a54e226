namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using System.Collections.Generic;
    using IXVEVO.Ralvidor.Common.Plugins;

    /// <summary>
    /// A device reply converted for the cloud: the rolled-up device state and one response for
    /// each config item.
    /// </summary>
    public class ResolvedDeviceResponse
    {
        public DeviceResultState DeviceResultState { get; set; }

        public List<DeviceItemResponse> DeviceItemResponses { get; } = new List<DeviceItemResponse>();
    }
}
