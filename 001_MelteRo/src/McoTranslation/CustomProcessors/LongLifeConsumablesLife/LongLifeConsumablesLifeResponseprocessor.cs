/*
 * Turns the device's "KenoLongLife" response back into a "LongLifeConsumablesLife" entry,
 * reversing the request mapping: Default becomes Standard, High becomes Managed, and other text is
 * kept. The front-end entry is built fresh by FrameMco and is given the device entry's result. The
 * device entry is then removed, so the caller sees only the front-end name.
 */
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Linq;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.LongLifeConsumablesLife
{
    public class LongLifeConsumablesLifeResponseprocessor : McoResponseProcessor
    {
        public LongLifeConsumablesLifeResponseprocessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            // Starts with an empty-string value, so if the device value is null the entry is still
            // reported, with "" as its value.
            Mco fmc = FrameMco("LongLifeConsumablesLife", "", McoType.Simple, CapabilityValueType.Enumeration, "");

            Mco deviceMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "KenoLongLife");
            // The device's result, success or failure, is carried over unchanged to the new entry.
            McoResponseResult response = mcoResponse.McoResponses.FirstOrDefault(x => x.Key.Name.Equals("KenoLongLife")).Value;

            if (deviceMco.Value != null)
            {
                string value = deviceMco.Value.ToString();

                // Example: "Default" becomes "Standard" and "High" becomes "Managed". "Maximum"
                // has the same name on both sides.
                switch (value)
                {
                    case "Maximum":
                        value = "Maximum";
                        break;

                    case "Default":
                        value = "Standard";
                        break;

                    case "High":
                        value = "Managed";
                        break;

                    default: break;
                }
                fmc.Value = value;
            }

            // Added before the device entry is removed. The result object was read from that entry
            // earlier, so removing it does not change what is attached here.
            mcoResponse.AddMcoResponse(fmc, response);
            mcoResponse.RemoveMcoResponse(deviceMco);
            return true;
        }

        /// <summary>
        /// Builds an entry whose metadata has a relative identifier set to path, an empty relative
        /// category, start version "0.0" and read-write access with the given value type. The value
        /// argument is passed to the Mco constructor as the entry's value.
        /// </summary>
        private static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            Mco mco = new Mco(mcoName, value, type);
            mco.Metadata = new McoMetadata(new Metadata
            {
                Identifier = new Identifier()
                {
                    relative = true,
                    relativeSpecified = true,
                    Value = path
                },
                Category = new Category()
                {
                    relative = true,
                    relativeSpecified = true,
                    Value = ""
                },
                MCVersion = new MCVersion()
                {
                    Start = "0.0"
                },

                Capability = new Capability()
                {
                    Access = CapabilityAccess.ReadWrite,
                    ValueType = mcoType
                }
            });
            return mco;
        }
    }
}
