using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    [ExcludeFromCodeCoverage]
    public class InternalDeviceResponse
    {
        /// <summary>
        /// The response with device authentication results and device information attached.
        /// </summary>
        public DeviceResponse Response { get; set; }
        public DeviceAuthenticationResponse DeviceAuthenticationResponse { get; set; }
        public InternalDeviceInformation Information { get; set; }

        /// <summary>
        /// Returns null when Response is null.
        /// </summary>
        public IEnumerable<ConfigItemResponse> ConfigItems { get { return Response?.ConfigItems; } }

        public DeviceIdentifier DeviceIdentifier { get { return Response?.DeviceIdentifier; } }
    }
}
