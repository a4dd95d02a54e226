/*
 * Validates an MCO whose value is a collection of lists of sub-MCOs. The number of outer lists is
 * first checked against the "CollectionSize" capability. Each sub-MCO is then handed to the
 * validator that matches its own "ValueType" capability. Every sub-MCO is visited even after one
 * fails, so snap details from later entries are still gathered. The whole MCO succeeds only if all
 * of its sub-MCOs succeed; otherwise it fails with ValueNotSupported.
 */
namespace McoTranslation.Validator
{
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using EapNetworkLib;

    /// <summary>
    /// McoCollectionSetValue validator.
    /// </summary>
    internal class McoCollectionSetValueValidator : CollectionValueValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public override McoResponseResult Validate(Mco mco)
        {
            bool allValuesValid = true;
            var mcoResponse = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.ValueNotSupported
            };
            if (mco != null)
            {
                // Any other value type, or a null value, makes the cast yield null and fails. The
                // size check counts outer lists: with CollectionSize 2, three lists fail, and -1
                // or a missing capability means no limit.
                var values = mco.Value as Collection<List<Mco>>;
                if (values == null || !ValidateCollectionSize(values, mco.Metadata))
                {
                    return mcoResponse;
                }
                foreach (var submcolst in values)
                {
                    foreach(var submco in submcolst)
                    {
                        var subMcoResponse = ValidateSubMco(submco);
                        // The NameValueCollection indexer returns null for a missing key, so only
                        // sub-responses that recorded a snap are merged, and all of their entries
                        // are copied.
                        if( subMcoResponse?.ResultDetails!=null && subMcoResponse.ResultDetails["SnapDetails"]!=null)
                        {
                            mcoResponse.ResultDetails.Add(subMcoResponse.ResultDetails);
                        }
                        // A failure only clears the flag rather than stopping the loop, so snap
                        // details from the remaining sub-MCOs are still collected.
                        if (subMcoResponse.ResultCode != McoResultCode.Success)
                        {
                            allValuesValid = false;
                        }
                    }
                }

                if (allValuesValid)
                {
                    mcoResponse.ResultCode = McoResultCode.Success;
                    mcoResponse.ResultReason = McoResultReason.None;
                }
            }

            if(mcoResponse.ResultCode == McoResultCode.Failed)
            {
                mcoResponse.ResultDetails.Add("ValueNotSupported for the value", $"{mco?.Value?.ToString()}");
                Log.InfoFormat($"Validation of mco failed in McoCollectionSetValueValidator, ValueNotSupported " + $"{mco?.Value?.ToString()}");            
            }
            return mcoResponse;
        }
    }
}
