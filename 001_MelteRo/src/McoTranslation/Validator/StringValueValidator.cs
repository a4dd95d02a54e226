/*
 * Checks string Mco values against optional MinLength, MaxLength and EvaluateRegularExpression
 * capabilities. Validate accepts a single string or a List<string> and sends each string through
 * ValidateValue. Any exception along the way, such as a bad cast or an unparsable limit, becomes
 * Failed with InvalidInput.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EapNetworkLib;
using MCObjectModel = McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.Validator
{
    internal class StringValueValidator : IValidator
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Validates the mco.
        /// </summary>
        /// <param name="mco">The mco.</param>
        /// <returns></returns>
        public McoResponseResult Validate(MCObjectModel.Mco mco)
        {
            McoResponseResult mcoResponseResult = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.InvalidInput };
            try
            {
                if (mco != null)
                {
                    bool result = false;
                    // EapId identifiers whose ValueContentsType is not "Value" skip every check
                    // and succeed.
                    if (mco.Metadata.Identifier.Type != MCObjectModel.IdentifierType.EapId || mco.Metadata.Capabilities["ValueContentsType"].ToString() == "Value")
                    {
                        var values = mco.Value as List<string>;
                        if (values != null)
                        {
                            // Every element must pass. The first element that fails stops the loop
                            // and yields Failed.
                            foreach (string value in values)
                            {
                                result = ValidateValue(value, mco.Metadata, ref mcoResponseResult);
                                if (!result)
                                {
                                    break;
                                }
                            }
                        }
                        else {
                            // A value that is neither a List<string> nor a string throws
                            // InvalidCastException here, and the catch turns it into a failure. A
                            // null value casts without error but passes only when no length or
                            // regex capability is present, because those checks read its Length or
                            // match against it and would throw.
                            string value = (string)mco.Value;
                            result = ValidateValue(value, mco.Metadata, ref mcoResponseResult);
                        }
                        
                        // An empty list never runs ValidateValue, so result stays false and the
                        // Mco fails.
                        if (result)
                        {
                            mcoResponseResult.ResultCode = McoResultCode.Success;
                            mcoResponseResult.ResultReason = McoResultReason.None;
                        }
                        else
                        {
                            // Returning here skips the detail entry and info log below, so only a
                            // null mco or an exception records "Invalid Input for the value".
                            return mcoResponseResult;
                        }
                    }
                    else
                    {
                        mcoResponseResult.ResultCode = McoResultCode.Success;
                        mcoResponseResult.ResultReason = McoResultReason.None;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
                mcoResponseResult.ResultCode = McoResultCode.Failed;
                mcoResponseResult.ResultReason = McoResultReason.InvalidInput;
            }
            if (mcoResponseResult.ResultCode == McoResultCode.Failed)
            {
                mcoResponseResult.ResultDetails.Add("Invalid Input for the value", mco?.Value?.ToString());
                Log.InfoFormat("Validation of mco failed in StringValueValidator, Invalid Input" + mco?.Value?.ToString());
            }
            return mcoResponseResult;
        }

        /// <summary>
        /// Validates the value.
        /// </summary>
        /// <param name="actualValue">The actual value.</param>
        /// <param name="mcoMetadata">The mco metadata.</param>
        /// <param name="mcoResponseResult">The mco response result.</param>
        /// <returns></returns>
        public bool ValidateValue(string actualValue, MCObjectModel.McoMetadata mcoMetadata, ref McoResponseResult mcoResponseResult)
        {
            if (mcoMetadata.Capabilities.ContainsKey("MinLength"))
            {
                // Limits are stored as capability objects and parsed from their string form. Text
                // that is not an integer throws FormatException, which Validate catches.
                int minLength = int.Parse(mcoMetadata.Capabilities["MinLength"].ToString());
                // Both bounds are inclusive: with MinLength 3 and MaxLength 5, "abc" and "abcde"
                // pass, while "ab" and "abcdef" fail.
                if (actualValue.Length < minLength)
                {
                    Log.DebugFormat("{0} is less then the {1}", actualValue, minLength);
                    return false;
                }
            }

            if (mcoMetadata.Capabilities.ContainsKey("MaxLength"))
            {
                int maxLength = int.Parse(mcoMetadata.Capabilities["MaxLength"].ToString());
                if (actualValue.Length > maxLength)
                {
                    Log.DebugFormat("{0} is greater then the {1} actualValue:" + actualValue.ToString() + " maxLength:" + maxLength.ToString());
                    return false;
                }
            }

            if (mcoMetadata.Capabilities.ContainsKey("EvaluateRegularExpression"))
            {
                Log.InfoFormat("Constants.EvaluateRegularExpression");
                string expectedRegex = mcoMetadata.Capabilities["EvaluateRegularExpression"].ToString();
                // IsMatch finds the pattern anywhere in the value unless the pattern itself is
                // anchored, so the pattern "[0-9]" accepts "a1b". An invalid pattern throws
                // ArgumentException, which Validate also catches.
                Regex rx = new Regex(expectedRegex);
                if (!rx.IsMatch(actualValue))
                {
                    Log.DebugFormat("{0} is not a match for {1} actualValue:" + actualValue.ToString() + " expectedRegex:" + expectedRegex.ToString());
                    return false;
                }
            }

            // Checks run in order, length first and then regex, and the first failing one decides.
            // Capabilities that are absent are skipped.
            return true;
        }
    }
}
