/*
 * Fills in the "RetainSettings" row collection so that the copy, digitalSend and fax categories
 * each have a row. A missing category gets a row with option "ClearSettings", and copy is not
 * added when the device type is "Scanner". When the value is a row collection, the entry is then
 * marked Success/None.
 */
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.RetainSettings
{
    public class RetainSettingsResponseprocessor : McoResponseProcessor
    {
        public RetainSettingsResponseprocessor(Message.McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }
        public override bool Process(string mcoName)
        {
            IReadOnlyDictionary<Mco, McoResponseResult> mcoResponses = mcoResponse.McoResponses;
            // The device type is compared as text, so only the exact string "Scanner" skips the
            // copy row.
            string mctype = mcoResponse.MCInfo.Type.ToString();
            Mco mco = mcoResponses.Keys.FirstOrDefault(x => x.Name.Equals("RetainSettings"));
            // A value that is not a Collection<List<Mco>> gives null here, and both blocks below
            // are skipped.
            var value = mco.Value as Collection<List<Mco>>;
            var collectionItms = new List<string>();
            if (value != null)
            {
                foreach (var item in value)
                {
                    // Every field value is collected, options as well as categories. Example: a
                    // single row (copy, ClearSettings) gives {"copy", "ClearSettings"}, so
                    // digitalSend and fax rows are appended.
                    foreach (Mco subitem in item.ToList())
                    {
                        collectionItms.Add(subitem.Value.ToString());
                    }
                }
                if (!collectionItms.Contains("copy") && mctype != "Scanner")
                {
                    List<Mco> user = new List<Mco> { };
                    user.Add(new Mco("EnabledCategory", "copy", McoType.Simple));
                    user.Add(new Mco("EnabledOption", "ClearSettings", McoType.Simple));
                    // Appended to the collection that was cast from mco.Value, so the entry itself
                    // gains the row.
                    value.Add(user);
                }
                if (!collectionItms.Contains("digitalSend"))
                {
                    List<Mco> user1 = new List<Mco> { };
                    user1.Add(new Mco("EnabledCategory", "digitalSend", McoType.Simple));
                    user1.Add(new Mco("EnabledOption", "ClearSettings", McoType.Simple));
                    value.Add(user1);
                }
                if (!collectionItms.Contains("fax"))
                {
                    List<Mco> user2 = new List<Mco> { };
                    user2.Add(new Mco("EnabledCategory", "fax", McoType.Simple));
                    user2.Add(new Mco("EnabledOption", "ClearSettings", McoType.Simple));
                    value.Add(user2);
                }

            }
            // A row collection is reported as Success/None. Any other value, such as an
            // unsupported-item marker, keeps its value and the device's result.
            if (value != null)
            {
                // Assigns back the same collection reference that was cast above, now with any
                // appended rows.
                mco.Value = value;
                mcoResponse.UpdateMcoResponse(mco, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });
            }
            return true;
        }
    }
}
