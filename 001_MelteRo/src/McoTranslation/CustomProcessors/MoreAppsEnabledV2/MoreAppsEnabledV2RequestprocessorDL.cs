/*
 * Same mapping as the EnterpriseMfp version, but the device "MoreAppsEnabled" entry is taken from
 * the DistributedEnterpriseLaserMfp family. Get adds the device entry. Set turns "Enabled" into
 * "enabled" and "Disabled" into "disabled" and leaves any other text as is. The V2 entry stays in
 * the request.
 */
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.MoreAppsEnabledV2
{
    public class MoreAppsEnabledV2RequestprocessorDL : McoRequestProcessor
    {
        public MoreAppsEnabledV2RequestprocessorDL(Message.McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Get)
            {
                // Only the family differs from the EnterpriseMfp processor; the lookup name is the
                // same.
                Mco mco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).FirstOrDefault(m => m.Name.Equals("MoreAppsEnabled"));
                McoRequest.AddMco(mco);
            }

            if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Set)
            {
                string Value = (mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("MoreAppsEnabledV2"))).Value.ToString();

                switch (Value)
                {
                    case "Enabled": Value = "enabled"; break;

                    case "Disabled": Value = "disabled"; break;

                    default: break;
                }
                // A second lookup for the same name, whose value is overwritten with the mapped
                // text before it is added.
                Mco TransformedMco = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp).FirstOrDefault(m => m.Name.Equals("MoreAppsEnabled"));

                TransformedMco.Value = Value;
                McoRequest.AddMco(TransformedMco);
            }
            return true;
        }
    }
}
