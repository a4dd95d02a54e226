/*
 * Translates status/reason pairs between three families of result states (device, config item and
 * config object) through four static dictionaries keyed by Tuple pairs. Each static lookup does
 * one TryGetValue and traces the request. When the pair is missing, it writes a debug line and
 * returns null instead of throwing. The most-severe helpers reduce a non-empty collection to one
 * state and then reuse the single-state lookups. An instance only carries a device state plus one
 * overall config item or config object state, fixed by whichever constructor is used. The valid
 * device combinations are built once at type initialization from the device table's keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Common.Diagnostic;
using System.Collections.ObjectModel;
namespace IXVEVO.Ralvidor.Common.Plugins {
    /// <summary>
    /// Holds the state of policy result state.
    /// </summary>
    public class PolicyResultState {
        /// <summary>
        /// Shared by every static lookup below. VerboseMsg is used for the entry trace of the two
        /// GetConfigItemResultState methods, and DebugMsg is used for the GetDeviceResultState
        /// traces and for any pair that has no mapping. It is the first static field, so its
        /// initializer runs before the four tables and before BuildValidCombinations, and it is
        /// ready for use throughout type initialization.
        /// </summary>
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(PolicyResultState));

        /// <summary>
        /// Device-level status/reason pair supplied by either constructor and exposed unchanged
        /// through the DeviceResultState property. Nothing in this class checks it for null or
        /// checks that it agrees with the overall state stored beside it. If a caller passes a
        /// Success device state together with a Failed overall state, both are kept as given. Only
        /// the constructors assign it, so it does not change after construction.
        /// </summary>
        private DeviceResultState deviceResultState;
        /// <summary>
        /// Assigned only by the constructor that takes a ConfigItemResultState. When the
        /// ConfigObjectResultState constructor is used, this field keeps its default of null, so
        /// readers of OverallConfigItemResultState must expect null depending on how the instance
        /// was built. With the two constructors as written, at most one of this field and
        /// overallConfigObjectResultState is non-null.
        /// </summary>
        private ConfigItemResultState overallConfigItemResultState;
        /// <summary>
        /// Assigned only by the constructor that takes a ConfigObjectResultState, and otherwise
        /// left null. Together with overallConfigItemResultState it forms an either-or pair: a
        /// consumer can tell which kind of overall state an instance carries by checking which of
        /// the two properties is non-null, provided the caller did not pass null itself.
        /// </summary>
        private ConfigObjectResultState overallConfigObjectResultState;

        /// <summary>
        /// Mapping from deviceResultState to corresponding overallState
        /// We are using this mapping as we have to send overallConfigItemResultState also for the provider
        /// and it will match the behavior if we follow same mapping
        /// </summary>
        private static readonly Dictionary<Tuple<DeviceResultStatus, DeviceResultReason>, ConfigItemResultState> devResultStateToCiResultState =
            new Dictionary<Tuple<DeviceResultStatus, DeviceResultReason>, ConfigItemResultState>() {

                    //**********Canceled States Starts**********
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.UserCanceled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.UserCanceled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.InProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.UserCanceled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceCommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceIdentityMismatch),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceIdentityMismatch
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.NotEntitled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.NotEntitled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpV3CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpV3CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.HttpCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.HttpCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.InternalError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorBadRequestFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorBadRequestFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorInternalError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorInternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorInvalidResponseFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorInvalidResponseFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorNameResolutionFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorNameResolutionFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorUnavailable
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ConnectorNotEnabled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ConnectorNotEnabled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpHandlerTimeout),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpHandlerTimeout
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpHandlerBadRequestFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpHandlerBadRequestFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpV1V2ReadCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpV1V2WriteCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpV1V2WriteCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SetVerificationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SetVerificationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.SnmpV1V2ReadOnlyMode),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadOnlyMode
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.CollectedDataForwardFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.CollectedDataForwardFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.CollectedDataSaveFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.CollectedDataSaveFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.CredentialsInvalid),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.CredentialsInvalid
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceDeleted),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceDeleted
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.UnsupportedNetworkModel),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.UnsupportedNetworkModel
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.InvalidDeviceData),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.InvalidDeviceData
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.DeviceDateTimeNotInSync),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.DeviceDateTimeNotInSync
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.LicenseSigningFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.LicenseSigningFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.QueueServiceUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.QueueServiceUnavailable
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.NonHPCartridgeInstalled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.NonHPCartridgeInstalled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.CartridgeInBadState),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.CartridgeInBadState
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.UsedCartridgeInstalled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.UsedCartridgeInstalled
                        }
                    },

                    //**********Canceled States Ends**********

                    //**********Failed States Starts**********

                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceCommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.TimedOut),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.TimedOut
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceIdentityMismatch),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceIdentityMismatch
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NotEntitled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NotEntitled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV3CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV3CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.HttpCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.HttpCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.InternalError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.PolicyNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorBadRequestFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorBadRequestFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorInternalError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorInternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorInvalidResponseFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorInvalidResponseFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorNameResolutionFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorNameResolutionFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorUnavailable
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorNotEnabled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorNotEnabled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpHandlerTimeout),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpHandlerTimeout
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpHandlerBadRequestFormat),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpHandlerBadRequestFormat
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV1V2ReadCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV1V2WriteCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2WriteCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SetVerificationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SetVerificationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV1V2ReadOnlyMode),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadOnlyMode
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CollectedDataForwardFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CollectedDataForwardFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CollectedDataSaveFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CollectedDataSaveFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CredentialsInvalid),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CredentialsInvalid
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceDeleted),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceDeleted
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.UnsupportedNetworkModel),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.UnsupportedNetworkModel
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.InvalidDeviceData),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InvalidDeviceData
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceDateTimeNotInSync),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceDateTimeNotInSync
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.LicenseSigningFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.LicenseSigningFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.QueueServiceUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.QueueServiceUnavailable
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NonHPCartridgeInstalled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NonHPCartridgeInstalled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CartridgeInBadState),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CartridgeInBadState
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.UsedCartridgeInstalled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.UsedCartridgeInstalled
                        }
                    },
                    //**********Failed States Ends**********

                    //**********InProgress States Starts**********
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.InProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.SubmittedToConnectorQueue),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.LicenseSigningInProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    //**********InProgress States Ends**********

                    //**********NotSupported States Starts**********
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.DeviceNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.PolicyNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    //**********NotSupported States Ends**********
                    //**********PartialSupport State Starts**********
                     {
                        Tuple.Create(DeviceResultStatus.PartialSupport, DeviceResultReason.PartialSupport),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PartialSupport, DeviceResultReason.DeviceNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PartialSupport, DeviceResultReason.PolicyNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PartialSupport, DeviceResultReason.ConsumableDataNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.ConsumableDataNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PartialSupport, DeviceResultReason.UsageDataNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.UsageDataNotSupported
                        }
                    },
                    //**********PartialSupport  States Ends**********

                    //**********Pending State Starts**********
                     {
                        Tuple.Create(DeviceResultStatus.Pending, DeviceResultReason.Pending),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Pending,
                            Reason=ConfigItemResultReason.Pending
                        }
                    },
                    //**********Pending  States Ends**********

                    //**********PendingRetry States Starts**********

                    {
                        Tuple.Create(DeviceResultStatus.PendingRetry, DeviceResultReason.CollectedDataForwardFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.PendingRetry,
                            Reason=ConfigItemResultReason.CollectedDataForwardFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PendingRetry, DeviceResultReason.DeviceCommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.PendingRetry,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PendingRetry, DeviceResultReason.SnmpHandlerTimeout),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.PendingRetry,
                            Reason=ConfigItemResultReason.SnmpHandlerTimeout
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PendingRetry, DeviceResultReason.ConnectorUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.PendingRetry,
                            Reason=ConfigItemResultReason.ConnectorUnavailable
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.PendingRetry, DeviceResultReason.QueueServiceUnavailable),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.PendingRetry,
                            Reason=ConfigItemResultReason.QueueServiceUnavailable
                        }
                    },
                    //**********PendingRetry States Ends**********
                    //**********Success States Starts**********
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.Applied),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.Success),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.RemovedLicenseSuccessfully),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    //**********Success States Ends**********
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.NetworkError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.NetworkError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Canceled, DeviceResultReason.ProtocolError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.ProtocolError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NetworkError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NetworkError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ProtocolError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ProtocolError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NonHPCartridgeUsageExceedsLimit),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NonHPCartridgeUsageExceedsLimit
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.SubmittedToUsageService),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.LicenseApplied),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.SubmittedSignedPayloadToJAMC),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SubmissionToUsageServiceFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.InProgress, DeviceResultReason.SubmittedToOcvService),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SubmissionToOcvServiceFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.SuccessfulOcvCollection),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.OcvResultUnchanged),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.LicenseAlreadyPresent),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.OcvSubmissionNotRequired),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.InvalidSerialNumber),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DiscoveryBlobAbsent),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DiscoveryBlobAbsent
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SubmissionToQariServiceFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceIdentityUnverifiedCredentialError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceIdentityUnverifiedCredentialError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ValueNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ValueNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.LicenseSignatureSetFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.LicenseExpired),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.InvalidLicense),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.LicenseSetFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.LicenseDateMismatch),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceLicenseNotSupportedByFirmware),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NotSupportedByFirmware
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.AdminPasswordVerificationFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.AdminPasswordVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV1V2Disabled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2Disabled
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpReadVerificationFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpReadVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpReadWriteVerificationFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpReadWriteVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV3VerificationFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV3VerificationFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NonHPAuthorizedDealer),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NonHPAuthorizedDealer
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DownloadFirmwareFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DownloadFirmwareFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.RebootModeDeviceMonitorFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.RebootModeDeviceMonitorFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SendingFirmwareToDeviceFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SendingFirmwareToDeviceFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.UpgradeFirmwareDeviceMonitorFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.UpgradeFirmwareDeviceMonitorFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceNotFound),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InvalidValue
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.FirmwareUpgradeInProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.FirmwareUpgradeInProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ConnectorUpgradeInProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ConnectorUpgradeInProgress
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.MissingLicense),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.MissingLicense
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.FinishedWithErrors),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.FinishedWithErrors
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ItemNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ItemNotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.HostSnmpV3FipsComplianceFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.HostSnmpV3FipsComplianceFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.OperationDelayed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.OperationDelayed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.FinishedWithFirmwareMismatch),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.FinishedWithFirmwareMismatch
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceIdentificationFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceIdentificationFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Success, DeviceResultReason.Snapped),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Snapped
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DuplicateLocalizedValues),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DuplicateLocalizedValues
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.CommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.InvalidValue),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InvalidValue
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.NotAuthorized),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NotAuthorized
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.NotImplemented),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotImplemented
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.NotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.NotSupportedByFirmware),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupportedByFirmware
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.NotSupportedByModel),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupportedByModel
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.NotSupported, DeviceResultReason.OAuth),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.OAuth
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.SnmpV1V2CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.Unknown),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.Unknown
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.FirmwareVersionRetrievalFailed),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.FirmwareVersionRetrievalFailed
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.EnablePort9100Failure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.EnablePort9100Failure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.EnableRFUFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.EnableRFUFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.EnableDeviceRecoveryModeFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.EnableDeviceRecoveryModeFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.OAuthAuthenticationFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.OAuthAuthenticationFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.ResourceAccessError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ResourceAccessError
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceShutdownFailure),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceShutdownFailure
                        }
                    },
                    {
                        Tuple.Create(DeviceResultStatus.Failed, DeviceResultReason.DeviceCommunicationNotReestablished),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceCommunicationNotReestablished
                        }
                    }
            };

        /// <summary>
        /// Mapping from configitemresultstate to corresponding deviceState
        /// We are using this mapping as we have to send overallConfigItemResultState also for the provider
        /// and it will match the behavior if we follow same mapping
        /// </summary>
        private static readonly Dictionary<Tuple<ConfigItemResultStatus, ConfigItemResultReason>, DeviceResultState> ciStateToDevResStateMap =
                new Dictionary<Tuple<ConfigItemResultStatus, ConfigItemResultReason>, DeviceResultState>() {
                    //**********Pending States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.Pending, ConfigItemResultReason.Pending),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Pending,
                            Reason=DeviceResultReason.Pending
                        }
                    },
                    //**********Pending States Ends**********
                    //**********InProgress States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.InProgress, ConfigItemResultReason.InProgress),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.InProgress,
                            Reason=DeviceResultReason.InProgress
                        }
                    },
                    //**********InProgress States Ends**********

                    //**********Success States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.Success, ConfigItemResultReason.Applied),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Success,
                            Reason=DeviceResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Success, ConfigItemResultReason.Snapped),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Success,
                            Reason=DeviceResultReason.Snapped
                        }
                    },
                    //**********Success States Ends**********

                    //**********NotSupported States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.DeviceNotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.NotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.PartialSupport
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.ConsumableDataNotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.ConsumableDataNotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.UsageDataNotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.UsageDataNotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.OAuth),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.NotSupported,
                            Reason=DeviceResultReason.OAuth
                        }
                    },
                    //**********NotSupported States Ends**********
                    //**********Failed States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.TimedOut),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.TimedOut
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV3CredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV3CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.HttpCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.HttpCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NotEntitled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.NotEntitled
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceIdentityMismatch),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceIdentityMismatch
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CommunicationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceCommunicationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.InvalidValue),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.InternalError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InternalError
                        }
                    },
                    //**********Failed States Ends**********
                    //**********Failed States Starts**********
                    {
                        Tuple.Create(ConfigItemResultStatus.Canceled, ConfigItemResultReason.UserCanceled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Canceled,
                            Reason=DeviceResultReason.UserCanceled
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2ReadCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2ReadCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2WriteCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2WriteCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SetVerificationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SetVerificationError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2ReadOnlyMode),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2ReadOnlyMode
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CredentialsInvalid),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.CredentialsInvalid
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.UnsupportedNetworkModel),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.UnsupportedNetworkModel
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NotImplemented),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.PartialSupport
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DiscoveryBlobAbsent),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DiscoveryBlobAbsent
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceIdentityUnverifiedCredentialError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceIdentityUnverifiedCredentialError
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.InvalidSerialNumber),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InvalidSerialNumber
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.AdminPasswordVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.AdminPasswordVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2Disabled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2Disabled
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpReadVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpReadVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpReadWriteVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpReadWriteVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV3VerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV3VerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DuplicateLocalizedValues),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DuplicateLocalizedValues
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.OAuthAuthenticationFailure),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.OAuthAuthenticationFailure
                        }
                    },
                    {
                        Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.ResourceAccessError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.ResourceAccessError
                        }
                    },
                    //**********Failed States Ends**********
                };

        /// <summary>
        /// Mapping from ConfigObjectResultState to corresponding deviceState
        /// We are using this mapping as we have to send overallConfigItemResultState also for the provider
        /// and it will match the behavior if we follow same mapping
        /// </summary>
        private static readonly Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, DeviceResultState> coStateToDevResStateMap =
               new Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, DeviceResultState>() {
                    //**********Pending States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Pending, ConfigObjectResultReason.Pending),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Pending,
                            Reason=DeviceResultReason.Pending
                        }
                    },
                    //**********Pending States Ends**********

                    //**********InProgress States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.InProgress, ConfigObjectResultReason.InProgress),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.InProgress,
                            Reason=DeviceResultReason.InProgress
                        }
                    },
                    //**********InProgress States Ends**********

                    //**********Success States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Success, ConfigObjectResultReason.Applied),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Success,
                            Reason=DeviceResultReason.Applied
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Success, ConfigObjectResultReason.Snapped),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Success,
                            Reason=DeviceResultReason.Snapped
                        }
                    },
                    //**********Success States Ends**********

                    //**********NotSupported & PartialSupported States Starts**********

                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.DeviceNotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupported),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.PartialSupport
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.TimedOut),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.TimedOut
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3CredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV3CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.HttpCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.HttpCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NotEntitled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.NotEntitled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceIdentityMismatch),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceIdentityMismatch
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CommunicationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceCommunicationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidValue),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InternalError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InternalError
                        }
                    },
                    //**********NotSupported & PartialSupported States Ends**********
                    //**********Failed States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Canceled, ConfigObjectResultReason.UserCanceled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Canceled,
                            Reason=DeviceResultReason.UserCanceled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2ReadCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2WriteCredentialsNeeded),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2WriteCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SetVerificationError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SetVerificationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadOnlyMode),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2ReadOnlyMode
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CredentialsInvalid),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.CredentialsInvalid
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.UnsupportedNetworkModel),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.UnsupportedNetworkModel
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceDateTimeNotInSync),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                        Reason=DeviceResultReason.DeviceDateTimeNotInSync
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.LicenseSigningFailure),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.LicenseSigningFailure
                        }
                    },
                     {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupportedByFirmware),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.PartialSupport
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupportedByModel),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.PartialSupport,
                            Reason=DeviceResultReason.PartialSupport
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.OAuth),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.NotSupported,
                            Reason=DeviceResultReason.OAuth
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NetworkError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.NetworkError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ProtocolError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.ProtocolError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NonHPCartridgeUsageExceedsLimit),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.NonHPCartridgeUsageExceedsLimit
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DiscoveryBlobAbsent),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DiscoveryBlobAbsent
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceIdentityUnverifiedCredentialError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DeviceIdentityUnverifiedCredentialError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidSerialNumber),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.InvalidSerialNumber
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.AdminPasswordVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.AdminPasswordVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2Disabled),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV1V2Disabled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpReadVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadWriteVerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpReadWriteVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3VerificationFailed),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.SnmpV3VerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DuplicateLocalizedValues),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.DuplicateLocalizedValues
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.OAuthAuthenticationFailure),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.OAuthAuthenticationFailure
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ResourceAccessError),
                        new DeviceResultState(){
                            Status=DeviceResultStatus.Failed,
                            Reason=DeviceResultReason.ResourceAccessError
                        }
                    },
                    //**********Failed States Ends**********
                };

        /// <summary>
        /// Valid combinations for ConfigItemResultState and ConfigObjectResultState.
        /// This mapping will be used for cross verifying between ConfigItemResultState and ConfigObjectResultState
        /// </summary>
        private static readonly Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, ConfigItemResultState> coStateToConfigItemResStateMap =
               new Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, ConfigItemResultState>() {
                    //**********Pending States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Pending, ConfigObjectResultReason.Pending),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Pending,
                            Reason=ConfigItemResultReason.Pending
                        }
                    },
                    //**********Pending States Ends**********

                    //**********InProgress States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.InProgress, ConfigObjectResultReason.InProgress),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.InProgress,
                            Reason=ConfigItemResultReason.InProgress
                        }
                    },
                    //**********InProgress States Ends**********

                    //**********Success States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Success, ConfigObjectResultReason.Applied),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Success,
                            Reason=ConfigItemResultReason.Applied
                        }
                    },
                    //**********Success States Ends**********

                    //**********NotSupported & PartialSupported States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.DeviceNotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.DeviceNotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupported),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.NotSupported
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.TimedOut),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.TimedOut
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV3CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.HttpCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.HttpCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NotEntitled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NotEntitled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceIdentityMismatch),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceIdentityMismatch
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceCommunicationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceCommunicationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidValue),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InternalError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InternalError
                        }
                    },
                    //**********NotSupported & PartialSupported States Ends**********
                    //**********Failed States Starts**********
                    {
                        Tuple.Create(ConfigObjectResultStatus.Canceled, ConfigObjectResultReason.UserCanceled),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Canceled,
                            Reason=ConfigItemResultReason.UserCanceled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2WriteCredentialsNeeded),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2WriteCredentialsNeeded
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SetVerificationError),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SetVerificationError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadOnlyMode),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2ReadOnlyMode
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CredentialsInvalid),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.CredentialsInvalid
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.UnsupportedNetworkModel),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.NotSupported,
                            Reason=ConfigItemResultReason.UnsupportedNetworkModel
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceDateTimeNotInSync),
                        new ConfigItemResultState(){
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceDateTimeNotInSync
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, 
                        ConfigObjectResultReason.LicenseSigningFailure),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.LicenseSigningFailure
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, 
                            ConfigObjectResultReason.NotSupportedByFirmware),
                            new ConfigItemResultState()
                            {
                                Status=ConfigItemResultStatus.NotSupported,
                                Reason=ConfigItemResultReason.NotSupportedByFirmware
                            }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, 
                            ConfigObjectResultReason.NotSupportedByModel),
                            new ConfigItemResultState()
                            {
                                Status=ConfigItemResultStatus.NotSupported,
                                Reason=ConfigItemResultReason.NotSupportedByModel
                            }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.NotSupported, 
                            ConfigObjectResultReason.OAuth),
                            new ConfigItemResultState()
                            {
                                Status=ConfigItemResultStatus.NotSupported,
                                Reason=ConfigItemResultReason.OAuth
                            }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NetworkError),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.NetworkError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ProtocolError),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ProtocolError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DiscoveryBlobAbsent),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DiscoveryBlobAbsent
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceIdentityUnverifiedCredentialError),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.DeviceIdentityUnverifiedCredentialError
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidSerialNumber),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.InvalidSerialNumber
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.AdminPasswordVerificationFailed),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.AdminPasswordVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2Disabled),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV1V2Disabled
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadVerificationFailed),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpReadVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadWriteVerificationFailed),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpReadWriteVerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3VerificationFailed),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.SnmpV3VerificationFailed
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.OAuthAuthenticationFailure),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.OAuthAuthenticationFailure
                        }
                    },
                    {
                        Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ResourceAccessError),
                        new ConfigItemResultState()
                        {
                            Status=ConfigItemResultStatus.Failed,
                            Reason=ConfigItemResultReason.ResourceAccessError
                        }
                    },
                };
        /// <summary>
        /// Pairs a device state with an overall config item state. Neither argument is validated,
        /// so a null simply flows through to the property getters. No mapping table is consulted
        /// here. A caller that wants the two states to agree must derive one from the other first,
        /// for example with GetConfigItemResultStateFrom(device.Status, device.Reason) or
        /// GetDeviceResultState(ciState), and then pass both in.
        /// </summary>
        public PolicyResultState(DeviceResultState deviceResultState, 
            ConfigItemResultState overallConfigItemResultState) {
            // Keeps the caller's reference as given: DeviceResultState is a reference type, as the
            // null assignments in the lookups below require. The instance therefore shares the
            // object the caller passed rather than holding its own copy.
            this.deviceResultState = deviceResultState;
            // The config object field is left at null in this overload. The compile-time type of
            // the second argument alone decides which of the two overall fields is filled.
            this.overallConfigItemResultState = overallConfigItemResultState;
        }

        /// <summary>
        /// Pairs a device state with an overall config object state. It mirrors the other
        /// constructor, so the same lack of validation applies. The config item field stays null,
        /// which lets consumers distinguish the two kinds of instance by which overall property is
        /// set.
        /// </summary>
        public PolicyResultState(DeviceResultState deviceResultState, 
            ConfigObjectResultState overallConfigObjectResultState) {
            // Stored by reference exactly as supplied, with no check against
            // coStateToDevResStateMap. A device state that disagrees with the mapping of the
            // overall config object state is accepted unchanged.
            this.deviceResultState = deviceResultState;
            // The only assignment of overallConfigObjectResultState in the class. After this line
            // the config item overall field remains at its default of null for the lifetime of the
            // instance.
            this.overallConfigObjectResultState = overallConfigObjectResultState;
        }

        /// <summary>
        /// Returns the stored device state exactly as passed in. It is not recomputed from the
        /// overall state, so it may differ from what GetDeviceResultState would derive from that
        /// state. For example, a stored (Failed, TimedOut) device state is returned as is, even if
        /// the overall state says Success.
        /// </summary>
        public DeviceResultState DeviceResultState {
            get {
                return deviceResultState;
            }
        }

        /// <summary>
        /// Null for any instance built with the ConfigObjectResultState constructor, and also null
        /// if the caller passed null to the config item constructor. Callers should check for null
        /// before reading Status or Reason.
        /// </summary>
        public ConfigItemResultState OverallConfigItemResultState {
            get {
                return overallConfigItemResultState;
            }
        }

        /// <summary>
        /// Null for any instance built with the ConfigItemResultState constructor. Otherwise it is
        /// the exact object handed to the config object constructor, never a translated or copied
        /// value.
        /// </summary>
        public ConfigObjectResultState OverallConfigObjectResultState {
            get {
                return overallConfigObjectResultState;
            }
        }

        /// <summary>
        /// Gets the current list of valid combinations for DeviceResultState
        /// </summary>
        public static IEnumerable<DeviceResultState> DeviceResultStateValidCombinations {
            // Exposes a collection built once during type initialization, so every read returns
            // the same object without rebuilding it. The collection holds one DeviceResultState
            // per key of devResultStateToCiResultState.
            get {
                // Membership follows only the keys of the device-to-config-item table. A pair
                // produced as a value by ciStateToDevResStateMap or coStateToDevResStateMap is
                // listed only if it is also such a key. (Success, Applied) is listed.
                // (PartialSupport, UnsupportedNetworkModel), which those two maps can return, is
                // not a key of the device table and so does not appear.
                return deviceResultStateValidCombinations;
            }
        }

        /// <summary>
        /// Gets the ConfigItemResultState for the given DeviceResultStatus and DeviceResultReason
        /// </summary>
        /// <param name="deviceResultStatus">DeviceResultStatus</param>
        /// <param name="deviceResultReason">DeviceResultReason</param>
        /// <returns>ConfigItemResultState</returns>
        public static ConfigItemResultState GetConfigItemResultStateFrom(
            DeviceResultStatus deviceResultStatus,DeviceResultReason deviceResultReason) {
            // Enum values are concatenated through their ToString names. A call with Failed and
            // TimedOut therefore traces "GetConfigItemResultStateFrom: DeviceResultStatus[Failed]
            // and DeviceResultReason[TimedOut]". This is the verbose-level entry line; the debug
            // line further down appears only on a miss.
            tracer.VerboseMsg("GetConfigItemResultStateFrom: DeviceResultStatus["+deviceResultStatus+"] "+
                "and DeviceResultReason["+deviceResultReason+"]");
            // Null is the result for any pair without an entry. TryGetValue also sets its out
            // argument to null on a miss, so the method's only two outcomes are a table value or
            // null.
            ConfigItemResultState configItemResultState = null;

            // Tuple equality is structural, comparing both items, so a freshly created key finds
            // an entry added with equal values. The mapping is many-to-one. (Canceled, InProgress)
            // gives (Canceled, UserCanceled). (Success, Success), (Success, LicenseApplied) and
            // (Success, OcvResultUnchanged) all give (Success, Applied). (PartialSupport,
            // PolicyNotSupported) gives (NotSupported, NotSupported). Several license and
            // submission failures, such as (Failed, LicenseExpired), collapse to (Failed,
            // InternalError).
            if(!devResultStateToCiResultState.TryGetValue(Tuple.Create(deviceResultStatus, deviceResultReason), out configItemResultState)) {
                // A missing pair is only logged at debug level. Despite the "InternalError"
                // wording, no exception is thrown and no error state is produced, so callers must
                // test the result for null. For example, (Canceled, TimedOut) has no entry: this
                // line logs it and the method returns null.
                tracer.DebugMsg("InternalError: no mapping for device result status["+deviceResultStatus+"] "+
                    "and reason["+deviceResultReason+"]");
            }

            // On a hit this is the very ConfigItemResultState object stored in the static table.
            // Every caller asking for the same pair receives that shared object, so callers should
            // not alter it. Different keys can hold equal values, as with (Success, Success) and
            // (Success, Applied), which both carry Status Success and Reason Applied.
            return configItemResultState;
        }

        /// <summary>
        /// Gets the ConfigItemResultState for the given ConfigObjectResultStatus and ConfigObjectResultReason
        /// </summary>
        /// <param name="coResultStatus">ConfigObjectResultStatus</param>
        /// <param name="coResultReason">ConfigObjectResultReason</param>
        /// <returns>ConfigItemResultState</returns>
        public static ConfigItemResultState GetConfigItemResultState(
            ConfigObjectResultStatus coResultStatus,ConfigObjectResultReason coResultReason) {
            // Same verbose entry trace as GetConfigItemResultStateFrom, but with the config object
            // enum names. A call with Failed and InvalidValue logs
            // ConfigObjectResultStatus[Failed] and ConfigObjectResultReason[InvalidValue].
            tracer.VerboseMsg("GetConfigItemResultState: ConfigObjectResultStatus["+coResultStatus+"] "+
                "and ConfigObjectResultReason["+coResultReason+"]");
            // Null is returned unchanged when the pair is not in coStateToConfigItemResStateMap.
            // TryGetValue would also assign null on a miss.
            ConfigItemResultState configItemResultState = null;

            // Most entries keep the same names across families, but some merge. (Failed,
            // CommunicationError) and (Failed, DeviceCommunicationError) both give (Failed,
            // DeviceCommunicationError), and (Failed, InvalidValue) gives (Failed, InternalError).
            // Canceled appears only with UserCanceled. This table and coStateToDevResStateMap do
            // not hold identical key sets: (Success, Snapped) is a key there but not here. This
            // method returns null for it, while GetDeviceResultState maps it to (Success,
            // Snapped).
            if(!coStateToConfigItemResStateMap.TryGetValue(Tuple.Create(coResultStatus, coResultReason), out configItemResultState)) {
                // The logged values are the config object pair that was passed in, even though the
                // text calls them device result status and reason. As in the other lookups, a miss
                // is reported only through this debug line and a null return.
                tracer.DebugMsg("InternalError: no mapping for device result status["+coResultStatus+"] "+
                    "and reason["+coResultReason+"]");
            }

            // Either the shared table object for the pair or null. Because of the merging
            // described above, a config item state obtained here cannot be turned back into the
            // exact config object pair that produced it.
            return configItemResultState;
        }

        /// <summary>
        /// Gets DeviceResultState based on the ConfigItemResultState
        /// </summary>
        /// <param name="ciResultState">ConfigItemResultState</param>
        /// <returns>DeviceResultState</returns>
        /// <exception cref="ArgumentNullException">When ciResultState is null</exception>
        public static DeviceResultState GetDeviceResultState(ConfigItemResultState ciResultState) {
            // Must run before the trace line, which reads ciResultState.Status and
            // ciResultState.Reason. Without it, a null argument would fail with a
            // NullReferenceException while the message string is being built, rather than with the
            // documented argument exception.
            Guard.ArgumentNotNull(ciResultState, "ciResultState");

            // Logged at debug level on every call, unlike the verbose entry trace of the two
            // GetConfigItemResultState methods. Enabling debug output therefore shows each
            // attempted mapping as well as any failure.
            tracer.DebugMsg("Attempting to map config item status-reason pair ("
                +ciResultState.Status+","+ciResultState.Reason+") to a DeviceResultState");

            // Stays null when the pair has no entry in ciStateToDevResStateMap. The method never
            // substitutes a default device state.
            DeviceResultState deviceResultState = null;

            // This table runs opposite to devResultStateToCiResultState but is not its inverse, so
            // a round trip can change the state. Device (NotSupported, PolicyNotSupported) becomes
            // (NotSupported, NotSupported) through GetConfigItemResultStateFrom, and that becomes
            // (PartialSupport, PartialSupport) here. (Failed, NotImplemented) also gives
            // (PartialSupport, PartialSupport), (Failed, InvalidValue) gives (Failed,
            // InternalError), and (NotSupported, OAuth) stays (NotSupported, OAuth).
            if(!ciStateToDevResStateMap.TryGetValue(Tuple.Create(ciResultState.Status, ciResultState.Reason), out deviceResultState)) {
                // The table has no PendingRetry keys, and Canceled appears only with UserCanceled.
                // Pairs that GetConfigItemResultStateFrom itself produces can therefore miss here.
                // Examples are (PendingRetry, DeviceCommunicationError) and (Canceled,
                // DeviceCommunicationError): each is logged on this line and yields null.
                tracer.DebugMsg("InternalError: unexpected config item status-reason pair - ("
                    +ciResultState.Status+","+ciResultState.Reason+")");
            }

            // Returns the shared table object or null. GetDeviceResultStateFromMostSevere for
            // config items passes this value straight back to its own caller, so the null case
            // reaches that caller as well.
            return deviceResultState;
        }

        /// <summary>
        /// Gets DeviceResultState based on the ConfigObjectResultState
        /// </summary>
        /// <param name="coResultState">ConfigObjectResultState</param>
        /// <returns>DeviceResultState</returns>
        /// <exception cref="ArgumentNullException">When coResultState is null</exception>
        public static DeviceResultState GetDeviceResultState(ConfigObjectResultState coResultState) {
            // Placed before the trace for the same reason as in the config item overload: the
            // message below dereferences coResultState.Status and coResultState.Reason, so the
            // null check has to come first.
            Guard.ArgumentNotNull(coResultState, "coResultState");

            // Debug-level trace of the incoming config object pair on every call. For example, it
            // logs (NotSupported, NotSupportedByFirmware) before that pair is mapped.
            tracer.DebugMsg("Attempting to map config object status-reason pair ("
                +coResultState.Status+","+coResultState.Reason+") to a DeviceResultState");

            // Remains null when coStateToDevResStateMap has no entry for the pair. No fallback
            // device state is chosen.
            DeviceResultState deviceResultState = null;

            // Several config object pairs collapse to a less specific device pair. (NotSupported,
            // NotSupportedByFirmware) and (NotSupported, NotSupportedByModel) both give
            // (PartialSupport, PartialSupport). (NotSupported, UnsupportedNetworkModel) gives
            // (PartialSupport, UnsupportedNetworkModel), whereas (NotSupported, OAuth) keeps the
            // NotSupported device status. (Failed, CommunicationError) and (Failed, InvalidValue)
            // give (Failed, DeviceCommunicationError) and (Failed, InternalError) respectively.
            if(!coStateToDevResStateMap.TryGetValue(Tuple.Create(coResultState.Status, coResultState.Reason), out deviceResultState)) {
                // Canceled is a key only with UserCanceled, so a pair such as (Canceled,
                // DeviceError) lands here, is logged, and returns null. The same happens for a
                // status/reason combination that appears nowhere in the table, such as (Success,
                // Pending).
                tracer.DebugMsg("InternalError: unexpected config object status-reason pair - ("
                    +coResultState.Status+","+coResultState.Reason+")");
            }

            // Either the shared DeviceResultState stored in coStateToDevResStateMap or null.
            // Callers, including the config object overload of GetDeviceResultStateFromMostSevere,
            // receive it without further checks.
            return deviceResultState;
        }

        /// <summary>
        /// Returns the device result state based on the most severe config item result state
        /// from the provided collection of config item states.  The mapping from ConfigItemResultState
        /// to DeviceResultState is not typically 1:1, so the caller will lose some fidelity from the
        /// provided input.
        /// </summary>
        /// <param name="ciResultStates">The collection of config item result states, cannot be null or empty.</param>
        /// <returns>The device result state.</returns>
        /// <exception cref="ArgumentException">When ciResultStates is null or empty.</exception>
        public static DeviceResultState GetDeviceResultStateFromMostSevere(IEnumerable<ConfigItemResultState> ciResultStates) {
            // Checks that the collection is neither null nor empty before anything else, so
            // GetMostSevere is never asked to choose from nothing. The check is made through
            // Guard.ArgumentListNotNullOrEmpty.
            Guard.ArgumentListNotNullOrEmpty(ciResultStates, "ciResultStates");

            // Only the single state chosen by ConfigItemResultState.GetMostSevere is mapped; every
            // other element of the collection has no effect on the result. The chosen state then
            // goes through GetDeviceResultState, including its null-argument check and its null
            // result on a miss. If the chosen state were (NotSupported, NotSupported), the caller
            // would get (PartialSupport, PartialSupport). If it were (PendingRetry,
            // ConnectorUnavailable), the caller would get null.
            return GetDeviceResultState(ConfigItemResultState.GetMostSevere(ciResultStates));
        }

        /// <summary>
        /// Returns the device result state based on the most severe config object result state
        /// from the provided collection of config object states.  The mapping from ConfigObjectResultState
        /// to DeviceResultState is not typically 1:1, so the caller will lose some fidelity from the
        /// provided input.
        /// </summary>
        /// <param name="coResultStates">The collection of config object result states, cannot be null or empty.</param>
        /// <returns>The device result state.</returns>
        /// <exception cref="ArgumentException">When coResultStates is null or empty.</exception>
        public static DeviceResultState GetDeviceResultStateFromMostSevere(IEnumerable<ConfigObjectResultState> coResultStates) {
            // Same precondition as the config item overload: a null or empty collection is
            // rejected before any severity comparison or mapping takes place.
            Guard.ArgumentListNotNullOrEmpty(coResultStates, "coResultStates");

            // ConfigObjectResultState.GetMostSevere reduces the collection to one state, and
            // coStateToDevResStateMap then translates it. A chosen (NotSupported,
            // NotSupportedByModel) therefore becomes (PartialSupport, PartialSupport), and a
            // chosen state with no table entry produces null rather than an exception.
            return GetDeviceResultState(ConfigObjectResultState.GetMostSevere(coResultStates));
        }

        /// <summary>
        /// Builds up the list of valid combinations for DeviceResultState
        /// </summary>
        /// <returns>The collection of valid devicestates</returns>
        private static Collection<DeviceResultState> BuildValidCombinations() {
            // A new collection is created on each call. In the shown code the only call is the
            // static initializer of deviceResultStateValidCombinations, so this runs once per type
            // initialization.
            Collection<DeviceResultState> validCombinations = new Collection<DeviceResultState>();

            // Dictionary keys are unique, so the resulting list never contains the same
            // status/reason pair twice, and its count equals the number of entries in
            // devResultStateToCiResultState. A duplicate key written into that table's initializer
            // would make Add throw during static initialization, before this loop is reached, and
            // leave the type unusable.
            foreach(Tuple<DeviceResultStatus, DeviceResultReason> resStateReason in devResultStateToCiResultState.Keys) {
                // Builds a new DeviceResultState from each key, with Status taken from Item1 and
                // Reason from Item2. These objects are separate from anything stored in the
                // tables. The mapped ConfigItemResultState values are ignored; only the key
                // decides validity.
                validCombinations.Add(new DeviceResultState()
                {
                    Reason=resStateReason.Item2,
                    Status=resStateReason.Item1
                });
            }
            // The Collection is handed to the static field below and later exposed only as
            // IEnumerable through DeviceResultStateValidCombinations.
            return validCombinations;
        }

        /// <summary>
        /// Static field initializers run in textual order, so devResultStateToCiResultState is
        /// already assigned when BuildValidCombinations enumerates its keys. Moving this field
        /// above that dictionary would make the loop read a null field and fail type initialization
        /// with a TypeInitializationException. No code in this class changes the device table after
        /// this point, so the list keeps matching the table's keys.
        /// </summary>
        private static Collection<DeviceResultState> deviceResultStateValidCombinations = BuildValidCombinations();
    }
}
