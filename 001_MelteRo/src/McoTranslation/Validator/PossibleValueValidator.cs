/*
 * Checks an enumerated Mco value against the PossibleValues capability in its metadata and, where
 * snapping is allowed, rewrites the value in place. Validate handles a single value or a
 * List<object> and hands each value to CreateResponseResult. That method chooses between an exact
 * match, a plain match, a snap to a snap value or a snap to the default, and writes any snapped
 * value back into mco.Value. Callers therefore get both a result and a possibly changed Mco.
 */
using System;
using System.Collections.Generic;
using EapNetworkLib;
using MCObjectModel = McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Linq;

namespace McoTranslation.Validator
{
    internal class PossibleValueValidator : IValidator
    {
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Validates the mco.
        /// </summary>
        /// <param name="mco">The mco.</param>
        /// <returns></returns>
        public McoResponseResult Validate(MCObjectModel.Mco mco)
        {
            McoResponseResult mcoResponseResult = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ValueNotSupported };
            if (mco != null)
            {
                // EapId identifiers whose ValueContentsType capability is not "Value" are accepted
                // without any comparison.
                if (mco.Metadata.Identifier.Type == MCObjectModel.IdentifierType.EapId && mco.Metadata.Capabilities["ValueContentsType"].ToString() != "Value")
                {
                    return new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None };
                }

