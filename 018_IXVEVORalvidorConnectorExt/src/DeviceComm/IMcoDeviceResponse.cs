/*
 * Shape of a device response from the Mco path: correlation data, result code and reason, state
 * details, one response per Mco, MC information and the resolved device information.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IMcoDeviceResponse
    {
        string CorrelationData { get; set; }
        MelteRo.DeviceResultCode DeviceResultCode { get; set; }
        MelteRo.DeviceResultReason DeviceResultReason { get; set; }
        IXVEVO.Ralvidor.Common.Plugins.StateDetailsDictionary Details { get; }
        Dictionary<Mco, McoResponseResult> McoResponses { get; }
        McoTranslation.Message.MCInfo MCInfo { get; }
        MelteRo.ResolvedDeviceInformation ResolvedDeviceInformation { get; set; }
    }
}
