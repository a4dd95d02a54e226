using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Copies a library McoDeviceResponse into the plugin-facing IMcoDeviceResponse shape.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class EapMcoDeviceResponse : IMcoDeviceResponse
    {
        public EapMcoDeviceResponse(McoDeviceResponse mcoDeviceResponse)
        {
            Guard.ArgumentNotNull(mcoDeviceResponse, nameof(mcoDeviceResponse));

            CorrelationData = mcoDeviceResponse.CorrelationData;
            DeviceResultCode = mcoDeviceResponse.DeviceResultCode;
            DeviceResultReason = mcoDeviceResponse.DeviceResultReason;
            // The library's single details object becomes the first entry of Details.
            Details.Add(mcoDeviceResponse.DeviceResultDetails);

            // Entries are copied into a new dictionary, so later changes to the source response's
            // dictionary do not reach this one; a duplicate key would throw, but the source is
            // itself a dictionary.
            foreach (KeyValuePair<Mco, McoResponseResult> mcoResponse in mcoDeviceResponse.McoResponses)
            {
                McoResponses.Add(mcoResponse.Key, mcoResponse.Value);
            }

            // MCInfo is get-only and can be set only here.
            MCInfo = mcoDeviceResponse.MCInfo;
            ResolvedDeviceInformation = mcoDeviceResponse.ResolvedDeviceInformation;
        }

        public string CorrelationData { get; set; }

        public MelteRo.DeviceResultCode DeviceResultCode { get; set; }

        public MelteRo.DeviceResultReason DeviceResultReason { get; set; }

        public Dictionary<Mco, McoResponseResult> McoResponses { get; } = new Dictionary<Mco, McoResponseResult>();

        public StateDetailsDictionary Details { get; } = new StateDetailsDictionary();

        public MCInfo MCInfo { get; }

        public ResolvedDeviceInformation ResolvedDeviceInformation { get; set; }
    }
}
