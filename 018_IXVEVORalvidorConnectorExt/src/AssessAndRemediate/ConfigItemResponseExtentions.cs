namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    using CoreProxy = IXVEVO.Ralvidor.Common.Api.Proxy;
    using ResultStatus = IXVEVO.Ralvidor.Common.Plugins.ConfigItemResultStatus;
    using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Plugins;
    using IXVEVO.Ralvidor.Common.Utility;

    static internal class ConfigItemResponseExtentions
    {
        #region Static
        static private readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DeviceResponseExtentions));
        /// <summary>
        /// This works only because the three names are const, so their values are fixed at compile
        /// time. As static readonly fields declared below, they would still be null when this list
        /// is built.
        /// </summary>
        static private readonly List<string> NonComplianceList = new List<string> { SnmpV3VerificationFailed, SnmpV1V2ReadCredentialsNeeded, AdminPasswordVerificationFailed };
        private const string SnmpV3VerificationFailed = "SnmpV3VerificationFailed";
        private const string SnmpV1V2ReadCredentialsNeeded = "SnmpV1V2ReadCredentialsNeeded";
        private const string AdminPasswordVerificationFailed = "AdminPasswordVerificationFailed";
        #endregion Static

        /// <summary>
        /// Only these three outcomes lead to remediation. Not-supported, failure, match and unknown
        /// outcomes never do.
        /// </summary>
        static internal bool ProceedWithRemediatiton(this AssessmentAction action)
        {
            return action == AssessmentAction.RemediationNeededSecretsDoNotMatch
                    || action == AssessmentAction.RemediationNeededValueNotSet
                    || action == AssessmentAction.RemediationNeededValuesDoNotMatch;
        }

        static internal AssessmentAction GetAssessmentAction(this CoreProxy.ConfigItemResponse response, object value, List<string> dependantErrors, bool isSecurityConfigItems)
        {
            var result = response.State.ConfigItemResultStatus();

            // Checked before the success test, so a result listed in ConfigResultsNotSupported
            // yields RemediationNotNeedConfigItemNotSupported rather than an assessment failure.
            if (DeviceResponseExtentions.ConfigResultsNotSupported.Contains(result.ToString()))
            {
                return AssessmentAction.RemediationNotNeedConfigItemNotSupported;
            }

            if (result != ResultStatus.Success)
            {
                return AssessmentAction.RemediationUnavailableAssessmentFailure;
            }

            if (dependantErrors != null && dependantErrors.Count > 0)
            {
                return AssessmentAction.RemediationUnavailableDependentFailures;
            }

            // An empty device value counts as not set, for security items too, before their tokens
            // are read.
            if (UnknownTypeHandler.IsNullOrEmpty(response.Value)) return AssessmentAction.RemediationNeededValueNotSet;

            // Security items report a status token instead of the secret, so the expected value is
            // never compared. NOT_SET means not set, SET_NOMATCH or SET_UNKNOWNMATCH means the
            // secrets differ, and any other token counts as a match.
            if (isSecurityConfigItems)
            {
                if (UnknownTypeHandler.AreEqual(response.Value?.ToString(), "NOT_SET"))
                    return AssessmentAction.RemediationNeededValueNotSet;


                if (UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET_NOMATCH") ||
                    UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET_UNKNOWNMATCH"))
                    return AssessmentAction.RemediationNeededSecretsDoNotMatch;

                return AssessmentAction.RemediationNotNeededValuesMatch;
            }

            if (UnknownTypeHandler.AreEqual((object)response.Value, value)) return AssessmentAction.RemediationNotNeededValuesMatch;

            if (!UnknownTypeHandler.AreEqual((object)response.Value, value)) return AssessmentAction.RemediationNeededValuesDoNotMatch;

            return AssessmentAction.UnknownAssessmentAction;

        }

        /// <summary>
        /// The request value holds the certificate as base64. The password comes from a "password"
        /// parameter matched case-insensitively; when none exists, the default pair supplies a null
        /// password.
        /// </summary>
        private static X509Certificate2 ConvertCert(ARConfigItem request)
        {
            return new X509Certificate2(Convert.FromBase64String(((object)request.Value).ToString()),
                request.Parameters.FirstOrDefault(kvp => kvp.Key.Equals("password", StringComparison.OrdinalIgnoreCase)).Value);
        }
        /// <summary>
        /// Set the state in the device response based on result of validation
        /// </summary>
        /// <param name="response"> response to set the result</param>
        /// <param name="request"> device response to validate with</param>
        /// <param name="dependantErrors"> dependents </param>
        static internal AssessmentAction SetAssessmentState(
                                                this CoreProxy.ConfigItemResponse response,
                                                ARConfigItem request,
                                                List<string> dependantErrors, bool complexCheck, bool isSecurityConfigItems)
        {
            // The request value is compared as-is unless the device returned an X509Certificate2.
            // In that case it is decoded to a certificate so both sides have the same type.
            object value = request?.Value;

            if (response?.Value?.GetType() == typeof(X509Certificate2))
            {
                // cast to value with cert type and blob base64 representation
                try
                {
                    value = ConvertCert(request);
                }
                catch (Exception excep) when (excep is System.Security.Cryptography.CryptographicException || excep is FormatException)
                {
                    Tracer.ErrorMsg("Exception while converting to certificate", excep);
                    // A certificate that cannot be decoded ends the assessment here as a failure,
                    // skipping the dependency and value checks.
                    AssessmentAction actionException = AssessmentAction.RemediationUnavailableAssessmentFailure;

                    response.State.ResultDetails.Add(new KeyValuePair<string, List<string>>(actionException.ToString(), new List<string>() { "Unable to proceed for remediation as incorrect certificate string passed" }));
                    return actionException;
                }

            }

            AssessmentAction action = response.GetAssessmentAction(value, dependantErrors, isSecurityConfigItems);
            List<string> resultDetails = new List<string>();


            // Expected and actual values are recorded only for simple mismatches; complexCheck
            // suppresses them.
            if (action == AssessmentAction.RemediationNeededValuesDoNotMatch && complexCheck == false)
            {
                resultDetails.Add(string.Format(CultureInfo.InvariantCulture, "ExpectedValue={0}", value.GetString()));
                resultDetails.Add(string.Format(CultureInfo.InvariantCulture, "ActualValue={0}", response.Value.GetString()));
            }
            else if (action == AssessmentAction.UnknownAssessmentAction)
            {
                // Marks the item's own result as BugDetected in addition to recording the action.
                response.State.Result = ResultStatus.BugDetected.ToString();
            }
            else if (action == AssessmentAction.RemediationUnavailableDependentFailures)
            {
                resultDetails.AddRange(dependantErrors);
            }

            // Every path reaching here adds exactly one entry keyed by the action name, even with
            // an empty detail list.
            response.State.ResultDetails.Add(new KeyValuePair<string, List<string>>(action.ToString(), resultDetails));
            return action;
        }

        /// <summary>
        /// Set the state in the device response after remediation performed
        /// </summary>
        /// <param name="response">Response from the remediation run</param>
        static internal void SetSnappedRemediationState(this CoreProxy.ConfigItemResponse response)
        {
            // Platfrom console sends snappedDetails as all commma separated strings, but API requires the value a list of strings separately.
            // For ex: Platform returns {"Snapped":["AccountSetup,HPFollowMe,SecureUnauthAccess"]} , we need modify the snapped details
            // to {"Snapped":["HPFollowMe","SecureUnauthAccess"]} 
            // before sending response for a Remediation
            if (response.State.Result == "Success" && response.State.Reason == "Snapped" && response.Operation == CoreProxy.DeviceItemOperation.Set)
            {

                List<string> items;
                bool isFoundKey = response.State.ResultDetails.TryGetValue("SnapDetails", out items);

                // Setting snappedDetails to the respone as a List of strings.
                if (isFoundKey)
                {
                    // Only the first entry is split, and it must exist.
                    var splittedItems = items[0].Split(',');
                    // Only exactly three comma-separated parts are rewritten, dropping the first.
                    // Any other count leaves SnapDetails as received.
                    if (splittedItems.Length == 3)
                    {
                        // Removed first so the key ends up holding only the new two-item list.
                        response.State.ResultDetails.Remove("SnapDetails");

                        var newValue = new List<string>();
                        newValue.Add(splittedItems[1]);
                        newValue.Add(splittedItems[2]);
                        var snapDetails = new KeyValuePair<string, List<string>>("SnapDetails", newValue);
                        response.State.ResultDetails.Add((snapDetails));
                    }
                }

            }
        }

        /// <summary>
        /// Get operations yield assessment states, Set operations yield Remediated or
        /// RemediationFailure, and anything else yields InvalidApplicationState.
        /// </summary>
        static internal string AssessComplianceStatus(this CoreProxy.ConfigItemResponse response, CoreProxy.ConfigItem request, bool isPasswordItem, bool isVerifyItems)
        {
            ResultStatus result;
            ComplianceStatus complianceStatus;

            try
            {
                result = response.State.ConfigItemResultStatus();

                if (response.Operation == CoreProxy.DeviceItemOperation.Get)
                {
                    // Items the device or model does not support are reported as compliant.
                    if (result == ResultStatus.NotSupported || result == ResultStatus.ModelNotSupported)
                    {
                        complianceStatus = ComplianceStatus.Compliant;
                    }
                    else if (isPasswordItem)
                    {
                        // Compliant only on Success with SET_MATCH or SET, or with NOT_SET when
                        // the expected value is empty or NOT_SET. For example, expected "" with
                        // actual NOT_SET is Compliant, while expected "abc" with actual NOT_SET is
                        // NonCompliant.
                        if (result != ResultStatus.Success
                            || (!UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET_MATCH")
                            && !UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET")
                            && !(UnknownTypeHandler.AreEqual(response.Value?.ToString(), "NOT_SET") &&
                        ((string.IsNullOrEmpty(request.Value?.ToString())) || (UnknownTypeHandler.AreEqual(request.Value?.ToString(), "NOT_SET"))))))
                        {
                            complianceStatus = ComplianceStatus.NonCompliant;
                        }
                        else
                        {
                            complianceStatus = ComplianceStatus.Compliant;
                        }
                    }
                    else if (isVerifyItems)
                    {
                        if (result == ResultStatus.Success)
                        {
                            // Compliant when an expected SET_MATCH meets SET_MATCH or SET, or when
                            // both sides are NOT_SET. Any other pairing is NonCompliant.
                            if (UnknownTypeHandler.AreEqual(request.Value?.ToString(), "SET_MATCH") &&
                                (UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET_MATCH") ||
                                UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET")))
                            {
                                complianceStatus = ComplianceStatus.Compliant;
                            }
                            else if (UnknownTypeHandler.AreEqual(request.Value?.ToString(), "NOT_SET") &&
                                    UnknownTypeHandler.AreEqual(response.Value?.ToString(), "NOT_SET"))
                            {
                                complianceStatus = ComplianceStatus.Compliant;
                            }
                            else
                            {
                                complianceStatus = ComplianceStatus.NonCompliant;
                            }
                        }
                        else
                        {
                            // A failed verification whose reason is in NonComplianceList, or whose
                            // value is SET_NOMATCH, still shows a mismatch. It therefore counts as
                            // NonCompliant rather than AssessmentFailure.
                            if (NonComplianceList.Contains(response.State.Reason) ||
                                UnknownTypeHandler.AreEqual(response.Value?.ToString(), "SET_NOMATCH"))
                            {
                                complianceStatus = ComplianceStatus.NonCompliant;
                            }
                            else
                            {
                                complianceStatus = ComplianceStatus.AssessmentFailure;
                            }
                        }

                    }
                    else
                    {
                        if (result == ResultStatus.Success)
                        {
                            if (response?.Value?.GetType() == typeof(X509Certificate2))
                            {
                                // cast to value with cert type
                                try
                                {
                                    // A request that is not an ARConfigItem reaches ConvertCert as
                                    // null. The resulting NullReferenceException is caught below
                                    // and gives AssessmentFailure.
                                    var expectedValue = ConvertCert(request as ARConfigItem);
                                    if (UnknownTypeHandler.AreEqual((object)response.Value, (object)expectedValue))
                                    {
                                        complianceStatus = (ComplianceStatus.Compliant);
                                        return complianceStatus.ToString();
                                    }

                                }
                                catch (Exception excep) when (excep is System.Security.Cryptography.CryptographicException || excep is FormatException)
                                {
                                    Tracer.ErrorMsg("Exception while converting to certificate", excep);
                                    // The detail is keyed by the exception's type name, and the
                                    // item then falls through to NonCompliant.
                                    response.State.ResultDetails.Add(new KeyValuePair<string, List<string>>(excep.GetType().ToString(), new List<string>() { "Unable to proceed for remediation as incorrect certificate string passed" }));

                                }
                                complianceStatus = (ComplianceStatus.NonCompliant);
                            }
                            else
                            {
                                complianceStatus = UnknownTypeHandler.AreEqual((object)response.Value, request.Value) ? ((ComplianceStatus.Compliant))
                                                                                                     : ((ComplianceStatus.NonCompliant));
                            }


                        }
                        else
                        {
                            complianceStatus = (ComplianceStatus.AssessmentFailure);

                        }
                    }

                }
                else if (response.Operation == CoreProxy.DeviceItemOperation.Set)
                {
                    complianceStatus = result == ResultStatus.Success ? ComplianceStatus.Remediated
                                                                      : ComplianceStatus.RemediationFailure;

                }
                else
                {
                    string reason = string.Format(CultureInfo.InvariantCulture, "Unhandled Enumeration for {0}", nameof(CoreProxy.DeviceItemOperation));

                    Tracer.ErrorMsg(reason);
                    complianceStatus = ComplianceStatus.InvalidApplicationState;
                }
            }
            catch (NullReferenceException excep)
            {
                Tracer.ErrorMsg("exception occured", excep);

                if (response != null && response.Operation == CoreProxy.DeviceItemOperation.Get)
                {
                    complianceStatus = ComplianceStatus.AssessmentFailure;
                }
                else if (response != null && response.Operation == CoreProxy.DeviceItemOperation.Set)
                {
                    complianceStatus = ComplianceStatus.RemediationFailure;
                }
                else
                {
                    complianceStatus = ComplianceStatus.InvalidApplicationState;
                }
            }
            return complianceStatus.ToString();
        }

        static private ConfigItemResultStatus ConfigItemResultStatus(this CoreProxy.State state)
        {
            // A Result string that does not parse becomes BugDetected, which every caller treats
            // as a non-success.
            var result = state.Result.TryParse<ConfigItemResultStatus>();

            if (result.HasValue) return result.Value;

            string msg = string.Format(CultureInfo.InvariantCulture, "Could not convert {0} to a {1}", state.Result, nameof(ConfigItemResultStatus));
            Tracer.ErrorMsg(msg);

            return ResultStatus.BugDetected;

        }
    }
}
