/*
 * Translates the front-end "LongLifeConsumablesLife" setting in a request into the device setting
 * "KenoLongLife", taken from the AllDevices family. On Get, the device setting is added to the
 * request as is. On Set, the value is renamed first: Standard becomes Default, Managed becomes
 * High, and Maximum or any other text is kept. In both cases the front-end entry is then removed
 * from the request.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.LongLifeConsumablesLife
{
    public class LongLifeConsumablesLifeRequestprocessor : McoRequestProcessor
    {
        public LongLifeConsumablesLifeRequestprocessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // Found before either branch so that the final Remove drops it for Get as well as Set.
            Mco fmc = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("LongLifeConsumablesLife"));

            if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Get)
            {
                Mco dmc = McoHelper.GetMcos(MCFamily.AllDevices).FirstOrDefault(m => m.Name.Equals("KenoLongLife"));
                McoRequest.AddMco(dmc);
            }

            if (mcoRequest.RequestOperationType == MelteRo.RequestOperationType.Set)
            {
                string Value = fmc.Value.ToString();

                // Example: "Managed" becomes "High". An unlisted value such as "Custom" reaches
                // the device unchanged.
                switch (Value)
                {
                    case "Maximum":
                        Value = "Maximum";
                        break;

                    case "Standard":
                        Value = "Default";
                        break;

                    case "Managed":
                        Value = "High";
                        break;

                    default: break;
                }
                Mco TransformedMco = McoHelper.GetMcos(MCFamily.AllDevices).FirstOrDefault(m => m.Name.Equals("KenoLongLife"));

                TransformedMco.Value = Value;
                McoRequest.AddMco(TransformedMco);
            }

            // Runs after the device entry is added, so the request ends up with the device name in
            // place of the front-end name.
            mcoRequest.mcos.Remove(fmc);
            return true;
        }
    }
}
