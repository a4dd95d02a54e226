/*
 * Copies the device "MoreAppsEnabled" value back into the "MoreAppsEnabledV2" entry that is
 * already among the responses, turning "enabled" into "Enabled" and "disabled" into "Disabled".
 * The V2 entry takes the device entry's result, and the device entry is removed.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.MoreAppsEnabledV2
{
    public class MoreAppsEnabledV2Responseprocessor : McoResponseProcessor
    {
        public MoreAppsEnabledV2Responseprocessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // Reused from the response rather than built new, which is why UpdateMcoResponse is
            // used below, not AddMcoResponse.
            Mco TransformedMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "MoreAppsEnabledV2");

            Mco deviceMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "MoreAppsEnabled");
            McoResponseResult response = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals("MoreAppsEnabled")).Value;

            if (deviceMco.Value != null)
            {
                string value = deviceMco.Value.ToString();

                switch (value)
                {
                    case "enabled": value = "Enabled"; break;

                    case "disabled": value = "Disabled"; break;

                    default: break;
                }
                TransformedMco.Value = value;
            }

            // Runs even when the device value is null; the V2 entry then keeps its old value but
            // still gets the device's result.
            mcoResponse.UpdateMcoResponse(TransformedMco, response);
            mcoResponse.RemoveMcoResponse(deviceMco);
            return true;
        }
    }
}
