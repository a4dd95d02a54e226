/*
 * Turns a device's reply to an MCO request into a ResolvedDeviceResponse.
 * CreateResolvedDeviceResult passes the reply to SetDeviceStateFromConfigItemState, which converts
 * each config item result into a DeviceItemResponse. CreateResolvedDeviceResponse then rolls those
 * items up into one device-level status and reason. An item's state comes from its own code and
 * reason, except for the Success/ValueNotPresent pair, which takes the device-level code and
 * reason, and names in HyphenatedConfigItemsList reporting NotSupportedByModel are rewritten to
 * Success/NotSupported. Item values are unpacked recursively by ParseMcoValue, and failed items'
 * reasons are mapped to device reasons so the roll-up can report either one cause or
 * FailedDeviceMultipleReasons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using DeviceResultReason = IXVEVO.Ralvidor.Common.Plugins.DeviceResultReason;
using ConfigItemResponse = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItemResponse;

// ReSharper disable PossibleMultipleEnumeration

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Holds no mutable state of its own; the only fields are the read-only name list and the
    /// tracer, and the name list is only read by these methods.
    /// </summary>
    public static class ConvertDeviceResponse
    {
        /// <summary>
        /// Reads the device id back from the reply's CorrelationData, which must hold a plain
        /// integer; for example "42" gives DeviceId(42). Null or empty data is logged at info level
        /// and yields null, while text int.TryParse rejects, such as "abc" or a number beyond int
        /// range, yields null with no log, so callers must handle null.
        /// </summary>
        public static Common.Plugins.DeviceId GetDeviceId(IMcoDeviceResponse mcoDeviceResponse)
        {
            Guard.ArgumentNotNull(mcoDeviceResponse, "mcoDeviceResponse");
            if (string.IsNullOrEmpty(mcoDeviceResponse.CorrelationData))
            {
                Tracer.InfoMsg("Expected a DeviceId in the Cookie");
                return null;
            }

            int deviceId;
            return int.TryParse(mcoDeviceResponse.CorrelationData, out deviceId) ? new Common.Plugins.DeviceId(deviceId) : null;
        }

        /// <summary>
        /// Entry point: after the null check and a debug trace of the device result code, all the
        /// work is done by SetDeviceStateFromConfigItemState, so the result carries a rolled-up
        /// DeviceResultState and one DeviceItemResponse per config item in the reply.
        /// </summary>
        public static ResolvedDeviceResponse CreateResolvedDeviceResult(IMcoDeviceResponse mcoDeviceResponse)
        {
            Guard.ArgumentNotNull(mcoDeviceResponse, "mcoDeviceResponse");

            Tracer.DebugMsg("MCO device response status=" + mcoDeviceResponse.DeviceResultCode);
            return SetDeviceStateFromConfigItemState(mcoDeviceResponse);
        }

        /// <summary>
        /// Every result code other than DeviceSupported counts as failed.
        /// </summary>
        private static bool MelteRoDeviceResponseFailed(DeviceResultCode resultCode)
        {
            return !(resultCode == DeviceResultCode.DeviceSupported);
        }

        /// <summary>
        /// Names here are matched exactly and case-sensitively by List.Contains. For these items
        /// only, a NotSupportedByModel reason overrides whatever the item converter returned, so
        /// adding a name moves that item into the success count of the roll-up.
        /// </summary>
        private static readonly List<string> HyphenatedConfigItemsList = new List<string> { "EmailAuthenticationEnabled-Alerts", "EmailEnabled-Alerts", "EmailFromAddressReadOnlyEnabled-Alerts", "EmailMaxAttachmentSize-Alerts", "EmailPassword-Alerts", "EmailPort-Alerts", "EmailPort-DigitalSend", "EmailServer-Alerts", "EmailServerCertificateValidationEnabled-Alerts", "EmailServerUseSSLEnabled-Alerts", "EmailUsername-Alerts", "LdapAttributeDisplayName-Authentication", "LdapAttributeEmail-Authentication", "LdapAttributeUsernameMatch-Authentication", "LdapBindMethod-Authentication", "LdapBindPrefix-Authentication", "LdapBindRoot-Authentication", "LdapDeviceUserCredentialsEnabled-Authentication", "LdapPassword-Authentication", "LdapPort-Authentication", "LdapServer-Authentication", "LdapUsername-Authentication", "EmailUsername-DigitalSend", "EmailPassword-DigitalSend", "EmailServerCertificateValidationEnabled-DigitalSend", "LdapUsername-AddressBook", "WindowsDomain-AddressBook", "WindowsUsername-AddressBook", "EmailMaxAttachmentSize-DigitalSend", "EmailDeviceUserCredentialsEnabled-Alerts", "EmailServer-DigitalSend", "EmailAuthenticationEnabled-DigitalSend", "EmailDeviceUserCredentialsEnabled-DigitalSend", "EmailServerUseSSLEnabled-DigitalSend" };
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("ConvertDeviceResponse", typeof(ConvertDeviceResponse));

        /// <summary>
        /// Sets the device state from the config item states of the GCO.
        /// </summary>
        /// <param name="deviceResponse">The response to the MCO message we sent to ECO.</param>
        /// <returns></returns>
        private static ResolvedDeviceResponse SetDeviceStateFromConfigItemState(IMcoDeviceResponse deviceResponse)
        {
            // Builds one DeviceItemResponse per entry in McoResponses, then hands the whole
            // collection to the roll-up. If McoResponses is null the collection stays empty, every
            // roll-up counter stays zero, and the result is Fail with FailedUnknown after an
            // unhandled-scenario warning.
            Tracer.DebugMsg("Setting the device state from the config item state.");
            var deviceItemResults = new Collection<DeviceItemResponse>();
            ResolvedDeviceResponse resolvedDeviceResponse;

            if (deviceResponse.McoResponses != null)
            {
                // Each entry's Key is the Mco holding the item's name, type and value; its Value
                // holds the result code, reason and ResultDetails.
                foreach (var configItemResult in deviceResponse.McoResponses)
                {
                    Tracer.VerboseMsg("Converting configitem=" + configItemResult.Key.Name);
                    ConfigItemResultState resultState;

                    // Note the test is Success with reason ValueNotPresent, not a failure code.
                    // In that case the item's own code and reason are not used; its state comes
                    // from the device-level result code and reason instead.
                    if (configItemResult.Value.ResultCode == McoResultCode.Success && configItemResult.Value.ResultReason == McoResultReason.ValueNotPresent)
                    {
                        // If the result code is a failure, but the reason is NO_RESULTS, we must have received a spurious MessageServices irregularity.
                        // We want to ignore these due to a firmware regression introduced in HBP 2.7.x. This regression was fixed in the HBP release scheduled for FW 7.7.40.
                        // In the meantime, ignore the failure since it's a MessageServices error.
                        var status = ConvertDeviceResult.ToOverallConfigItemResultStatus(deviceResponse.DeviceResultCode);
                        var reason = ConvertDeviceResult.ToOverallConfigItemResultReason(deviceResponse.DeviceResultCode, deviceResponse.DeviceResultReason);
                        // Both status and reason come from the device-level values, so every item
                        // in this state within one reply gets the same status and reason, and
                        // Diagnostic is left at its default.
                        resultState = new ConfigItemResultState
                        {
                            Reason = reason,
                            Status = status
                        };
                    }
                    else
                    {
                        // Every other code and reason pair goes through
                        // ConvertConfigItemResultState, whose result also supplies the Diagnostic
                        // copied into the item below.
                        resultState = ConvertConfigItemResultState.ToConfigItemResultState(configItemResult.Value.ResultCode,
                            configItemResult.Value.ResultReason);
                    }

                    // Only names in HyphenatedConfigItemsList get this handling, and only when the
                    // reason is NotSupportedByModel. Any other item with that reason keeps
                    // whatever ConvertConfigItemResultState produced.
                    if (HyphenatedConfigItemsList.Contains(configItemResult.Key.Name))
                    {
                        // The reason tested is the item's raw McoResultReason, not resultState, so
                        // an item taken through the ValueNotPresent branch above never matches
                        // here.
                        if (McoResultReason.NotSupportedByModel.Equals(configItemResult.Value.ResultReason))
                        {
                            resultState.Status = ConfigItemResultStatus.Success;
                            resultState.Reason = ConfigItemResultReason.NotSupported;
                            // This clears the ResultDetails held in the caller's deviceResponse,
                            // and it runs before the details are attached below, so these items
                            // are reported with empty details.
                            deviceResponse.McoResponses[configItemResult.Key].ResultDetails.Clear();
                        }
                    }

                    // The top-level ValueType is the Mco's Type name, whereas nested values built
                    // by ParseMcoValue take theirs from the ValueType capability in metadata.
                    var deviceItem = new DeviceItemResponse
                    {
                        Name = configItemResult.Key.Name,
                        Reason = resultState.Reason,
                        Status = resultState.Status,
                        Value = ParseMcoValue(configItemResult.Key),
                        ValueType = configItemResult.Key.Type.ToString(),
                        Diagnostic = resultState.Diagnostic
                    };
                    // Attaches the item's ResultDetails to the new item's Details, after any
                    // clearing done above.
                    deviceItem.Details.Add(deviceResponse.McoResponses[configItemResult.Key].ResultDetails);

                    deviceItemResults.Add(deviceItem);

                    // Only InternalError reasons get a per-item warning; GetDeviceId parses the
                    // correlation data again for each such item, and a null id simply prints as
                    // empty in the message.
                    if (resultState.Reason == ConfigItemResultReason.InternalError)
                    {
                        TraceInternalError(GetDeviceId(deviceResponse), deviceItem);
                    }
                }
            }

            resolvedDeviceResponse = CreateResolvedDeviceResponse(deviceResponse, deviceItemResults);


            return resolvedDeviceResponse;
        }

        /// <summary>
        /// The device-level state comes only from the roll-up of item statuses, never directly from
        /// deviceResponse.DeviceResultCode, while the reply's own Details are appended to that
        /// state's Details.
        /// </summary>
        private static ResolvedDeviceResponse CreateResolvedDeviceResponse(IMcoDeviceResponse deviceResponse, Collection<DeviceItemResponse> deviceItemResponses)
        {
            var resolvedDeviceResponse = new ResolvedDeviceResponse
            {
                DeviceResultState = GetRolledUpDeviceResultFromConfigItems(deviceItemResponses)
            };

            resolvedDeviceResponse.DeviceResultState.Details.Add(deviceResponse.Details);

            // Items are copied in the order they were built, which follows the enumeration order
            // of McoResponses.
            foreach (var deviceItemResponse in deviceItemResponses)
            {
                resolvedDeviceResponse.DeviceItemResponses.Add(deviceItemResponse);
            }


            return resolvedDeviceResponse;
        }


        /// <summary>
        /// In this approach, the statuses of individual config items are analyzed, similar to a roll-up.
        /// </summary>
        /// <param name="deviceItemResponses"></param>
        /// <returns></returns>
        private static DeviceResultState GetRolledUpDeviceResultFromConfigItems(IEnumerable<DeviceItemResponse> deviceItemResponses)
        {
            // Three buckets are counted: Success, Fail, and RetryRequired together with
            // NotSupported; any other status is only logged and counted nowhere.
            var successCount = 0;
            var failCount = 0;
            var notSupportedCount = 0;
            // Holds distinct device-level reasons of failed items, so two item reasons that map to
            // the same device reason, such as AuthenticationFailure and DeviceLocked, count once.
            var failReasons = new List<DeviceResultReason>();
            // This default is what is returned for null input and for the one count pattern the
            // branches below leave unhandled.
            var deviceResultState = new DeviceResultState { Status = DeviceResultStatus.Fail, Reason = DeviceResultReason.FailedUnknown };

            // Null input keeps the Fail/FailedUnknown default without enumerating anything.
            if (deviceItemResponses == null)
            {
                Tracer.WarningMsg("Rolling up config item results - null deviceItemResponses");
                return deviceResultState;
            }

            foreach (var deviceItemResponse in deviceItemResponses)
            {
                switch (deviceItemResponse.Status)
                {
                    case ConfigItemResultStatus.Success:
                        successCount++;
                        break;

                    case ConfigItemResultStatus.Fail:
                        failCount++;

                        // add the reason to the list if it isn't there already
                        var deviceReason = GetDeviceReasonFromConfigItemReason(deviceItemResponse.Reason);

                        // Keeping the list distinct makes its Count reflect different causes
                        // rather than the number of failed items.
                        if (!failReasons.Contains(deviceReason))
                            failReasons.Add(deviceReason);

                        break;

                    // RetryRequired shares the NotSupported bucket, so a reply whose items are all
                    // RetryRequired rolls up to NotSupported/NotSupportedWithConfiguration rather
                    // than to a failure.
                    case ConfigItemResultStatus.RetryRequired:
                    case ConfigItemResultStatus.NotSupported:
                        notSupportedCount++;
                        break;

                    default:
                        Tracer.WarningMsg("Rolling up config item results - Unexpected status=" + deviceItemResponse.Status + " reason=" + deviceItemResponse.Reason + " configItem=" + deviceItemResponse.Name);
                        break;
                }
            }

            Tracer.DebugMsg("For {0} deviceItemResponses, have {1} successes and {2} failures", null, deviceItemResponses.Count(), successCount, failCount);

            // Branches are tested in order. Success wins whenever nothing failed, even with
            // not-supported items present: 3 successes, 0 failures and 2 not supported give
            // Success/SuccessfulDevice.
            if (successCount > 0 && failCount == 0)
            {
                deviceResultState.Status = DeviceResultStatus.Success;
                deviceResultState.Reason = DeviceResultReason.SuccessfulDevice;

            }
            else if (failCount > 0 && successCount == 0)
            {
                // Not-supported items do not affect this branch. Example: two failed items with
                // InvalidValue and InvalidValueRange leave two entries in failReasons and give
                // FailedDeviceMultipleReasons, while two with InvalidValue give
                // FailedInvalidValue.
                deviceResultState.Status = DeviceResultStatus.Fail;

                // If all config item failure reasons are the same,
                // the device reason is that, otherwise the reason is FailedDeviceMultipleReasons

                if (failReasons.Count == 1)
                    deviceResultState.Reason = failReasons[0];
                else
                    deviceResultState.Reason = DeviceResultReason.FailedDeviceMultipleReasons;
            }
            else if (successCount > 0 && failCount > 0)
            {
                // Mixed results always report FailedDeviceMultipleReasons, even when all failed
                // items share one reason; for example 4 successes and 1 InvalidValue failure give
                // PartialSuccess with FailedDeviceMultipleReasons.
                deviceResultState.Status = DeviceResultStatus.PartialSuccess;
                deviceResultState.Reason = DeviceResultReason.FailedDeviceMultipleReasons;
            }
            else if (notSupportedCount > 0 && successCount == 0 && failCount == 0)
            {
                // Reached only when every counted item was NotSupported or RetryRequired.
                deviceResultState.Status = DeviceResultStatus.NotSupported;
                deviceResultState.Reason = DeviceResultReason.NotSupportedWithConfiguration;
            }
            else
            {
                // Only reached when all three counters are zero, that is for an empty list or one
                // whose statuses the switch did not count, and the Fail/FailedUnknown default is
                // kept.
                Tracer.WarningMsg(
                    "Rolling up config item results - Unhandled scenario " +
                    "successCount=" + successCount +
                    " failCount=" + failCount +
                    " notSupportedCount=" + notSupportedCount +
                    " totalCount=" + deviceItemResponses.Count());
            }

            return deviceResultState;
        }

        /// <summary>
        /// Recursively turns an Mco's value into plain objects. Nested Mco lists become
        /// ConfigItemResponse objects whose Value is parsed the same way, so any depth of nesting
        /// is unpacked; Collection&lt;List&lt;Mco&gt;&gt; yields a sequence holding one
        /// List&lt;ConfigItemResponse&gt; per inner list.
        /// </summary>
        private static object ParseMcoValue(Mco mco)
        {
            if (mco.Value == null)
                return null;

            // The outer query expression here and the Collection<Mco> projection below are
            // deferred LINQ sequences, evaluated when the result is enumerated rather than when
            // this method returns.
            if (mco.Value is Collection<List<Mco>>)
                return from m in ((Collection<List<Mco>>)mco.Value) select m.Select(x => new ConfigItemResponse() { Name = x.Name, Value = ParseMcoValue(x), ValueType = GetMcoValueType(x) }).ToList();
            if (mco.Value is List<Mco>)
                return ((List<Mco>)mco.Value).Select(m => new ConfigItemResponse() { Name = m.Name, Value = ParseMcoValue(m), ValueType = GetMcoValueType(m) }).ToList();
            if (mco.Value is Collection<Mco>)
                return ((Collection<Mco>)mco.Value).Select(m => new ConfigItemResponse() { Name = m.Name, Value = ParseMcoValue(m), ValueType = GetMcoValueType(m) });

            // Any other non-null value, including collections of other element types, is returned
            // unchanged.
            return mco.Value;
        }

        /// <summary>
        /// Returns the text of the ValueType capability from the Mco's metadata, or "unknown" when
        /// the metadata, its Capabilities or that key is absent.
        /// </summary>
        private static string GetMcoValueType(Mco m)
        {
            if (m.Metadata?.Capabilities != null)
            {
                object valueType;
                return !m.Metadata.Capabilities.TryGetValue("ValueType", out valueType) ? "unknown" : valueType.ToString();
            }
            return "unknown";
        }

        /// <summary>
        /// Warning-level log naming the device id, item name, reason and status of an item whose
        /// reason is InternalError.
        /// </summary>
        private static void TraceInternalError(Common.Plugins.DeviceId deviceId, DeviceItemResponse deviceItem)
        {
            Tracer.WarningMsg("InternalError on device=" + deviceId + " configItem=" + deviceItem.Name + " failed with reason=" + deviceItem.Reason + " and status=" + deviceItem.Status);
        }

        /// <summary>
        /// Maps a failed item's reason to the device-level reason the roll-up collects. Most cases
        /// are one-to-one; AuthenticationFailure and DeviceLocked both become
        /// FailedDeviceAuthentication, and a reason with no case is logged and becomes
        /// FailedUnknown, so a new ConfigItemResultReason needs a case here to keep its own
        /// meaning.
        /// </summary>
        private static DeviceResultReason GetDeviceReasonFromConfigItemReason(ConfigItemResultReason ciReason)
        {
            switch (ciReason)
            {
                case ConfigItemResultReason.AuthenticationFailure:
                case ConfigItemResultReason.DeviceLocked:
                    return DeviceResultReason.FailedDeviceAuthentication;

                case ConfigItemResultReason.UnableToWrite:
                    return DeviceResultReason.FailedUnableToWrite;

                case ConfigItemResultReason.UnableToApply:
                    return DeviceResultReason.FailedUnableToApply;

                case ConfigItemResultReason.InvalidValue:
                    return DeviceResultReason.FailedInvalidValue;

                case ConfigItemResultReason.InvalidValueRange:
                    return DeviceResultReason.FailedInvalidValueRange;

                case ConfigItemResultReason.NotFound:
                    return DeviceResultReason.FailedNotFound;

                case ConfigItemResultReason.ConfigCannotBeRead:
                    return DeviceResultReason.FailedUnableToRead;

                case ConfigItemResultReason.MissingRequiredInformation:
                    return DeviceResultReason.MissingRequiredInformation;

                case ConfigItemResultReason.InvalidPortOrSocket:
                    return DeviceResultReason.FailedInvalidPortOrSocket;

                case ConfigItemResultReason.InvalidPath:
                    return DeviceResultReason.FailedInvalidPath;

                case ConfigItemResultReason.InvalidStringLength:
                    return DeviceResultReason.FailedInvalidStringLength;

                case ConfigItemResultReason.InvalidHostname:
                    return DeviceResultReason.FailedInvalidHostName;

                case ConfigItemResultReason.UnsupportedFile:
                    return DeviceResultReason.FailedUnsupportedFile;

                case ConfigItemResultReason.InvalidFile:
                    return DeviceResultReason.FailedInvalidFile;

                case ConfigItemResultReason.InvalidMetaData:
                    return DeviceResultReason.FailedInvalidMetaData;

                case ConfigItemResultReason.BasicMessagingFailure:
                    return DeviceResultReason.FailedBasicMessagingFailure;

                case ConfigItemResultReason.CredentialsNotApplied:
                    return DeviceResultReason.FailedDeviceCredentialsNotApplied;

                case ConfigItemResultReason.HostNotFound:
                    return DeviceResultReason.FailedHostNotFound;

                case ConfigItemResultReason.InvalidProxyPort:
                    return DeviceResultReason.FailedInvalidProxyPort;

                case ConfigItemResultReason.InvalidQuery:
                    return DeviceResultReason.FailedInvalidQuery;

                case ConfigItemResultReason.InvalidProxyUsername:
                    return DeviceResultReason.FailedInvalidProxyUserName;

                case ConfigItemResultReason.InvalidProxyPassword:
                    return DeviceResultReason.FailedInvalidProxyPassword;

                case ConfigItemResultReason.InvalidProxyServer:
                    return DeviceResultReason.FailedInvalidProxyServer;

                case ConfigItemResultReason.InvalidProxyExceptionServer:
                    return DeviceResultReason.FailedInvalidProxyExceptionServer;

                case ConfigItemResultReason.InvalidUsername:
                    return DeviceResultReason.FailedInvalidUserName;

                case ConfigItemResultReason.DomainNameTooLarge:
                    return DeviceResultReason.FailedDomainNameTooLarge;

                case ConfigItemResultReason.DomainNameTooSmall:
                    return DeviceResultReason.FailedDomainNameTooSmall;

                case ConfigItemResultReason.ResourceFileHashFailure:
                    return DeviceResultReason.FailedInvalidResourceFileHash;

                case ConfigItemResultReason.FirmwareFileHostFileModelFailure:
                    return DeviceResultReason.FailedInvalidFirmwareHostPair;
                case ConfigItemResultReason.SshKeyUnreadable:
                    return DeviceResultReason.FailedDeviceSshKeyUnreadable;
                case ConfigItemResultReason.LdapBindFailureTlsCertificateOrChain:
                    return DeviceResultReason.FailedLdapCertificateOrChain;
                case ConfigItemResultReason.LdapBindFailureDeviceCredentials:
                    return DeviceResultReason.FailedLdapDeviceCredentials;
                case ConfigItemResultReason.DeviceOxpdTimedOut:
                    return DeviceResultReason.FailedDeviceOxpdTimedOut;
                case ConfigItemResultReason.FirmwareDowngradeNotSupported:
                    return DeviceResultReason.FailedDeviceFirmwareDowngradeNotSupported;
                // The LdapQuery reasons map to address-book device reasons, whereas the LdapBind
                // reasons above and below map to the plain Ldap device reasons.
                case ConfigItemResultReason.LdapQueryUsernameFailureTlsCertificateOrChain:
                    return DeviceResultReason.FailedAddressBookLdapCertificateOrChain;
                case ConfigItemResultReason.LdapQueryUsernameFailure:
                    return DeviceResultReason.FailedAddressBookLdapUsernamePassword;
                case ConfigItemResultReason.LdapQueryFailure:
                    return DeviceResultReason.FailedAddressBookLdapQuery;
                case ConfigItemResultReason.PbapTlsCertificateOrChainFailure:
                    return DeviceResultReason.FailedAddressBookPbapTlsFailure;
                case ConfigItemResultReason.ADDomainControllerNotReachable:
                    return DeviceResultReason.FailedAddressBookAdControllerNotReachable;
                case ConfigItemResultReason.ADDomainControllerCouldNotBeContacted:
                    return DeviceResultReason.FailedAddressBookAdDomainControllerCouldNotBeContacted;
                case ConfigItemResultReason.WebServicesFailure:
                    return DeviceResultReason.FailedAddressBookWebServicesFailure;
                case ConfigItemResultReason.PbapGeneralFailure:
                    return DeviceResultReason.FailedAddressBookPbapGeneralFailure;
                case ConfigItemResultReason.PbapInvalidQuery:
                    return DeviceResultReason.FailedAddressBookPbapInvalidQuery;
                case ConfigItemResultReason.PbapConnectionTimedOut:
                    return DeviceResultReason.FailedAddressBookPbapConnectionTimedOut;
                case ConfigItemResultReason.LdapBindFailureCouldNotContactServer:
                    return DeviceResultReason.FailedLdapBindCouldNotContactServer;
                case ConfigItemResultReason.LdapBindFailureConnectionTimedOut:
                    return DeviceResultReason.FailedLdapBindConnectionTimedOut;
                case ConfigItemResultReason.InvalidLocalSearchPath:
                    return DeviceResultReason.FailedLocalSearchPath;
                case ConfigItemResultReason.InvalidEmailSenderAddress:
                    return DeviceResultReason.FailedInvalidEmailSenderAddress;
                case ConfigItemResultReason.EmailFailureGeneral:
                    return DeviceResultReason.FailedEmailGeneral;
                case ConfigItemResultReason.EmailFailureUnableToEstablishCommunication:
                    return DeviceResultReason.FailedEmailUnableToEstablishCommunication;
                case ConfigItemResultReason.MIMEFailedInitialization:
                    return DeviceResultReason.FailedMimeInitialization;
                case ConfigItemResultReason.IllegalAccessInvalidUsernameOrPassword:
                    return DeviceResultReason.FailedIllegalAccessInvalidUsernameOrPassword;
                case ConfigItemResultReason.IllegalAccessCommunicationAuthenticationFailed:
                    return DeviceResultReason.FailedCommunicationAuthenticationFailed;
                case ConfigItemResultReason.AuthenticationHandlerFailedToUpdateStateOfRequest:
                    return DeviceResultReason.FailedAuthenticationHandlerFailedToUpdateStateOfRequest;
                case ConfigItemResultReason.ServiceHandlerErrorOnCheckFile:
                    return DeviceResultReason.FailedServiceHandlerErrorOnCheckFile;
                case ConfigItemResultReason.IncorrectFileExtension:
                    return DeviceResultReason.FailedIncorrectFileExtension;
                case ConfigItemResultReason.OfflineUnavailable:
                    return DeviceResultReason.FailedOfflineDeviceIsOffline;
                case ConfigItemResultReason.InvalidModelIDFile:
                    return DeviceResultReason.FailedInvalidModelIdFile;
                case ConfigItemResultReason.MissingModelIDFile:
                    return DeviceResultReason.FailedMissingModelIdFile;
                case ConfigItemResultReason.IO:
                    return DeviceResultReason.FailedIo;
                case ConfigItemResultReason.ResponseHashMissmatch:
                    return DeviceResultReason.FailedResponseMissmatch;
                case ConfigItemResultReason.RemoteConfigParseError:
                    return DeviceResultReason.FailedRemoteConfigParseError;
                case ConfigItemResultReason.InvalidFileContents:
                    return DeviceResultReason.FailedInvalidFileContents;
                case ConfigItemResultReason.DeviceNotSupported:
                    return DeviceResultReason.FailedDeviceNotSupported;
                case ConfigItemResultReason.LdapOperationsError:
                    return DeviceResultReason.FailedAddressLdapOperationsError;
                case ConfigItemResultReason.LdapTimeLimitExceeded:
                    return DeviceResultReason.FailedAddressLdapTimeLimitExceeded;
                // A failed item whose reason is InternalError, or any other reason without a case,
                // ends here; FailedUnknown then counts as one distinct reason in the roll-up.
                default:
                    Tracer.WarningMsg("GetDeviceReasonFromConfigItemReason - Unexpected or Unmapped config item reason=" + ciReason);
                    return DeviceResultReason.FailedUnknown;
            }
        }
    }
}
