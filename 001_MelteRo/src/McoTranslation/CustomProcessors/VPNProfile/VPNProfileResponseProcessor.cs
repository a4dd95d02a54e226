/*
 * Reverses the request-side additions to a VPN profile item after a Set. The Version item appended
 * by VPNProfileRequestProcessor is removed from the item's value. A MaxProfileLimitReached flag
 * becomes a Failed result with InvalidInput and an explanatory detail.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.VPNProfile
{
    public class VPNProfileResponseProcessor : McoResponseProcessor
    {
        public VPNProfileResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
                             : base(mcoResponse, operationType)
        {
        }

        static private readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public override bool Process(string mcoName)
        {
            var requestMco = this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));
            if (operationType == RequestOperationType.Set)
            {
                Mco vpnMco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals(mcoName));
                var value = vpnMco.Value as List<Mco>;
                // Iterates over a copy, so removal from value is allowed; every item named Version
                // is dropped.
                value.ToList()
                    .ForEach(vpnDetail => {
                        if (vpnDetail.Name.Equals("Version"))
                        {
                            value.Remove(vpnDetail);
                        }
                    });
                // The response key is the request item, so the parameters set by the request
                // processor are visible here.
                if (vpnMco.ParametersDictionary.Keys.Contains("MaxProfileLimitReached"))
                {
                    requestMco.Value.ResultCode = McoResultCode.Failed;
                    requestMco.Value.ResultReason = McoResultReason.InvalidInput;
                    // Adds to the existing details collection under the key ResultReason rather
                    // than replacing it, so ResultDetails must already be present.
                    requestMco.Value.ResultDetails.Add("ResultReason","Profile creation reached Maximum Limit") ;
                    PipelineLog.Debug("Profile Creation reacehed maximum limit , cannot create another profile");
                }
            }
            return true;
        }
    }
}
