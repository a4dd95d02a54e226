/*
 * Rebuilds the "CartridgeLife" response from the device's "KenoSupplies" answer, reversing
 * CatridgeLifeRequestProcessor. A new enumeration MCO is framed with an empty value and identifier
 * path. Its value is mapped back from the device wording: "Default" becomes "Standard", "High"
 * becomes "Managed", "Maximum" is kept and anything else passes unchanged. It is added with the
 * "KenoSupplies" result, so the caller sees the device's success or failure, and the
 * "KenoSupplies" entry is then removed. The method always returns true.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;
using CapabilityAccess = McoCommonLib.CapabilityAccess;
using CapabilityValueType = McoCommonLib.CapabilityValueType;
using Identifier = McoCommonLib.Identifier;
using McoResponseResult = McoTranslation.Message.McoResponseResult;

namespace McoTranslation.CustomProcessors.CatridgeLife
{
    public class CatridgeLifeResponseProcessor : McoResponseProcessor
    {
        public CatridgeLifeResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            Mco mco = FrameMco("CartridgeLife", "", McoType.Simple, CapabilityValueType.Enumeration, "");
            Mco KenoSupplies = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "KenoSupplies");
            McoResponseResult SuppliesLowResult = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals("KenoSupplies")).Value;
            // When the device returned no value, the new MCO keeps the empty string it was framed
            // with but still carries the device result.
            if (KenoSupplies.Value != null)
            {
                var s = KenoSupplies.Value.ToString();
                switch (s)
                {
                    case "Maximum":
                        s = "Maximum";
                        break;
                    case "Default":
                        s = "Standard";
                        break;
                    case "High":
                        s = "Managed";
                        break;
                }
                mco.Value = s;
            }
            // The same result instance is reused, so the code and reason reported for
            // CartridgeLife are the ones the device gave for KenoSupplies.
            mcoResponse.AddMcoResponse(mco, SuppliesLowResult);
            mcoResponse.RemoveMcoResponse(KenoSupplies);
            return true;
        }

        /// <summary>
        /// Builds a standalone MCO with a relative identifier and category, an MCVersion starting
        /// at "0.0" and read-write access, so a translated name can be reported without looking up
        /// a template.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            Mco mco = new Mco(mcoName, value, type)
            {
                Metadata = new McoMetadata(new McoCommonLib.Metadata
                {
                    Identifier = new Identifier { relative = true, relativeSpecified = true, Value = path },
                    Category = new McoCommonLib.Category { relative = true, relativeSpecified = true, Value = "" },
                    MCVersion = new McoCommonLib.MCVersion { Start = "0.0" },
                    Capability = new McoCommonLib.Capability { Access = CapabilityAccess.ReadWrite, ValueType = mcoType }
                })
            };
            return mco;
        }
    }
}
