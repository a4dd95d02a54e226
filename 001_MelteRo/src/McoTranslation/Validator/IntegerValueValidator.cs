/*
 * Checks an MCO's value as an integer against the optional "MinValue" and "MaxValue" bounds. It
 * also checks the length of the value's text against the optional "MinLength" and "MaxLength"
 * limits. EAP-identified MCOs whose "ValueContentsType" is not "Value" skip every check and
 * succeed. An out-of-range value is snapped to the bound only when the MCO permits snapping and
 * the "IsSnapAllowed" capability is present and converts to true; otherwise the response fails at
 * once. Parse errors and other exceptions are logged at debug level and leave the result failed.
 */
namespace McoTranslation.Validator
{
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System;

    /// <summary>
    /// Integer type of value validator.
    /// </summary>
    internal class IntegerValueValidator : IValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public IntegerValueValidator()
        {
        }

        public McoResponseResult Validate(Mco mco)
        {
            var mcoResponse = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.InvalidInput
            };

            try
            {
                if (mco != null)
                {
                    // Checks run for any non-EAP identifier, or for an EAP identifier whose
                    // contents type is "Value"; all other EAP entries fall through to success.
                    if (mco.Metadata.Identifier.Type != IdentifierType.EapId || mco.Metadata.Capabilities["ValueContentsType"].ToString() == "Value")
                    {
                        // int.Parse rejects fractional text and values outside the int range, e.g.
                        // "3.5" or "3000000000" throw, and the catch leaves the result failed.
                        var valueToCheck = int.Parse(mco.Value.ToString());
                        // Defaults to false, so without the capability no snapping happens even
                        // when mco.PermitSnap is true.
                        var isSnapAllowed = false;

                        if (mco.Metadata.Capabilities.ContainsKey("IsSnapAllowed"))
                        {
                            isSnapAllowed = Convert.ToBoolean(mco.Metadata.Capabilities["IsSnapAllowed"]);
                        }

                        if (mco.Metadata.Capabilities.ContainsKey("MinValue"))
                        {
                            var minValue = mco.Metadata.Capabilities["MinValue"].ToString();
                            var expectedMinValue = int.Parse(minValue);
                            if (valueToCheck < expectedMinValue)
                            {
                                // Both flags must agree; e.g. value "3" with MinValue "5" becomes
                                // "5" only when PermitSnap is true and IsSnapAllowed converts to
                                // true.
                                if (mco.PermitSnap && (isSnapAllowed != false))
                                {
                                    mco.Value = minValue;
                                    mcoResponse.ResultDetails.Add("SnapDetails", $"SnapAttemptedFor={mco.Name},Requestedvalue={valueToCheck},Snappedvalue={minValue}");
                                }
                                else
                                {
                                    return mcoResponse;
                                }
                            }
                        }

                        if (mco.Metadata.Capabilities.ContainsKey("MaxValue"))
                        {
                            var maxValue = mco.Metadata.Capabilities["MaxValue"].ToString();
                            var expectedMaxValue = int.Parse(maxValue);
                            // Compares the value parsed at the start, so a snap made by the min
                            // check is not what is tested here.
                            if (valueToCheck > expectedMaxValue)
                            {
                                if (mco.PermitSnap && (isSnapAllowed != false))
                                {
                                    mco.Value = maxValue;
                                    mcoResponse.ResultDetails.Add("SnapDetails", $"SnapAttemptedFor={mco.Name},Requestedvalue={valueToCheck},Snappedvalue={maxValue}");
                                }
                                else
                                {
                                    return mcoResponse;
                                }
                            }
                        }

                        // Length checks read mco.Value again, so after a snap they measure the
                        // bound's text. A sign counts toward the length, e.g. "-5" has length 2.
                        if (mco.Metadata.Capabilities.ContainsKey("MinLength"))
                        {
                            int expectedLength = int.Parse(mco.Metadata.Capabilities["MinLength"].ToString());
                            if (mco.Value.ToString().Length < expectedLength)
                            {
                                // A length failure is never snapped; it always fails at once.
                                return mcoResponse;
                            }
                        }

                        if (mco.Metadata.Capabilities.ContainsKey("MaxLength"))
                        {
                            int expectedLength = int.Parse(mco.Metadata.Capabilities["MaxLength"].ToString());
                            if (mco.Value.ToString().Length > expectedLength)
                            {
                                return mcoResponse;
                            }
                        }
                    }

                    // Also reached for the skipped EAP entries, which succeed without any check.
                    mcoResponse.ResultCode = McoResultCode.Success;
                    mcoResponse.ResultReason = McoResultReason.None;
                }
            }
            catch (Exception e)
            {
                Log.Debug($"Exception in IntegerValueValidator: exception= {e}");
            }
            // The early returns above do not pass through here, so those failures carry no
            // "Invalid Input" detail.
            if (mcoResponse.ResultCode == McoResultCode.Failed)
            {
                mcoResponse.ResultDetails.Add("Invalid Input for the value", $"{mco?.Value?.ToString()}");
                Log.InfoFormat($"Validation of mco failed in IntegerValueValidator, Invalid Input" + $"{mco?.Value?.ToString()}");            
            }
            return mcoResponse;
        }
    }
}
