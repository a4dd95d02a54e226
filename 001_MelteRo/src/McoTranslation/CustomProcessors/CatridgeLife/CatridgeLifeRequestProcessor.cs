/*
 * Replaces the "CartridgeLife" request entry with the device's "KenoSupplies" entry from the
 * AllDevices list. On Get it only asks for that entry. On Set it maps "Standard" to "Default" and
 * "Managed" to "High", keeps "Maximum", and passes any other text through unchanged. The original
 * "CartridgeLife" entry is then removed whatever the operation, and CatridgeLifeResponseProcessor
 * maps the answer back.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;

namespace McoTranslation.CustomProcessors.CatridgeLife
{
    public class CatridgeLifeRequestProcessor : McoRequestProcessor
    {
        public CatridgeLifeRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            McoCommonLib.MCObjectModel.Mco mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("CartridgeLife"));
            // The branch tests the request's own RequestOperationType rather than the
            // operationType given to the constructor.
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                Mco SupplyLow = McoHelper.GetMcos(MCFamily.AllDevices).FirstOrDefault(m => m.Name.Equals("KenoSupplies"));
                McoRequest.AddMco(SupplyLow);
            }

            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                string s = mco.Value.ToString();
                // Example: "Managed" is sent as "High"; an unlisted value such as "Custom" is sent
                // as it is.
                switch (s)
                {
                    case "Maximum":
                        s = "Maximum";
                        break;
                    case "Standard":
                        s = "Default";
                        break;
                    case "Managed":
                        s = "High";
                        break;
                }
                Mco SupplyLow = McoHelper.GetMcos(MCFamily.AllDevices).FirstOrDefault(m => m.Name.Equals("KenoSupplies"));
                SupplyLow.Value = s;
                McoRequest.AddMco(SupplyLow);
            }
            // Removal comes last because the Set branch still reads this entry's value; after it,
            // the device sees only the translated entry.
            mcoRequest.mcos.Remove(mco);
            return true;
        }
    }
}
