/*
 * Turns a model MCO into a ConfigItem for a request. The operation type and the identifier type
 * together decide the item's kind and how its value is carried. It then attaches the metadata, a
 * complexity flag, the attributes, any custom processor names and every entry of the MCO's
 * parameter dictionary.
 */
using System;
using MelteRo;
using McoCommonLib.MCObjectModel;

namespace McoTranslation
{
    public static class Extension
    {
        public static ConfigItem ToConfigItem(this global::McoCommonLib.MCObjectModel.Mco mco,
            RequestOperationType operationType)
        {
            ConfigItem item;

            // Get items are built without a value. An EapId identifier makes the item an EapItem,
            // and any other identifier makes it an McoItem.
            if (operationType == RequestOperationType.Get)
            {
                item =
                    mco.Metadata != null && mco.Metadata.Identifier?.Type == IdentifierType.EapId
                        ? new ConfigItem(mco.Name, ConfigItemType.EapItem)
                        : new ConfigItem(mco.Name, ConfigItemType.McoItem);
            }
            else
            {
                if (mco.Metadata != null && mco.Metadata.Identifier?.Type == IdentifierType.EapId)
                {
                    // The name comparison ignores case. Every EAP item except CertDeviceIdentity
                    // gets an empty string value and carries the MCO value in TypedValue instead.
                    if (String.Compare(mco.Name, "CertDeviceIdentity", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        item = new ConfigItem(mco.Name, string.Empty, ConfigItemType.EapItem);
                        item.TypedValue = mco.Value;
                    }
                    else
                    {
                        item = new ConfigItem(mco.Name, mco.Value, ConfigItemType.EapItem);
                    }
                }
                else
                {
                    item = new ConfigItem(mco.Name, mco.Value, ConfigItemType.McoItem);
                }
            }
            item.AddParameter("McoMetadata", mco.Metadata);
            item.AddParameter("IsComplex", mco.Type == McoCommonLib.MCObjectModel.McoType.Complex);
            item.AddParameter("McoAttributes", mco.McoAttributes);


            // Only a Get of a complex MCO exposes its value as the sub-MCO hierarchy.
            if (mco.Type == McoCommonLib.MCObjectModel.McoType.Complex && operationType == RequestOperationType.Get)
            {
                item.AddParameter("SubMcoHierarchy", mco.Value);
            }

            // Each processor name is attached only when it is non-null.
            if (mco.CustomProcessors != null)
            {
                if (mco.CustomProcessors.EapRequestProcessorName != null)
                {//AddingRequestProceccessor to ConfigItem
                    item.AddParameter("RequestProcessor", mco.CustomProcessors.EapRequestProcessorName);

                }
                if (mco.CustomProcessors.EapResponseProcessorName != null)
                {//AddingResponseProceccessor to ConfigItem
                    item.AddParameter("ResponseProcessor",
                        mco.CustomProcessors.EapResponseProcessorName);

                }
            }

            // The MCO's own parameters are added last, after the fixed ones above.
            foreach (var parameter in mco.ParametersDictionary)
            {
                item.AddParameter(parameter.Key, parameter.Value);
            }
            return item;
        }
    }
}
