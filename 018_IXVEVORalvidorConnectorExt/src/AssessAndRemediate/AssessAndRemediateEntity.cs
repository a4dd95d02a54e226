/*
 * Drives one device through an assess-and-remediate round, keeping the incoming request, the
 * assessment result, the remediation request derived from it and the remediation result as shared
 * properties. A caller first sends the request from GetAssessmentDeviceRequest, which leaves out
 * set-only items, and stores the reply in AssessmentResult. BuildRemediationRequest then compares
 * each assessed item with its requested item and collects those that need remediation, plus their
 * dependents and the set-only items. BuildAssessAndRemediationResponse merges assessment and
 * remediation results back into one entry per requested item. AssessemtRequest must be set before
 * any method runs, and AssessmentResult must be set before the response is built.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    /// <summary>
    /// Holds the state of one device's round; each build method reads the properties set by earlier
    /// steps and writes some of them back.
    /// </summary>
    class AssessAndRemediateEntity
    {
        /// <summary>
        /// Used to log response items that have no matching request item in
        /// BuildRemediationRequest.
        /// </summary>
        private readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(AssessAndRemediateEntity));
        public ARResponse Response { get; set; }
        public ARDeviceRequest AssessemtRequest { get; set; }
        public DeviceResponse AssessmentResult { get; set; }
        public DeviceRequest RemediationRequest { get; set; }
        public DeviceResponse RemediationResult { get; set; }
        private IEnumerable<string> RemediationList { get; set; }

        /// <summary>
        /// False until BuildRemediationRequest has run, because that method is what assigns
        /// RemediationRequest; it is also false if that call selected no items.
        /// </summary>
        public bool HasRemediationRequestConfigItems
        {
            get
            {
                if (RemediationRequest != null &&
                    RemediationRequest.ConfigItems != null && RemediationRequest.ConfigItems.Count() > 0)
                {

                    return true;
                }
                return false;
            }
        }
        public bool MissingAssessmentResult
        {
            get
            {
                return AssessmentResult == null;
            }
        }

        /// <summary>
        /// When true, BuildAssessAndRemediationResponse and CreateRemediationResponse take every
        /// value from the assessment result instead.
        /// </summary>
        public bool MissingRemediationResult
        {
            get
            {
                return RemediationResult == null;
            }
        }

        /// <summary>
        /// Builds the remediation request from the assessment result and stores it in
        /// RemediationRequest as well as returning it; several requested items are changed in place
        /// along the way.
        /// </summary>
        public DeviceRequest BuildRemediationRequest()
        {
            var newConfigs = new List<ConfigItem>();
            var dependents = new List<string>();
            // The new request reuses the assessment request's device identifier, so the
            // remediation goes to the same device.
            RemediationRequest = new DeviceRequest()
            {
                DeviceIdentifier = AssessemtRequest.DeviceIdentifier,
                Operation = WorkType.Remediation.ToString()
            };


            // With no assessed items, only the set-only items below can end up in the request.
            if (AssessmentResult?.ConfigItems != null && AssessmentResult.ConfigItems.Count() > 0)
            {
                foreach (var responseConfig in AssessmentResult.ConfigItems)
                {
                    var readOnly = false;
                    // Verify items are flagged together with password items here, so both take the
                    // same path through SetAssessmentState.
                    var isPasswordItem = (AssessemtRequest.PasswordItems != null &&
                        AssessemtRequest.PasswordItems.Contains(responseConfig.Name, StringComparer.OrdinalIgnoreCase)) ||
                        (AssessemtRequest.VerifyConfigItems != null &&
                        AssessemtRequest.VerifyConfigItems.Contains(responseConfig.Name, StringComparer.OrdinalIgnoreCase));
                    // The name match is case-sensitive here, unlike the password and verify
                    // lookups above.
                    var requestConfig = AssessemtRequest.ConfigItems.FirstOrDefault(c => c.Name == responseConfig.Name);
                    // A result item with no requested counterpart is logged and skipped, so it is
                    // never remediated.
                    if (requestConfig == null)
                    {
                        string requestId = string.Format(CultureInfo.InvariantCulture, "Could not find matching request configuration for device id {0} and config item {1}", AssessemtRequest.DeviceIdentifier?.DeviceIdentity?.DeviceId?.ToString(CultureInfo.InvariantCulture), responseConfig.Name);
                        Tracer.ErrorMsg(requestId);
                        continue;
                    }
                    if (requestConfig.ConfigItemType != null && requestConfig.ConfigItemType.Equals(ConfigItemType.RO.ToString()))
                    {
                        readOnly = true;
                    }
                    // Overwrites the requested item's dependent list with the subset the
                    // assessment result supports; the dependents added further down come from this
                    // filtered list.
                    requestConfig.DependentConfigItems = AssessmentResult.DependantsSupported(requestConfig.DependentConfigItems);
                    var dependantErrors = AssessmentResult.DependantsWithErrors(requestConfig.DependentConfigItems);
                    var assessmentState = responseConfig.SetAssessmentState(requestConfig, dependantErrors, readOnly, isPasswordItem);
                    // The state computed from the result, the dependents in error, the read-only
                    // flag and the password flag decides whether this item is remediated at all.
                    if (assessmentState.ProceedWithRemediatiton())
                    {
                        if (requestConfig.Name.Equals("CertDeviceIdentityUsage"))
                        {
                            // For this item the value sent is the selectorValue parameter rather
                            // than the requested value, and the requested item itself is changed.
                            requestConfig.Value = requestConfig.Parameters.FirstOrDefault(param => param.Key.Equals("selectorValue")).Value;
                        }
                        ConfigItem remediateConfigItem = null;
                        // A mapped item is not sent itself; for a map entry A to B, a failing
                        // assessment of A puts requested item B into the request instead.
                        if (AssessemtRequest.AssessAndRemediateConfigItemMap != null && AssessemtRequest.AssessAndRemediateConfigItemMap.ContainsKey(requestConfig.Name))
                        {
                            var dependantName = AssessemtRequest.AssessAndRemediateConfigItemMap[requestConfig.Name];
                            remediateConfigItem = AssessemtRequest.ConfigItems.FirstOrDefault(i => i.Name == dependantName);
                        }
                        else if (AssessemtRequest.GetOnlyConfigItems == null || !AssessemtRequest.GetOnlyConfigItems.Contains(requestConfig.Name))
                        {
                            remediateConfigItem = requestConfig;
                        }
                        
                        if (remediateConfigItem != null)
                        {
                            newConfigs.Add(remediateConfigItem.ToRemediateConfigItem());
                            if (remediateConfigItem.DependentConfigItems != null && remediateConfigItem.DependentConfigItems.Count() > 0)
                            {
                                dependents.AddRange(remediateConfigItem.DependentConfigItems);
                            }
                        }
                    }
                }
                //Add any dependent items that are not in the newConfigs.
                var missing = dependents.Where(name => !newConfigs.Select(s => s.Name).Contains(name)).ToList();
                // Each dependent not already chosen is added by name from the requested items; for
                // example, if X depends on Y and Z and Y is already chosen, only Z is added.
                foreach (var name in missing)
                {
                    var dependentConfigItem = AssessemtRequest.ConfigItems.FirstOrDefault(c => c.Name == name);
                    if (dependentConfigItem != null)
                    {
                        newConfigs.Add(dependentConfigItem.ToRemediateConfigItem());
                    }
                }
            }

            //Add the remediation only configitem
            if (AssessemtRequest.SetOnlyConfigItems != null && AssessemtRequest.SetOnlyConfigItems.Count() > 0)
            {
                // A set-only item is added unless it is already in the list or is the target of a
                // map entry, since mapped targets go in only when their source item needs
                // remediation.
                var setOnlyConfigItems = AssessemtRequest.ConfigItems.Where(i => AssessemtRequest.SetOnlyConfigItems.Contains(i.Name) && !(newConfigs.Select(j => j.Name).Contains(i.Name)) && (AssessemtRequest.AssessAndRemediateConfigItemMap == null || !AssessemtRequest.AssessAndRemediateConfigItemMap.ContainsValue(i.Name)));

                foreach (var setOnlyConfigItem in setOnlyConfigItems)
                {
                    newConfigs.Add(setOnlyConfigItem.ToRemediateConfigItem());
                }
            }

            // Can be an empty list when nothing needs remediation and there are no set-only items.
            RemediationRequest.ConfigItems = newConfigs;

            return RemediationRequest;
        }

        /// <summary>
        /// Produces one response entry per requested item, in request order, taking values from the
        /// remediation result where it has them and from the assessment result otherwise.
        /// </summary>
        public ARResponse BuildAssessAndRemediationResponse(Boolean performRemediation)
        {
            Response = new ARResponse();
            var devResponse = CreateRemediationResponse();
            if (RemediationResult?.ConfigItems != null)
            {
                foreach (var r in RemediationResult.ConfigItems)
                {
                    // Remediation items get their snapped state set before they are copied into
                    // the entries below.
                    r.SetSnappedRemediationState();
                }
            }
            var configItems = new List<ARConfigItemResponse>();
            foreach (var requestConfig in AssessemtRequest.ConfigItems)
            {
                ConfigItemResponse assessmentConfig = null;
                ConfigItemResponse responseConfig = null;
                var showPreviousValue = false;
                var assessmentState = true;

                // These four flags come only from the name lists in the request; the password and
                // verify checks ignore case, the other two do not.
                var isReadOnlyConfigItem = AssessemtRequest.GetOnlyConfigItems != null
                && AssessemtRequest.GetOnlyConfigItems.Contains(requestConfig.Name);

                var isWriteOnlyConfigItem = AssessemtRequest.SetOnlyConfigItems != null
                && AssessemtRequest.SetOnlyConfigItems.Contains(requestConfig.Name);

                var isPasswordItem = AssessemtRequest.PasswordItems != null
                    && AssessemtRequest.PasswordItems.Contains(requestConfig.Name, StringComparer.OrdinalIgnoreCase);

                var isVerifyConfigItem = AssessemtRequest.VerifyConfigItems != null
                && AssessemtRequest.VerifyConfigItems.Contains(requestConfig.Name, StringComparer.OrdinalIgnoreCase);
                if (isReadOnlyConfigItem)
                {
                    // A get-only item is never remediated, so its assessment item serves as both
                    // the reported value and the assessment state.
                    var config = AssessmentResult.ConfigItems.FirstOrDefault(c => c.Name == requestConfig.Name);
                    responseConfig = config;
                    assessmentConfig = config;

                }
                else if (isWriteOnlyConfigItem)
                {
                    // Without a remediation run, a write-only item has no result anywhere, so a
                    // placeholder entry with Unknown status and AssessmentNotPerformed reasons is
                    // added instead.
                    if (!performRemediation)
                    {
                        var arConfigItem = new ARConfigItemResponse()
                        {
                            Name = requestConfig.Name,
                            Diagnostic = new ConfigItemResultDiagnostic()
                            {
                                EapResultReason = McoTranslation.Message.McoResultReason.Unknown.ToString(),
                                EapResultCode = McoTranslation.Message.McoResultCode.Unknown.ToString(),
                            },
                            State = new State()
                            {
                                Reason = ConfigItemResultReason.AssessmentNotPerformed.ToString(),
                                Result = ConfigItemResultStatus.Unknown.ToString()
                            },
                            ValueType = requestConfig.ValueType,
                            Operation = requestConfig.Operation,
                            ComplianceDetails = new ComplianceDetails
                            {
                                AssessmentState = new State()
                                {
                                    Reason = ConfigItemResultReason.AssessmentNotPerformed.ToString(),
                                    Result = ConfigItemResultStatus.Unknown.ToString()
                                },
                                ComplianceStatus = ComplianceStatus.AssessmentNotPerformed.ToString()
                            }
                        };
                        arConfigItem.ComplianceDetails.AssessmentState.ResultDetails.Add("AssessmentNotPerformed", "Writeonly ConfigItem");
                        configItems.Add(arConfigItem);
                        continue;
                    }
                    else
                    {
                        // Clearing the flag leaves AssessmentState null in the entry, and the
                        // write-only branch further down then fills it in.
                        assessmentState = false;
                        responseConfig = RemediationResult?.ConfigItems?.FirstOrDefault(c => c.Name == requestConfig.Name);
                    }
                }
                else
                {
                    if (RemediationResult != null)
                    {
                        assessmentConfig = AssessmentResult.ConfigItems.FirstOrDefault(c => c.Name == requestConfig.Name);
                        // The lookup matches on the assessment item's name, so a requested item
                        // missing from the assessment result finds no remediation item here
                        // either.
                        var remediationResult = RemediationResult.ConfigItems?.FirstOrDefault(i => i.Name == assessmentConfig?.Name);
                        responseConfig = remediationResult ?? assessmentConfig;
                        // The previous value is shown only when the item was actually remediated;
                        // otherwise the assessment item is reported alone.
                        showPreviousValue = remediationResult != null;
                    }
                    else
                    {
                        var responseConfigItems = AssessmentResult.ConfigItems.FirstOrDefault(c => c.Name == requestConfig.Name);
                        responseConfig = responseConfigItems;
                        assessmentConfig = responseConfigItems;
                    }
                }
                // For an item assessed as 5 and remediated to 10, Value is 10, PreviousValue is 5
                // and RemediationState is the remediation item's state.
                var arConfigItem1 = new ARConfigItemResponse()
                {
                    Name = responseConfig.Name,
                    Diagnostic = responseConfig.Diagnostic,
                    State = responseConfig.State,
                    Value = responseConfig.Value,
                    ValueType = responseConfig.ValueType,
                    Operation = responseConfig.Operation,
                    ComplianceDetails = new ComplianceDetails
                    {
                        AssessmentState = assessmentState ? assessmentConfig.State : null,
                        RemediationState = showPreviousValue ? responseConfig.State : null,
                        ComplianceStatus = responseConfig.AssessComplianceStatus(requestConfig, isPasswordItem, isVerifyConfigItem),
                        PreviousValue = assessmentState && showPreviousValue ? assessmentConfig.Value : null
                    }
                };
                // The note about skipped remediation is added only when a remediation request was
                // built, meaning a remediation round took place.
                if (isReadOnlyConfigItem && RemediationRequest != null)
                {
                    arConfigItem1.ComplianceDetails.AssessmentState.ResultDetails.Add("RemediationNotPerformed", "Readonly configItem");
                }

                if (isWriteOnlyConfigItem)
                {
                    // A write-only item that was remediated has no assessment state, so one is
                    // created with the RemediationOnlyConfigItemSnapped reason before the note is
                    // attached.
                    if (arConfigItem1.ComplianceDetails.AssessmentState == null)
                    {
                        arConfigItem1.ComplianceDetails.AssessmentState = new State()
                        {
                            Reason = ConfigItemResultReason.RemediationOnlyConfigItemSnapped.ToString()
                        };
                    }
                    arConfigItem1.ComplianceDetails.AssessmentState.ResultDetails.Add("AssessmentNotPerformed", "Writeonly ConfigItem");
                }
                configItems.Add(arConfigItem1);
            }
            // Device-level state, identifier and metrics come from CreateRemediationResponse, and
            // the entries built here are attached to them.
            devResponse.ConfigItems = configItems;
            Response.DevResponse = devResponse;
            return Response;
        }

        /// <summary>
        /// Returns a copy of the request without its set-only items; with items A, B and C where C
        /// is set-only, the copy holds A and B.
        /// </summary>
        public DeviceRequest GetAssessmentDeviceRequest()
        {
            var deviceRequest = AssessemtRequest.Clone();

            if (AssessemtRequest.SetOnlyConfigItems != null)
            {
                if (deviceRequest.ConfigItems.Count(i => !AssessemtRequest.SetOnlyConfigItems.Contains(i.Name)) > 0)
                {
                    deviceRequest.ConfigItems = deviceRequest.ConfigItems.Where(i => !AssessemtRequest.SetOnlyConfigItems.Contains(i.Name));
                }
                else
                {
                    // When every item is set-only the copy carries null rather than an empty list.
                    deviceRequest.ConfigItems = null;
                }
            }

            return deviceRequest.ToDeviceRequest();
        }

        /// <summary>
        /// Each device-level field comes from the remediation result when one exists and from the
        /// assessment result when it does not.
        /// </summary>
        private ARDeviceResponse CreateRemediationResponse()
        {
            var response = new ARDeviceResponse()
            {
                State = RemediationResult == null ? AssessmentResult.State : RemediationResult.State,
                DeviceIdentifier = RemediationResult == null ? AssessmentResult.DeviceIdentifier : RemediationResult.DeviceIdentifier,
                PerformanceMetrics = RemediationResult == null ? AssessmentResult.PerformanceMetrics : RemediationResult.PerformanceMetrics
            };

            return response;
        }

    }
}
