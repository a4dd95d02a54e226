namespace McoTranslation.CustomProcessors.TotalSmallImpressionsCounts
{
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.CustomProcessors.ImpressionsCountsByMediaSize;
    using McoTranslation.CustomProcessors.ReturnValueForItemNotSupported;
    using McoTranslation.CustomProcessors.TotalImpressionsCounts;
    using McoTranslation.Message;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class for response of models with MCo FamilyId <see cref="MCFamily.EnterpriseLegacyMfp" />
    /// Like GK - Gato
    /// </summary>
    public class TsicMcoResponseProcessorForOZ : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TsicMcoResponseProcessorForOZ"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">The type of operation.</param>
        public TsicMcoResponseProcessorForOZ(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Process to get sum of small size media impression counts
        /// </summary>
        /// <param name="mcoName">The name of MCO.</param>
        /// <returns>Returns status of operation.</returns>
        public override bool Process(string mcoName)
        {
            // Call IcbmsMcoProcessorForOZ to add the ColorImpressions and MonochromeImpressions
            // in the existing MCO.
            new IcbmsMcoResponseProcessorForOZ(this.mcoResponse, this.operationType).Process("ImpressionsCountsByMediaSize");

            // The ImpressionsCountsByMediaSize MCO returns only default 7 counters and so onboard forms glue additional counts.
            // Additional Counts are:
            // 1. ImpressionsColorImpressions.
            // 2. ImpressionsMonochromeImpressions
            // 3. ImpressionsTotalImpressions
            // Presenting a sorted list of Impression Counts. Sorted based on Id and Media Size.

            var icbMs = this.mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == mcoName);

            // If no reply key has this name, nothing is added and the result is true.
            if (icbMs != default(Mco))
            {
                List<Mco> subMcos;

                // An empty reply gets a new list attached, so the three counters below are created
                // on it.
                if (icbMs.Value == null)
                {
                    // If ImpressionsCountsByMediaSize is empty then we need to add all necessary impression counts.
                    subMcos = new List<Mco>();
                    icbMs.Value = subMcos;
                }
                else
                {
                    // A non-null value is expected to be a List<Mco>. A value of any other type
                    // gives null here.
                    subMcos = icbMs.Value as List<Mco>;
                }

                // Each of the three counters keeps any value the device returned and is set to 0.0
                // only when it has none. Missing ones are appended with double metadata.
                ValidateandAssignMCOValue("ImpressionsColorImpressions", ref subMcos, 0.0);
                ValidateandAssignMCOValue("ImpressionsMonochromeImpressions", ref subMcos, 0.0);
                ValidateandAssignMCOValue("ImpressionsTotalImpressions", ref subMcos, 0.0);

                // The set is marked successful even when the device returned nothing, since it now
                // holds the three counters.
                this.mcoResponse.UpdateMcoResponse(icbMs, new McoResponseResult() { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });

                // The counters must exist and the result must be success before the legacy helper
                // runs, because the helper reads this same reply.
                return ImpressionsCountsMcoHelper.TicMcoResponseProcessorForEnterpriseLegacy(mcoName, mcoResponse, this.operationType);
            }

            return true;
        }

        /// <summary>
        /// Checks if the parameter McoName is present in the subMcos.
        /// If not, add Mco value to subMcos.
        /// If the Mco exist then return subMcos.
        /// </summary>
        /// <param name="McoName">Name of the Mco.</param>
        /// <param name="subMcos">List of Mcos.</param>
        /// <param name="counterValue">Impression Count</param>
        /// <returns>The list of Mco.</returns>
        private List<Mco> ValidateandAssignMCOValue(string McoName, ref List<Mco> subMcos, double counterValue)
        {
            // SingleOrDefault throws if the list holds two MCOs with this name.
            if (subMcos != null && subMcos.SingleOrDefault(r => r.Name.Equals(McoName)) != default(Mco))
            {
                Mco subMco = subMcos.SingleOrDefault(r => r.Name.Equals(McoName));
                if (subMco.Value == null)
                {
                    subMco.Value = counterValue;
                }
                if (subMco.Metadata == null)
                {
                    subMco.Metadata = ReturnMetadata.GetMetaDataForDouble(subMco);
                }
            }
            else
            {
                // New entries carry no metadata. The loop gives double metadata to every entry
                // lacking it, including entries that were already in the list.
                subMcos.Add(new Mco(McoName, counterValue, McoType.Simple));
                foreach (Mco m in subMcos)
                {
                    if (m.Metadata == null)
                    {
                        m.Metadata = ReturnMetadata.GetMetaDataForDouble(m);
                    }
                }
            }

            // The list is changed in place and is the same reference that was passed in. Callers
            // in this class ignore the returned value.
            return subMcos;
        }
    }
}