                // A PossibleValues entry that is not an ICollection of PossibleValue leaves the
                // result Failed.
                var possibleValues = mco.Metadata.Capabilities["PossibleValues"] as ICollection<MCObjectModel.PossibleValue>;
                if (possibleValues != null)
                {
                    var mcoValues = mco.Value as List<object>;
                    if (mcoValues != null)
                    {
                        // Validation stops at the first list element that fails, and that
                        // failure is kept as the result.
                        foreach (object mcoValue in mcoValues.ToList())
                        {
                            // The loop walks a copy made by ToList because snapping can assign
                            // into the original list by index, and List<T> treats that as a change
                            // that breaks an enumeration in progress. An empty list skips the loop
                            // and stays Failed.
                            mcoResponseResult = CreateResponseResult(mco, mcoValue, possibleValues);
                            if (mcoResponseResult.ResultCode == McoResultCode.Failed)
                            {
                                break;
                            }
                        }
                    }
                    else if (mco.Value != null)
                    {
                        MCObjectModel.PossibleValueExtension.GetSnapValue(possibleValues, mco.Value.ToString());
                        // Non-list values are compared through their string form, so an integer 3
                        // is checked as "3". A null value leaves the result Failed.
                        string value = mco.Value.ToString();                        
                        mcoResponseResult = CreateResponseResult(mco, value, possibleValues);
                    }
                }
            }
            if (mcoResponseResult.ResultCode == McoResultCode.Failed)
            {
                mcoResponseResult.ResultDetails.Add("ValueNotSupported for the value", $"{mco?.Value?.ToString()}");
                Log.InfoFormat("Validation of mco failed in PossibleValueValidator, ValueNotSupported " + mco?.Value?.ToString()); 
            }
            return mcoResponseResult;
        }

        /// <summary>
        /// Creates the response result.
        /// </summary>
        /// <param name="mco">The mco.</param>
        /// <param name="i">The requested value.</param>
        /// <param name="possibleValues">The possible values.</param>
        /// <returns></returns>
        private static McoResponseResult CreateResponseResult(MCObjectModel.Mco mco, object i, ICollection<MCObjectModel.PossibleValue> possibleValues)
        {
            McoResponseResult mcoResponseResult = new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.ValueNotSupported };           
            bool snapEnforced = false;
            bool isExactValueCheckNeeded = false;
            // Both snap targets are looked up before deciding whether snapping applies. snapValue
            // depends on the requested value, while snapDefaultValue does not.
            string snapDefaultValue = MCObjectModel.PossibleValueExtension.GetSnapDefaultValue(possibleValues);
            string snapValue = MCObjectModel.PossibleValueExtension.GetSnapValue(possibleValues, i.ToString());
            if (mco.McoAttributes != null)
            {
                // Snapping is on when the Mco carries SnapEnforced. Otherwise it is on only when
                // the metadata has IsSnapAllowed set true and the Mco's PermitSnap is also true.
                snapEnforced = mco.McoAttributes.Contains(MCObjectModel.McoAttribute.SnapEnforced);
                isExactValueCheckNeeded = mco.McoAttributes.Contains(MCObjectModel.McoAttribute.ExactPossibleValueCheck);
            }

            if (!snapEnforced && mco.Metadata.Capabilities.ContainsKey("IsSnapAllowed"))
            {
                snapEnforced = Convert.ToBoolean(mco.Metadata.Capabilities["IsSnapAllowed"]) && mco.PermitSnap;
            }

            // ExactPossibleValueCheck skips snapping and ContainsMcoValue. Success needs a
            // PossibleValue whose McoValue equals the value's string under an ordinal,
            // case-sensitive comparison.
            if (isExactValueCheckNeeded)
            {
                if (possibleValues.Any(v => v.McoValue == i.ToString()))
                {
                    mcoResponseResult.ResultCode = McoResultCode.Success;
                    mcoResponseResult.ResultReason = McoResultReason.None;
                    return mcoResponseResult;
                }

                return mcoResponseResult;
            }

            if (MCObjectModel.PossibleValueExtension.ContainsMcoValue(possibleValues, i.ToString()))
            {
                // A matched value with snapping on and a non-empty snap value is replaced: inside
                // a list, the first element equal to i is replaced; otherwise mco.Value itself is.
                // Without snapping, the match simply succeeds.
                if (snapEnforced && !string.IsNullOrEmpty(snapValue))
                {
                    var listValue = mco.Value as List<object>;
                    if (listValue != null && listValue.IndexOf(i) >= 0)
                    {
                        listValue[listValue.IndexOf(i)] = snapValue;
                    }
                    else
                    {
                        mco.Value = snapValue;
                    }
                    mcoResponseResult.ResultDetails.Add("SnapDetails", string.Format("SnapAttemptedFor={0},Requestedvalue={1},Snappedvalue={2}", mco.Name, i.ToString(), snapValue));
                    Log.DebugFormat("the value is snapped RequestedValue={0} , SnappedValue={1}" + i.ToString() + " snapValue: " + snapValue);
                    mcoResponseResult.ResultCode = McoResultCode.Success;
                    mcoResponseResult.ResultReason = McoResultReason.None;
                    return mcoResponseResult;
                }

                return new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None };
            }

            // Reached only for unmatched values. With snapping on and a default defined, a value
            // "X" with default "Y" becomes "Y", SnapDetails reads
            // "SnapAttemptedFor=<name>,Requestedvalue=X,Snappedvalue=Y", and the result is
            // Success.
            if (!MCObjectModel.PossibleValueExtension.ContainsMcoValue(possibleValues, i.ToString()) && snapEnforced && !string.IsNullOrEmpty(snapDefaultValue)) 
            {
                var listValue = mco.Value as List<object>;
                if (listValue != null && listValue.IndexOf(i) >= 0)
                {
                    listValue[listValue.IndexOf(i)] = snapDefaultValue;
                }
                else
                {
                    mco.Value = snapDefaultValue;
                }
                mcoResponseResult.ResultDetails.Add("SnapDetails", string.Format("SnapAttemptedFor={0},Requestedvalue={1},Snappedvalue={2}", mco.Name, i.ToString(), snapDefaultValue));
                Log.DebugFormat("the value is snapped RequestedValue={0} , SnappedValue={1}" + i.ToString() + " snapValue: " + snapValue);
                mcoResponseResult.ResultCode = McoResultCode.Success;
                mcoResponseResult.ResultReason = McoResultReason.None;
                return mcoResponseResult;
            }

            // Unmatched values without snapping, or without a default, fall through as Failed with
            // ValueNotSupported.
            return mcoResponseResult;
        }
    }
}
