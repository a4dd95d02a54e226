/*
 * Checks that an MCO's value reads as a double and lies within the optional "MinValue" and
 * "MaxValue" capabilities of its metadata. When the value is outside a bound and the MCO permits
 * snapping, the value is replaced with that bound and a "SnapDetails" entry is recorded. Otherwise
 * the method returns the failed response at once. Exceptions are logged at debug level and leave
 * the result failed, and a failed result that reaches the end gets an "Invalid Input for the
 * value" detail and an info log entry.
 */
namespace McoTranslation.Validator
{
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using System;
    using System.Globalization;

    /// <summary>
    /// Double type of value validator
    /// </summary>
    internal class DoubleValueValidator : IValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        public DoubleValueValidator()
        {}

        public McoResponseResult Validate(Mco mco)
        {
            // Starts as Failed with InvalidInput; only getting through every check sets Success,
            // so a null mco or any exception leaves it failed.
            var mcoResponse = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.InvalidInput
            };
            try
            {
                if(mco != null)
                {
                // The value and the limits below are parsed with the invariant culture. A limit
                // such as "1.5" therefore reads the same on machines with other regional settings.
                var valueToCheck = double.Parse(mco.Value.ToString(), CultureInfo.InvariantCulture);

                    if (mco.Metadata.Capabilities.ContainsKey("MinValue"))
                    {
                        var minValue = mco.Metadata.Capabilities["MinValue"].ToString();
                        var expectedMinValue = double.Parse(minValue, CultureInfo.InvariantCulture);
                        if (valueToCheck < expectedMinValue)
                        {
                            // Snapping stores the bound's original capability string rather than
                            // the parsed double, e.g. a value of 0.2 with MinValue "0.5" and
                            // PermitSnap true becomes "0.5".
                            if (mco.PermitSnap)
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

                    // This compares the value parsed at the start, so a snap made by the min check
                    // does not change what is tested here.
                    if(mco.Metadata.Capabilities.ContainsKey("MaxValue"))
                    {
                        var maxValue = mco.Metadata.Capabilities["MaxValue"].ToString();
                        var expectedMaxValue = double.Parse(maxValue, CultureInfo.InvariantCulture);
                        if (valueToCheck > expectedMaxValue)
                        {
                            if (mco.PermitSnap)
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


                    // Reached when neither bound returned early, which includes the cases where a
                    // bound was snapped.
                    mcoResponse.ResultCode = McoResultCode.Success;
                    mcoResponse.ResultReason = McoResultReason.None;
                }
            }
            catch (Exception e)
            {
                // A non-numeric value or bound, or a null Value, throws inside the try and ends
                // here, leaving the response failed.
                Log.Debug($"Exception in DoubleValueValidator: exception= {e}");                
            }
            // The early returns from the bound checks do not pass through here, so those failed
            // responses carry no "Invalid Input" detail.
            if (mcoResponse.ResultCode == McoResultCode.Failed)
            {
                mcoResponse.ResultDetails.Add("Invalid Input for the value", $"{mco?.Value?.ToString()}");
                Log.InfoFormat($"Validation of mco failed in DoubleValueValidator, Invalid Input" + $"{mco?.Value?.ToString()}");            
            }
            return mcoResponse;
        }
    }
}
