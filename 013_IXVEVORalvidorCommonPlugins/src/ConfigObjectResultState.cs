/*
 * Ranks configuration-object outcomes, each a status and reason pair, by a fixed severity table,
 * and picks the worst one from a set. A status with no reason can also be given a default reason
 * here. Any pair missing from the table is logged as a warning and ignored, not ranked.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;
    using System.Collections.Generic;

    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;

    public sealed class ConfigObjectResultState
    {
        /// <summary>
        /// Shared by both static methods to report unmapped statuses and unmapped status and reason
        /// pairs.
        /// </summary>
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(
            typeof(ConfigObjectResultState));

        /// <summary>
        /// Only the exact status and reason pairs listed here can be ranked. The order does not
        /// follow status, so NotSupported with UnsupportedNetworkModel (2600) ranks above Canceled
        /// with UserCanceled (2500) and above most Failed pairs. When adding a reason, add its pair
        /// here, or GetMostSevere will skip it.
        /// </summary>
        static Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, int> severityMap =
            new Dictionary<Tuple<ConfigObjectResultStatus, ConfigObjectResultReason>, int>()
        {
            // Higher value has higher severity.

            { Tuple.Create(ConfigObjectResultStatus.Unknown, ConfigObjectResultReason.Unknown), 100 },

            { Tuple.Create(ConfigObjectResultStatus.Pending, ConfigObjectResultReason.Pending), 200 },

            { Tuple.Create(ConfigObjectResultStatus.InProgress, ConfigObjectResultReason.InProgress), 300 },

            { Tuple.Create(ConfigObjectResultStatus.Success, ConfigObjectResultReason.Applied), 400 },

            { Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.DeviceNotSupported),  500 },

            { Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupported), 600 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceDateTimeNotInSync), 700 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.TimedOut), 800 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.AdminPasswordVerificationFailed), 820 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadVerificationFailed), 830 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpReadWriteVerificationFailed), 840 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2Disabled), 850 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3VerificationFailed), 860 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadOnlyMode), 900 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2ReadCredentialsNeeded), 1000 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2WriteCredentialsNeeded), 1100 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV1V2CredentialsNeeded), 1200 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SnmpV3CredentialsNeeded), 1300 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.HttpCredentialsNeeded), 1400 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CredentialsNeeded), 1500 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NotAuthorized), 1600 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NotEntitled), 1700 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceIdentityMismatch), 1800 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.SetVerificationError), 1900 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.CommunicationError), 2000 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DeviceError), 2100 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidValue), 2200 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InternalError), 2300 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.LicenseSigningFailure), 2400 },

            { Tuple.Create(ConfigObjectResultStatus.Canceled, ConfigObjectResultReason.UserCanceled), 2500 },

            { Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.UnsupportedNetworkModel), 2600 },

            { Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupportedByModel), 2700 },

            { Tuple.Create(ConfigObjectResultStatus.NotSupported, ConfigObjectResultReason.NotSupportedByFirmware), 2800 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.NetworkError), 2900 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ProtocolError), 3000 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.InvalidDeviceData), 3100 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.DiscoveryBlobAbsent), 3200 },

            { Tuple.Create(ConfigObjectResultStatus.Failed, ConfigObjectResultReason.ResourceAccessError), 3300 }            
        };

        public ConfigObjectResultState()
        {
        }

        public ConfigObjectResultStatus Status { get; set; }

        public ConfigObjectResultReason Reason { get; set; }

        /// <summary>
        /// Needs a non-null, non-empty sequence, which Guard enforces. It returns a new copy of the
        /// worst mapped entry, or null if no entry's pair is in the table. For example,
        /// Success/Applied (400), Failed/TimedOut (800) and Pending/Pending (200) give a copy of
        /// Failed/TimedOut.
        /// </summary>
        public static ConfigObjectResultState GetMostSevere(IEnumerable<ConfigObjectResultState> coResultStates)
        {
            Guard.ArgumentListNotNullOrEmpty(coResultStates, "coResultStates");

            ConfigObjectResultState mostSevereConfigObjectResultState = null;

            // Every table value is at least 100, so the first mapped entry always replaces this
            // starting 0.
            int maxFoundSeverityValue = 0;

            int severityValue;

            foreach (var coResultState in coResultStates)
            {
                if (severityMap.TryGetValue(
                                Tuple.Create(coResultState.Status, coResultState.Reason), 
                                out severityValue))
                {
                    // Strictly greater, so when two entries have the same severity the earlier one
                    // is kept.
                    if (severityValue > maxFoundSeverityValue)
                    {
                        maxFoundSeverityValue = severityValue;

                        mostSevereConfigObjectResultState = coResultState;
                    }
                }
                else
                {
                    // An unmapped pair is only logged, so the result may be null even for a
                    // non-empty input.
                    tracer.WarningMsg("InternalError: unexpected severity key - status=" + coResultState.Status + ", reason=" + coResultState.Reason);
                }
            }

            if (mostSevereConfigObjectResultState != null)
            {                
                // Returns a fresh instance, so the caller can change the result without changing
                // any input entry.
                ConfigObjectResultState retConfigObjectResultState = new ConfigObjectResultState();

                retConfigObjectResultState.Status = mostSevereConfigObjectResultState.Status;

                retConfigObjectResultState.Reason = mostSevereConfigObjectResultState.Reason;

                return retConfigObjectResultState;
            }

            // Reached only when no entry had a mapped pair, so the value is null here.
            return mostSevereConfigObjectResultState;
        }

        /// <summary>
        /// Fills in a reason when only a status is known. Success gives Applied and NotSupported
        /// gives NotSupported, and both pairs are in the severity table. Any other status is logged
        /// as an error and gives InternalError.
        /// </summary>
        public static ConfigObjectResultReason GetReasonForNoneUsingResultCode(ConfigObjectResultStatus resultStatus)
        {
            switch (resultStatus)
            {
                case ConfigObjectResultStatus.Success:
                    {
                        return ConfigObjectResultReason.Applied;
                    }

                case ConfigObjectResultStatus.NotSupported:
                    {
                        return ConfigObjectResultReason.NotSupported;
                    }

                default:
                    {
                        tracer.ErrorMsg("Encountered unhandled ConfigObjectResultStatus="
                            + resultStatus.ToString() + " is not mapped in ConfigObjectResultStatus.");
                        return ConfigObjectResultReason.InternalError;
                    }
            }
        }
    }
}
