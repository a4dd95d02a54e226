/*
 * Decides which MC family a validation request belongs to, then checks each requested mco against
 * the mcos that family supports. GetResponse first settles the family: it fails at once when there
 * is neither a known family nor a model name, and otherwise asks the inventory through
 * MCSupportedDeviceRequest. It may then keep the family, replace it with the inventory's family,
 * switch to AllDevices, or stop with a failure. ValidateMcos runs each mco through checks in a
 * fixed order: existence, type, metadata copy, version range, access, value validator,
 * constraints, and reordering. It records one result per mco and sets an overall code from them.
 * The request object is changed in place along the way, and the checks that follow the metadata
 * copy depend on that copy having been done first.
 */
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using McoTranslation.Validator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Serves one McoValidationRequest, and GetResponse is its entry point. GetResponse changes the
    /// request it holds (the family, and each mco's type, value, metadata and order) as well as the
    /// resultDetailsValue field, so a later call sees those changes.
    /// </summary>
    public class McoValidationRequestHandler : IMcoRequestHandler, McoTranslation.Message.IRequest
    {
        /// <summary>
        /// Set once in the constructor and never replaced. Its family and its mcos are changed
        /// while the request is validated.
        /// </summary>
        private readonly McoValidationRequest mcoValidationRequest;
        /// <summary>
        /// Set from each validator run and copied into that mco's Success entry. Within one run
        /// ValidationFor does not change, so either every mco that reaches Success has just run a
        /// validator, or none has and the field keeps its earlier value (null on a new handler).
        /// </summary>
        private NameValueCollection resultDetailsValue = null;
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Only code in the same assembly can build the handler. A null request is rejected here,
        /// so later methods never check the field itself for null.
        /// </summary>
        internal McoValidationRequestHandler(McoValidationRequest mcoValidationRequest)
        {
            if (null == mcoValidationRequest)
            {
                throw new ArgumentNullException("mcoValidationRequest", "Object cannot be null");
            }

            this.mcoValidationRequest = mcoValidationRequest;
        }
        
        /// <summary>
        /// Get response for Mco validation request.
        /// </summary>
        /// <returns>
        /// Mco validation response.
        /// </returns>
        public McoTranslation.Message.IResponse GetResponse()
        {
            // Used only for the early exits below. On the normal path it is replaced by the object
            // that ValidateMcos builds.
            McoValidationResponse response = new McoValidationResponse();

            // If the MC Family is unkown and the device model is null, we don't have any context, 
            // so failure is noted.
            if ((MCFamily.Unknown == mcoValidationRequest.MCFamily) && String.IsNullOrWhiteSpace(mcoValidationRequest.ModelName))
            {
                // This exit adds no per-mco entries, so the caller gets only the overall code and
                // reason.
                response.responseResultCode = ResponseResultCode.Failed;
                response.responseResultReason = ResponseResultReason.UnknownMCFamilyAndEmptyOrNullDeviceModelName;

                return response;
            }

            // Fill in MC family using model name.
            // If model name is null or empty then just move on with the default MC Family value which is AF or AE.
            // Else, the model is whitelisted and MC Family is not provided, we need to look it up in the inventory 
            // to use during validation.
            if (!String.IsNullOrEmpty(mcoValidationRequest.ModelName))
            {
                // The inventory lookup gets the model name and the caller's MCInfo. A name made
                // only of spaces passes this IsNullOrEmpty test and is looked up, even though the
                // earlier IsNullOrWhiteSpace check counts it as blank.
                var mcSupportedDeviceRequest = new MCSupportedDeviceRequest(mcoValidationRequest.ModelName)
                {
                    MCInfo = mcoValidationRequest.MCInfo
                };
                // The as-cast gives null both when GetResponse returns null and when it returns
                // some other response type. Either case takes the logging branch below and keeps
                // the caller's family.
                MCSupportedDeviceResponse mcSupportedDeviceResponse = mcSupportedDeviceRequest.GetResponse() as MCSupportedDeviceResponse;
                if (mcSupportedDeviceResponse != null)
                {
                    // If this model is not present in the inventory, then there is a case where we have no metadata during validation
                    // (e.g. for an unmanaged model). In which case, we use the list of all the mcos that we currently know about and use AllDevices
                    // as the family for this request. The reason being that we can't disallow validation in the absence of metadata, but 
                    // we still want the flow to be as close as the regular (managed) path as possible.
                    if (mcSupportedDeviceResponse.ResponseResultCode == ResponseResultCode.Failed
                        && mcSupportedDeviceResponse.ResponseResultReason == ResponseResultReason.NotMCSupportedDevice)
                    {
                        // This replaces any family the caller sent, and no mismatch check runs on
                        // this path. The success block below is skipped, so validation goes on
                        // against the AllDevices list.
                        mcoValidationRequest.MCFamily = MCFamily.AllDevices;
                    }
                        // For all other failure -> return failure
                    else if (mcSupportedDeviceResponse.ResponseResultCode != ResponseResultCode.Success)
                    {
                        // The overall code and reason come straight from the inventory answer.
                        // Every requested mco is also marked Failed with reason None, so the
                        // caller gets an entry for each one and none is validated.
                        response.responseResultCode = mcSupportedDeviceResponse.ResponseResultCode;
                        response.responseResultReason = mcSupportedDeviceResponse.ResponseResultReason;

                        foreach (var mco in mcoValidationRequest.Mcos)
                        {
                            response.AddMcoResponse(
                                mco,
                                new McoResponseResult
                            {
                                ResultCode = McoResultCode.Failed,
                                ResultReason = McoResultReason.None
                            });
                        }

                        return response;
                    }
                        // For the success case, check if the MC Family choosen earlier is the same as the value in inventory.
                    // If not, return an error saying that there is a MC family mismatch. 
                    // This is to support the EWS workflow in which, during MediaActivation, EWS will choose one MCFamily as the 
                    // context for translating, or all MCFamilies will need to be tried.
                    if (mcSupportedDeviceResponse.ResponseResultCode == ResponseResultCode.Success)
                    {
                        // Single needs exactly one supported device in a successful answer. Any
                        // other count throws, and GetResponse has no catch of its own around this
                        // call.
                        var supportedDevice = mcSupportedDeviceResponse.SupportedDevices.Single();
                        // A mismatch needs a family from the caller other than Unknown. For
                        // example, if the caller sends family X and the inventory says Y, the
                        // result is Failed/MCFamilyMismatch. If the caller sends Unknown, the
                        // inventory's family is taken below with no error.
                        if (
                            (MCFamily.Unknown != mcoValidationRequest.MCFamily)
                            && (mcoValidationRequest.MCFamily != supportedDevice.MCFamily))
                        {
                            response.responseResultCode = ResponseResultCode.Failed;
                            response.responseResultReason = ResponseResultReason.MCFamilyMismatch;

                            foreach (var mco in mcoValidationRequest.Mcos)
                            {
                                response.AddMcoResponse(
                                    mco,
                                    new McoResponseResult
                                    {
                                        ResultCode = McoResultCode.Failed,
                                        ResultReason = McoResultReason.None
                                    });
                            }

                            return response;
                        }

                        // There are 2 cases in whic a successful response from the call above may not have the family populated correctly -
                        // 1. When the inventory only supports one family for the given model name - in this case the Request handler has not started processing the 
                        // request yet to known which family is supported from the request, so we use the one from the inventory.
                        // 2. In the EWS workflow - we try with one family (out of the 4 options to test) and if there is no error then we assume 
                        // that's the family to use for the rest of the workflow for that device.
                        mcoValidationRequest.MCFamily = supportedDevice.MCFamily;
                    }
                }
                // This scenario can occur:
                // - if the model is not white listed i.e. the DeviceType returned is MCSupportedDevice i.e. no failure from InventoryService
                // - if the caller is the SmartApps Widget SA testing tool
                else
                {
                    // With no inventory answer, validation continues with the family as the caller
                    // sent it. MCInfo fields are logged only when MCInfo is present.
                    Log.Warn("McoValidationRequestHandler.GetResponse received a null mcSupportedDeviceResponse for model=" + mcoValidationRequest.ModelName + ", MC family=" + mcoValidationRequest.MCFamily.ToString() + ", MC level=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Level.ToString()) + ", MC type=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Type.ToString()) + ", MC version=" + (mcoValidationRequest.MCInfo == null || mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) + ", mcos=[" + String.Join(",", (from mco in mcoValidationRequest.Mcos select mco.Name)) + "]");
                }
            }

            // Validate mcos after resolving MC family
            response = ValidateMcos();

            // The family ValidateMcos uses is whatever the steps above left in the request: the
            // caller's, the inventory's, or AllDevices.
            return response;
        }

        /// <summary>
        /// Checks every requested mco against the supported list for the resolved family and adds
        /// one result per mco. A failing check adds its result and moves on to the next mco with
        /// continue. An exception inside one mco's checks is caught and recorded for that mco
        /// alone, and the overall code is worked out from all the per-mco results at the end.
        /// </summary>
        private McoValidationResponse ValidateMcos()
        {
            // These starting values survive only if an exception skips both the final All check
            // and the outer catch's assignments. Normally one of those sets the code.
            var response = new McoValidationResponse
                            {
                                responseResultCode = ResponseResultCode.Failed,
                                responseResultReason = ResponseResultReason.Unknown
                            };

            try
            {
                // The list is fetched once per call, and every requested mco is looked up in it by
                // name. If this call throws, the outer catch reports InternalError with no per-mco
                // entries.
                ICollection<Mco> supportedMcos = McoHelper.GetMcos(mcoValidationRequest.MCFamily);

                // The mcos are handled one at a time, in request order. An exception or a failed
                // check for one mco does not stop the others.
                foreach (Mco mco in mcoValidationRequest.Mcos)
                {
                    try
                    {
                        // SingleOrDefault throws if the supported list holds two mcos with the
                        // same name. The catch below turns that into a Failed entry for this mco.
                        Mco supportedMco = supportedMcos.SingleOrDefault(i => i.Name == mco.Name);

                        if (null == supportedMco)
                        {
                            // Logged at Info level, not Warn or Error. A request without MCInfo is
                            // shown with placeholder text in place of the contract.
                            EapLog.McoTranslationLog.Info(String.Format("model={0}, family={1}, management contract={2}, message={3} is not supported by model.", mcoValidationRequest.ModelName, mcoValidationRequest.MCFamily, (mcoValidationRequest.MCInfo == null ? "[Not a contract-based model]" : mcoValidationRequest.MCInfo.ToString()), mco.Name));
                            // McoNotFound is one of the codes the final check accepts, so an
                            // unknown mco alone does not fail the overall response.
                            response.AddMcoResponse(mco, new McoResponseResult
                            {
                                ResultCode = McoResultCode.McoNotFound,
                                ResultReason = McoResultReason.NotSupportedByModel
                            });
                            continue;
                        }

                        // For Evaluate call, mco will have no type information from the caller. 
                        // we will use supportedMco type information, whereas for other call like 'Get', back type information should match with 'Set' request.
                        // otherwise fail the validation.
                        if (ValidationType.GetMetadata == mcoValidationRequest.ValidationFor)
                        {
                            // The request's own mco object gets the supported type, so the checks
                            // and validators below see the supported type, not the caller's.
                            mco.Type = supportedMco.Type;
                        }
                        else if (supportedMco.Type != mco.Type)
                        {
                            // InvalidMcoType carries the Failed code, so this mco makes the
                            // overall response fail.
                            response.AddMcoResponse(mco, new McoResponseResult
                            {
                                ResultCode = McoResultCode.Failed,
                                ResultReason = McoResultReason.InvalidMcoType
                            });
                            continue;
                        }
                        // The version, access, validator and constraint checks below read
                        // mco.Metadata and the attributes copied here. They must run after this
                        // call, because the request's mco has no metadata of its own to use.
                        FillMcoMetadataAndCustomProcessorInformation(mco, supportedMco);

                        // Get requests skip the version range entirely. A GetMetadata or Set mco
                        // whose metadata has no MCVersion also skips it.
                        if (ValidationType.GetMetadata == mcoValidationRequest.ValidationFor
                            || ValidationType.Set == mcoValidationRequest.ValidationFor)
                        {
                            if (mco.Metadata.MCVersion != null)
                            {
                                // For the GetMCoConstraints workflow, the mco version information shouldn't be relevant for validation.
                                if ((ValidationType.GetMetadata == mcoValidationRequest.ValidationFor) && !mco.HasReadAccess)
                                {
                                    // The write-only check is reached only when MCVersion is
                                    // present. A GetMetadata mco without MCVersion is not checked
                                    // for read access here.
                                    response.AddMcoResponse(mco, new McoResponseResult
                                                                {
                                                                    ResultCode = McoResultCode.Failed,
                                                                    ResultReason = McoResultReason.WriteOnlyMco
                                                                });
                                    continue;
                                }

                                // A result out of range comes back as
                                // McoNotSupported/NotSupportedByFirmware. That code is accepted by
                                // the final check, so it does not fail the overall response.
                                McoResponseResult validateMcoVersionResponse = ValidateMCVersion(mco);
                                if (McoResultCode.Success != validateMcoVersionResponse.ResultCode)
                                {
                                    response.AddMcoResponse(mco, validateMcoVersionResponse);
                                    continue;
                                }
                            }
                        }

                        // Covers Set and any other ValidationType except Get and GetMetadata. This
                        // is where write access, the value and the constraints are checked.
                        if (ValidationType.Get != mcoValidationRequest.ValidationFor
                            && ValidationType.GetMetadata != mcoValidationRequest.ValidationFor)
                        {
                            // The semicolon after this block is an empty statement and has no
                            // effect.
                            if (!mco.HasWriteAccess)
                            {
                                response.AddMcoResponse(mco, new McoResponseResult
                                {
                                    ResultCode = McoResultCode.Failed,
                                    ResultReason = McoResultReason.ReadOnlyMco
                                });
                                continue;
                            };

                            // The validator is chosen by the ValueType capability copied from the
                            // supported mco. A missing entry or a failing cast throws, and the
                            // per-mco catch records it as Failed.
                            IValidator validator = ValidatorFactory.GetValidator((McoCommonLib.MCObjectModel.ValueType)mco.Metadata.Capabilities["ValueType"]);

                            McoResponseResult validatorResponse = validator.Validate(mco);
                            // Stored before the result is checked, so a failing validator's
                            // details also stay in the field until the next validator runs.
                            resultDetailsValue = validatorResponse.ResultDetails;
                            if (McoResultCode.Success != validatorResponse.ResultCode)
                            {
                                response.AddMcoResponse(mco, validatorResponse);
                                continue;
                            }

                            // Constraints are checked only when the request asks for it. Only a
                            // result whose reason is ConstraintFailed is recorded. A null result,
                            // or one with any other reason, lets the mco go on to Success.
                            if (mcoValidationRequest.EvaluateMcoConstraint)
                            {
                                // The mco's own name is passed as the parent, so a constraint that
                                // names an mco not found at the top level of the request can be
                                // found inside this mco.
                                McoResponseResult mcoConstraintResult = EvaluateMcoConstraints(mco, mco.Name);

                                if (mcoConstraintResult != null &&
                                    McoResultReason.ConstraintFailed == mcoConstraintResult.ResultReason)
                                {
                                    response.AddMcoResponse(mco, mcoConstraintResult);
                                    continue;
                                }
                            }
                        }
                        else // Filling supported mco's value with validate mco's value for evaluate call.
                        {
                            // The caller's value is overwritten with the supported mco's value, so
                            // the response entry shows the supported value.
                            mco.Value = supportedMco.Value;
                        }

                        // Reordering runs last, only after every check has passed. The
                        // PreserveOrder attribute tested here is the one copied from the supported
                        // mco, not one the caller sent.
                        if ((ValidationType.Set == mcoValidationRequest.ValidationFor) &&
                            (McoType.Complex == mco.Type) &&
                            (mco.McoAttributes != null) &&
                            (mco.McoAttributes.Contains(McoAttribute.PreserveOrder)))
                        {
                            Reorder(mco, supportedMco);
                        }

                        // Details come from the field, not from a local variable, so they are
                        // whatever the most recent validator run left.
                        response.AddMcoResponse(mco, new McoResponseResult
                                                 {
                                                     ResultCode = McoResultCode.Success,
                                                     ResultReason = McoResultReason.None,
                                                     ResultDetails = resultDetailsValue
                                                 });
                    }

                    catch (Exception ex)
                    {
                        // The failure is recorded as a Failed entry for this mco and then logged.
                        response.AddMcoResponse(mco, new McoResponseResult
                        {
                            ResultCode = McoResultCode.Failed,
                            ResultReason = McoResultReason.None
                        });
                        // The log names the one mco whose processing threw and the exception's
                        // type, so the other mcos' results stay as they were.
                        Log.Error("McoValidationRequestHandler.GetResponse caught a general exception message=" + ex.Message + " for model=" + mcoValidationRequest.ModelName + ", MC family=" + mcoValidationRequest.MCFamily.ToString() + ", MC level=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Level.ToString()) + ", MC type=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Type.ToString()) + ", MC version=" + (mcoValidationRequest.MCInfo == null || mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) + ", mco=" + mco.Name + " exception type = " + (ex.GetType() == null ? null : ex.GetType().ToString()));
                    }
                }

                // Not-found, not-supported and transform-not-supported results do not fail the
                // overall response; only Failed codes do. An mco whose processing threw is
                // recorded as Failed, so it fails the response. An empty request also
                // yields Success, because All is true on an empty set.
                if (response.McoResponses.All(
                    r => McoResultCode.Success == r.Value.ResultCode
                        || McoResultCode.McoNotFound == r.Value.ResultCode
                        || McoResultCode.McoNotSupported == r.Value.ResultCode
                        || McoResultCode.TransformNotSupported == r.Value.ResultCode))
                {
                    response.responseResultCode = ResponseResultCode.Success;
                    response.responseResultReason = ResponseResultReason.None;
                }
                else
                {
                    // For example, results of Success, McoNotFound and McoNotSupported together
                    // give Success/None. Adding one InvalidMcoType (Failed) entry gives
                    // Failed/AtLeastOneItemFailed.
                    response.responseResultCode = ResponseResultCode.Failed;
                    response.responseResultReason = ResponseResultReason.AtLeastOneItemFailed;
                }
            }
            catch (Exception ex)
            {
                // Reached only for exceptions outside the per-mco try, such as from GetMcos or the
                // final All check. Per-mco entries already added stay in the response.
                response.responseResultCode = ResponseResultCode.Failed;
                response.responseResultReason = ResponseResultReason.InternalError;
                Log.Error("McoValidationRequestHandler.GetResponse caught a general exception message=" + ex.Message + " for model=" + mcoValidationRequest.ModelName + ", MC family=" + mcoValidationRequest.MCFamily.ToString() + ", MC level=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Level.ToString()) + ", MC type=" + (mcoValidationRequest.MCInfo == null ? null : mcoValidationRequest.MCInfo.Type.ToString()) + ", MC version=" + (mcoValidationRequest.MCInfo == null || mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) + ", mcos=[" + String.Join(",", (from mco in mcoValidationRequest.Mcos select mco.Name)) + "]");
            }

            return response;
        }

        /// <summary>
        /// Returns the first failing constraint result found, or null when none fails. The mco's
        /// own constraints are checked first. Then, depending on its ValueType, each child is
        /// walked: a Complex child is searched recursively first, and then the child's own
        /// constraints are checked. The first failure stops the whole walk.
        /// </summary>
        private McoResponseResult EvaluateMcoConstraints(Mco mco, string parentMcoName)
        {
            // Skipped when the mco has no constraints, so a collection mco with no constraints of
            // its own still has its children checked below.
            if (0 < mco.Metadata.Constraints.Count)
            {
                McoResponseResult constraintValidationResponse = ValidateMcoConstraints(mco, parentMcoName);
                if (null != constraintValidationResponse)
                {
                    return constraintValidationResponse;
                }
            }

            // The ValueType decides how Value is read. McoCollectionSet is read as
            // Collection<List<Mco>>, McoCollection as Collection<Mco>, and McoSet as List<Mco>.
            McoCommonLib.MCObjectModel.ValueType mcoType = (McoCommonLib.MCObjectModel.ValueType) mco.Metadata.Capabilities["ValueType"];
                
            switch (mcoType)
            {
                case McoCommonLib.MCObjectModel.ValueType.McoCollectionSet:
                    // The as-cast gives null when Value has some other shape. Only a log line is
                    // written and the method returns null, which counts as a pass.
                    Collection<List<Mco>> mcoCollectionSetValues = mco.Value as Collection<List<Mco>>;
                    if (null != mcoCollectionSetValues)
                    {
                        // SelectMany flattens every inner list into one sequence, keeping the
                        // lists in order and each list's items in order.
                        foreach (Mco item in mcoCollectionSetValues.SelectMany(mcoList => mcoList))
                        {
                            if (item.Type == McoType.Complex)
                            {
                                // A failure found by the nested evaluation stops the walk.
                                McoResponseResult nestedResult = EvaluateMcoConstraints(item, parentMcoName);
                                if (null != nestedResult)
                                {
                                    return nestedResult;
                                }
                            }

                            // Every nested level passes the same top-level parent name. A child's
                            // reference can therefore be found anywhere inside the request mco
                            // named by the caller.
                            McoResponseResult constraintValidationResponse = ValidateMcoConstraints(item, parentMcoName);
                            if (null != constraintValidationResponse)
                            {
                                return constraintValidationResponse;
                            }                            
                        }
                    }
                    else
                    {
                        // Nothing is added to the response here. After the break the method
                        // returns null, so the mco passes the constraint step.
                        Log.Error(
                            "McoValidationRequestHandler.EvaluateMcoConstraints failed to cast an Mco Value claiming type McoCollectionSet to an McoCollectionSet for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString() 
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", mco=" + mco.Name);
                    }
                    break;
                case McoCommonLib.MCObjectModel.ValueType.McoCollection:
                    // Same walk as the collection-set case, but over a single Collection<Mco> of
                    // children.
                    Collection<Mco> mcoCollectionValues = mco.Value as Collection<Mco>;
                    if (null != mcoCollectionValues)
                    {
                        foreach (Mco item in mcoCollectionValues)
                        {
                            if (item.Type == McoType.Complex)
                            {
                                McoResponseResult nestedResult = EvaluateMcoConstraints(item, parentMcoName);
                                if (null != nestedResult)
                                {
                                    return nestedResult;
                                }
                            }

                            McoResponseResult constraintValidationResponse = ValidateMcoConstraints(item, parentMcoName);
                            if (null != constraintValidationResponse)
                            {
                                return constraintValidationResponse;
                            }
                        }
                    }
                    else
                    {
                        // As in the other cases, a value of the wrong shape is only logged, and
                        // the constraint step passes.
                        Log.Error(
                            "McoValidationRequestHandler.EvaluateMcoConstraints failed to cast an Mco Value claiming type McoCollection to an McoCollection for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString() 
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", mco=" + mco.Name);
                    }
                    break;
                case McoCommonLib.MCObjectModel.ValueType.McoSet:
                    // Same walk as above, reading Value as a List<Mco>.
                    List<Mco> mcoSetValues = mco.Value as List<Mco>;
                    if (null != mcoSetValues)
                    {
                        foreach (Mco item in mcoSetValues)
                        {
                            if (item.Type == McoType.Complex)
                            {
                                McoResponseResult nestedResult = EvaluateMcoConstraints(item, parentMcoName);
                                if (null != nestedResult)
                                {
                                    return nestedResult;
                                }
                            }
                            
                            McoResponseResult constraintValidationResponse = ValidateMcoConstraints(item, parentMcoName);
                            if (null != constraintValidationResponse)
                            {
                                return constraintValidationResponse;
                            }
                        }
                    }
                    else
                    {
                        // As in the other cases, a value of the wrong shape is only logged, and
                        // the constraint step passes.
                        Log.Error(
                            "McoValidationRequestHandler.EvaluateMcoConstraints failed to cast an Mco Value claiming type McoSet to an McoSet for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString() 
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", mco=" + mco.Name);
                    }
                    break;

                default:
                    // For value types other than the three collections, the mco's own constraints
                    // are checked again with no parent name. That means no search inside a complex
                    // mco takes place for references.
                    McoResponseResult constraintMcoResult = ValidateMcoConstraints(mco, null);
                    if (null != constraintMcoResult)
                    {
                        return constraintMcoResult;
                    }
                    break;
            }
            // Null means no constraint failed. ValidateMcos treats it as a pass.
            return null;
        }

        /// <summary>
        /// Checks every mandatory constraint of the mco and collects all errors, not only the
        /// first. Example: an External constraint on "B" with value 5 gives no error if the request
        /// has B=5. If B=3 it gives McoValueMismatch naming B with 5, and if there is no B it gives
        /// McoNotFound. An Internal constraint only needs B to exist when this mco's own value
        /// equals the constraint value. Optional constraints are never checked.
        /// </summary>
        private McoResponseResult ValidateMcoConstraints(Mco mco, string parentMcoName)
        {
            // Starts as a failure and is returned only if errors were added. Otherwise it becomes
            // null below.
            McoResponseResult response = new McoResponseResult
            {
                ResultCode = McoResultCode.Failed,
                ResultReason = McoResultReason.ConstraintFailed
            };

            foreach (var constraint in mco.Metadata.Constraints)
            {
                // only evaluate mandatory mco constraint-value. If that constraint mco constraint failes, no need to evaluate any other mco constraint
                if (!constraint.Optional)
                {
                    // Finds the first top-level request mco with the constraint's name, or null.
                    // Count is only a presence test before FirstOrDefault.
                    Mco referenceMco = 0 < mcoValidationRequest.Mcos.Count(mcoList => mcoList.Name == constraint.McoName) ?
                                        mcoValidationRequest.Mcos.FirstOrDefault(mcoList => mcoList.Name == constraint.McoName) : null;
                    
                    // With no top-level match and a parent name given, the search moves into the
                    // request mco that has the parent's name.
                    if (referenceMco == null && !String.IsNullOrEmpty(parentMcoName))
                    {
                        referenceMco = GetSubMcoFromComplexMco(constraint.McoName, mcoValidationRequest.Mcos.FirstOrDefault(mcoList => mcoList.Name == parentMcoName));
                    }
                    
                    if (DependentOn.Mco == constraint.DependentOn)
                    {
                        if (referenceMco == null)
                        {
                            response.AddConstraintError(CreateMcoResultReasonWithConstraintError(ConstraintErrorType.McoNotFound, constraint.McoName, null));
                        }
                    }
                    else if (DependentOn.Value == constraint.DependentOn)
                    {
                        if (ValueSource.Internal == constraint.ValueSource)
                        {
                            // Uses the constraint value's own Equals against this mco's value. A
                            // match needs values that the type itself counts as equal.
                            if (constraint.McoValue.Equals(mco.Value)) // Match mco constraint-value with mco value.
                            {
                                if (null == referenceMco)
                                {
                                    response.AddConstraintError(CreateMcoResultReasonWithConstraintError(ConstraintErrorType.McoNotFound, constraint.McoName, null));
                                }
                            }
                        }
                        else if (ValueSource.External == constraint.ValueSource)
                        {
                            // An External constraint needs the referenced mco to exist and to hold
                            // exactly the constraint value. A missing mco and a different value
                            // give different error types.
                            if (null == referenceMco)
                            {
                                response.AddConstraintError(CreateMcoResultReasonWithConstraintError(ConstraintErrorType.McoNotFound, constraint.McoName, null));
                            }
                            else if (!constraint.McoValue.Equals(referenceMco.Value))
                            {
                                response.AddConstraintError(CreateMcoResultReasonWithConstraintError(ConstraintErrorType.McoValueMismatch, constraint.McoName, constraint.McoValue));
                            }
                        }
                    }
                }
            }

            // Callers read a null result as a pass, so an empty error list must not be returned as
            // a failure.
            if (null == response.ConstraintErrors || 0 == response.ConstraintErrors.Count)
            {
                response = null;
            }

            return response;
        }

        /// <summary>
        /// Searches depth first in stored order and returns the first mco with the wanted name, or
        /// null. Example: searching for C in [A(Complex, holding C), C] returns the C inside A,
        /// because A's subtree is searched before the later sibling C.
        /// </summary>
        private Mco GetSubMcoFromComplexMco(string subMcoName, Mco complexMco)
        {
            // A Complex member is searched recursively. When it does not hold the wanted
            // name, the search continues with later siblings.
            McoCommonLib.MCObjectModel.ValueType mcoType = (McoCommonLib.MCObjectModel.ValueType) complexMco.Metadata.Capabilities["ValueType"];
            switch (mcoType)
            {
                case McoCommonLib.MCObjectModel.ValueType.McoCollectionSet:
                    Collection<List<Mco>> mcoCollectionSetValues = complexMco.Value as Collection<List<Mco>>;
                    if (null != mcoCollectionSetValues)
                    {
                        foreach (var mcoSingleSet in mcoCollectionSetValues)
                        {
                            foreach (Mco mcoInstance in mcoSingleSet)
                            {
                                if (mcoInstance.Name == subMcoName)
                                {
                                    return mcoInstance;
                                }

                                if (mcoInstance.Type == McoType.Complex)
                                {
                                    Mco foundMco = GetSubMcoFromComplexMco(subMcoName, mcoInstance);
                                    if (null != foundMco)
                                    {
                                        return foundMco;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Error(
                            "McoValidationRequestHandler.GetSubMcoFromComplexMco failed to cast an Mco Value claiming type McoCollectionSet to an McoCollectionSet for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString() 
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", complex mco=" + complexMco.Name + ", submco=" + subMcoName);
                        // A value of the wrong shape ends the search with null, so that branch is
                        // treated as not found.
                        return null;
                    }
                    break;
                case McoCommonLib.MCObjectModel.ValueType.McoCollection:
                    Collection<Mco> mcoCollectionValues = complexMco.Value as Collection<Mco>;
                    if (null != mcoCollectionValues)
                    {
                        foreach (Mco mco in mcoCollectionValues)
                        {
                            if (mco.Name == subMcoName)
                            {
                                return mco;
                            }

                            if (mco.Type == McoType.Complex)
                            {
                                Mco foundMco = GetSubMcoFromComplexMco(subMcoName, mco);
                                if (null != foundMco)
                                {
                                    return foundMco;
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Error(
                            "McoValidationRequestHandler.GetSubMcoFromComplexMco failed to cast an Mco Value claiming type McoCollection to an McoCollection for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString()
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", complex mco=" + complexMco.Name + ", submco=" + subMcoName);
                        // A value of the wrong shape ends the search with null, so that branch is
                        // treated as not found.
                        return null;
                    }
                    break;
                case McoCommonLib.MCObjectModel.ValueType.McoSet:
                    List<Mco> mcoSetValues = complexMco.Value as List<Mco>;
                    if (null != mcoSetValues)
                    {
                        foreach (Mco mcoEntry in mcoSetValues)
                        {
                            if (mcoEntry.Name == subMcoName)
                            {
                                return mcoEntry;
                            }

                            if (mcoEntry.Type == McoType.Complex)
                            {
                                Mco foundMco = GetSubMcoFromComplexMco(subMcoName, mcoEntry);
                                if (null != foundMco)
                                {
                                    return foundMco;
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Error(
                            "McoValidationRequestHandler.GetSubMcoFromComplexMco failed to cast an Mco Value claiming type McoSet to an McoSet  for model=" 
                            + mcoValidationRequest.ModelName
                            + ", MC family=" 
                            + mcoValidationRequest.MCFamily.ToString() 
                            + ", MC level=" 
                            + mcoValidationRequest.MCInfo.Level.ToString() 
                            + ", MC type=" 
                            + mcoValidationRequest.MCInfo.Type.ToString() 
                            + ", MC version=" 
                            + (mcoValidationRequest.MCInfo.Version == null ? null : mcoValidationRequest.MCInfo.Version.ToString()) 
                            + ", complex mco=" + complexMco.Name + ", submco=" + subMcoName);
                        // A value of the wrong shape ends the search with null, so that branch is
                        // treated as not found.
                        return null;
                    }
                    break;
            }

            // Reached for value types that are not collections, and when no member in the
            // collection matched.
            return null;
        }

        /// <summary>
        /// For McoNotFound the value is null. For a mismatch it is the value the constraint
        /// expected, not the value that was found.
        /// </summary>
        private ConstraintError CreateMcoResultReasonWithConstraintError(ConstraintErrorType errorType, string targetMcoName, object targetMcoValue)
        {
            return new ConstraintError
            {
                ErrorType = errorType,
                McoName = targetMcoName,
                McoValue = targetMcoValue
            };
        }

        /// <summary>
        /// Validates the mc version.
        /// </summary>
        /// <param name="mco">The mco.</param>
        /// <returns></returns>
        private McoResponseResult ValidateMCVersion(Mco mco)
        {
            // This failure is returned when the device version is outside the range.
            // McoNotSupported does not fail the overall response.
            var returnValue = new McoResponseResult
            {
                ResultCode = McoResultCode.McoNotSupported,
                ResultReason = McoResultReason.NotSupportedByFirmware
            };

            Version deviceMcVersion;
            if (mcoValidationRequest.MCInfo != null)
            {
                deviceMcVersion = mcoValidationRequest.MCInfo.Version;
            }
            else
            {
                // Without MCInfo, the device is treated as version 1.0. For example, an mco whose
                // range starts at "1.2" is then reported as not supported by firmware.
                deviceMcVersion = new Version("1.0");
            }

            // The Version(string) constructor throws on text it cannot parse, and ValidateMcos
            // records that as Failed for this mco. An empty End means there is no upper bound.
            Version mcoVersionFrom = new Version(mco.Metadata.MCVersion.Start);
            Version mcoVersionEnd = null;

            if (!String.IsNullOrEmpty(mco.Metadata.MCVersion.End))
            {
                mcoVersionEnd = new Version(mco.Metadata.MCVersion.End);
            }
            

            // Both ends are inclusive. With a range of 1.2 to 2.0, device 2.0 passes. Device 2.0.1
            // fails, because 2.0 has no build part and so counts as lower than 2.0.1.
            if (deviceMcVersion < mcoVersionFrom || (mcoVersionEnd != null && deviceMcVersion > mcoVersionEnd))
            {
                return returnValue;
            }

            // Only the code is set. ResultReason keeps its default value.
            return new McoResponseResult
            {
                ResultCode = McoResultCode.Success
            };
        }

        /// <summary>
        /// Copies the supported mco's metadata, custom processors, attributes, device types and
        /// overrides onto the request's mco, then does the same for children matched by name.
        /// Children are walked only when both values are set and the supported value is a
        /// List&lt;Mco&gt;. Each inner list of a collection set, or each item of a List or
        /// Collection, is matched against that one supported list. Children with no matching name
        /// keep what they had.
        /// </summary>
        private static void FillMcoMetadataAndCustomProcessorInformation(Mco currentMco, Mco supportedMco)
        {
            currentMco.Metadata = supportedMco.Metadata;
            currentMco.CustomProcessors = supportedMco.CustomProcessors;
            currentMco.McoAttributes = supportedMco.McoAttributes;
            currentMco.SupportedDeviceTypes = supportedMco.SupportedDeviceTypes;
            currentMco.McoDefinitionOverrides = supportedMco.McoDefinitionOverrides;

            if (null == currentMco.Value || null == supportedMco.Value)
            {
                return;
            }

            // The supported children must be a List<Mco>. Any other shape, such as a
            // Collection<Mco>, stops the copy at this level.
            List<Mco> supportedMcoCollection = supportedMco.Value as List<Mco>;
            if (null == supportedMcoCollection)
            {
                return;
            }

            if (currentMco.Value is Collection<List<Mco>>)
            {
                Collection<List<Mco>> currentMcoCollectionSetValues = (Collection<List<Mco>>)currentMco.Value;
                foreach (var currentMcoMultipleSet in currentMcoCollectionSetValues)
                {
                    foreach (var mcoItem in currentMcoMultipleSet)
                    {
                        // SingleOrDefault throws if the supported list repeats a name. Inside
                        // ValidateMcos that exception is caught and this mco is recorded as
                        // Failed.
                        Mco supportedMcoItem = supportedMcoCollection.SingleOrDefault(m => m.Name == mcoItem.Name);
                        if (null != supportedMcoItem)
                        {
                            FillMcoMetadataAndCustomProcessorInformation(mcoItem, supportedMcoItem);
                        }
                    }
                }
            }
            else
            {
                // Tries List<Mco> first and then Collection<Mco>. If the value is neither, the
                // children are left as they are.
                IEnumerable<Mco> currentMcoCollectionValues = (IEnumerable<Mco>)(currentMco.Value as List<Mco>) ?? currentMco.Value as Collection<Mco>;
                if (null == currentMcoCollectionValues)
                {
                    return;
                }

                foreach (var currentMcoItem in currentMcoCollectionValues)
                {
                    // !!!Assumption: If the supported mco has a value then the current mco have to have a value.
                    Mco supportedMcoItem = supportedMcoCollection.SingleOrDefault(m => m.Name == currentMcoItem.Name);
                    if (null != supportedMcoItem)
                    {
                        FillMcoMetadataAndCustomProcessorInformation(currentMcoItem, supportedMcoItem);
                    }
                }
            }
        }

        /// <summary>
        /// Reordering logic for mcos with the preserveOrder attribute == true in collection set mcos. Here the order in which the 
        /// mcos of a set are specified will be used to persist them as DCN attributes
        /// </summary>
        /// <param name="currentMco"></param>
        /// <param name="supportedMco"></param>
        /// Sorting logic
        /// 1. for each multiple set item
        /// Start by looking at each item in the single set - 
        /// if the item of the current multiple set is in the supported multiset and if index of that item is != currentIndex, swap the supportedMultiset item at currentIndex and item at current item's index, so all the items after this index remain in their current order and the item up to it will be in order.
        private static void Reorder(Mco currentMco, Mco supportedMco)
        {
            if (null == currentMco.Value || null == supportedMco.Value)
            {
                return;
            }

            // Only a supported value of type List<Mco> gives an order to follow. Any other shape
            // leaves the request's value unchanged.
            List<Mco> supportedMcoCollection = supportedMco.Value as List<Mco>;
            if (null == supportedMcoCollection)
            {
                return;
            }

            if (currentMco.Value is Collection<List<Mco>>)
            {
                Collection<List<Mco>> currentMcoCollectionSetValues = (Collection<List<Mco>>)currentMco.Value;
                foreach (var currentMcoSingleSet in currentMcoCollectionSetValues)
                {
                    // Marks where the next supported item should go. It is reset for each inner
                    // list, and it moves forward only when an item is found.
                    int currentIndex = 0;
                    foreach (var supportedMcoItem in supportedMcoCollection)
                    {

                        // SingleOrDefault throws if a set holds two items with the same name. The
                        // per-mco catch in ValidateMcos then logs it and reports that mco as
                        // failed.
                        Mco mcoItem = currentMcoSingleSet.SingleOrDefault(i=> i.Name==supportedMcoItem.Name);
                        if(null!=mcoItem)
                        {
                            // The item's current position in the list. If it already equals the
                            // target index, no swap is needed.
                            int itemIndex = currentMcoSingleSet.IndexOf(mcoItem);

                            if (itemIndex != currentIndex)
                            {
                                // The item that was at the target index moves to the found item's
                                // old position. The items not yet placed all stay at or after the
                                // target index, so no item is lost.
                                currentMcoSingleSet[itemIndex] = currentMcoSingleSet[currentIndex];
                                currentMcoSingleSet[currentIndex] = mcoItem;
                            }
                            currentIndex++;
                        }
                    }                        
                }
            } 
            // NOP for now as sorting is only for collection set mcos as of now.
        }

    }
}
