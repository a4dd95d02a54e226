using System;
using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Common.Plugins
{
    /// <summary>
    /// Encapsulates the result status of a ConfigItem operation.
    /// </summary>
    public class ConfigItemResultState
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ConfigItemResultState));

        /// <summary>
        /// Maps each ConfigItemResultStatus and ConfigItemResultReason pair to an integer representing its "severity".
        /// </summary>
        private static Dictionary<Tuple<ConfigItemResultStatus, ConfigItemResultReason>, int> severityMap =
            new Dictionary<Tuple<ConfigItemResultStatus, ConfigItemResultReason>, int>()
            {
                {Tuple.Create(ConfigItemResultStatus.Pending, ConfigItemResultReason.Pending), 10},
                {Tuple.Create(ConfigItemResultStatus.InProgress, ConfigItemResultReason.InProgress), 20},
                {Tuple.Create(ConfigItemResultStatus.Success, ConfigItemResultReason.Applied), 30},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.DeviceNotSupported), 40},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.NotSupported), 50},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.ConsumableDataNotSupported), 60},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.UsageDataNotSupported), 70},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.NotSupportedByModel), 80},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.NotSupportedByFirmware), 90},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.OAuth), 91},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.TimedOut), 100},
                {Tuple.Create(ConfigItemResultStatus.NotSupported, ConfigItemResultReason.UnsupportedNetworkModel), 110},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NotImplemented), 120},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2Disabled), 122},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpReadVerificationFailed), 124},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpReadWriteVerificationFailed), 126},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV3VerificationFailed), 129},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.AdminPasswordVerificationFailed), 130},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2ReadOnlyMode), 130},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2ReadCredentialsNeeded), 140},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2WriteCredentialsNeeded), 150},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV1V2CredentialsNeeded), 160},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SnmpV3CredentialsNeeded), 170},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.OAuthAuthenticationFailure), 179},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.HttpCredentialsNeeded), 180},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NetworkError), 181},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.ProtocolError), 182},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CredentialsNeeded), 190},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NotAuthorized), 200},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NotEntitled), 210},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceIdentityMismatch), 220},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.SetVerificationError), 230},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CommunicationError), 240},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceCommunicationError), 245},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DeviceError), 250},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.InvalidValue), 260},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.InternalError), 270},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.CartridgeInBadState), 280},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.UsedCartridgeInstalled), 290},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NonHPCartridgeInstalled), 300},
                {Tuple.Create(ConfigItemResultStatus.Canceled, ConfigItemResultReason.UserCanceled), 310},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.NonHPCartridgeUsageExceedsLimit), 320},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.DiscoveryBlobAbsent), 330},
                {Tuple.Create(ConfigItemResultStatus.Failed, ConfigItemResultReason.ResourceAccessError), 340} //New Values after this
            };

        /// <summary>
        /// Gets or sets the status of the item.
        /// </summary>
        public ConfigItemResultStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the reason for the current status of the item.
        /// </summary>
        public ConfigItemResultReason Reason { get; set; }

        /// <summary>
        /// Gets or sets diagonostic information that can be used for troubleshooting.
        /// </summary>
        public ConfigItemResultDiagnostic Diagnostic { get; set; }

        /// <summary>
        /// Gets the config item result state with the highest priority in a list of state objects.
        /// </summary>
        /// <param name="ciResultStates">The list of config item result states</param>
        /// <returns>The config item result state with the highest priority</returns>
        public static ConfigItemResultState GetMostSevere(IEnumerable<ConfigItemResultState> ciResultStates)
        {
            // The guard is meant to stop a null or empty list here. With an empty list the loop
            // below would not run, and the method would return null.
            Guard.ArgumentListNotNullOrEmpty(ciResultStates, "ciResultStates");

            ConfigItemResultState selectedItem = null;
            // Every severity in the map is at least 10, so starting at 0 lets the first mapped
            // entry win its first comparison. If no entry has a mapped pair, selectedItem stays
            // null.
            int selectedSeverity = 0;

            foreach (var ciResultState in ciResultStates)
            {
                int itemSeverity;
                // Tuple compares its items by value, so a freshly created key still finds the
                // matching entry in severityMap.
                if (severityMap.TryGetValue(Tuple.Create(ciResultState.Status, ciResultState.Reason), out itemSeverity))
                {
                    // Strict greater-than keeps the earliest entry on a tie.
                    // AdminPasswordVerificationFailed and SnmpV1V2ReadOnlyMode both rank 130, so
                    // whichever of them comes first in the sequence is kept. Example:
                    // Success/Applied (30), Failed/TimedOut (100) and Canceled/UserCanceled (310)
                    // yield Canceled/UserCanceled.
                    if (itemSeverity > selectedSeverity)
                    {
                        selectedSeverity = itemSeverity;
                        selectedItem = ciResultState;
                    }
                }
                else
                {
                    // Pairs missing from the map are only logged and can never be chosen. These
                    // include any PendingRetry, AttemptingCancel, Unknown or ItemNotFound status,
                    // and a Failed status paired with Applied.
                    tracer.WarningMsg("InternalError: unexpected severity key - status[" + ciResultState.Status + "], reason[" + ciResultState.Reason + "]");
                }
            }
            
            // Return a new but identical copy of the winning result in case the caller is kind enough to pass the
            // result containers all the way back.  Otherwise winning result may eventually get modified (such as 
            // being stored in either a protocol results object with its new "interaction status" value) and then the 
            // original result container would incorrectly start containing information that was actually applicable 
            // to a protocol operation.
            if (selectedItem != null)
            {
                // The copy carries only Status and Reason, so Diagnostic is null on the returned
                // object.
                return new ConfigItemResultState
                {
                    Status = selectedItem.Status,
                    Reason = selectedItem.Reason
                };
            }
            else
            {
                // Reached only when no entry matched the map, so this returns null.
                return selectedItem;
            }
        }

        /// <summary>
        /// This function returns the reason for corresponding status only when the status of configItem operation is None.
        /// </summary>
        public static ConfigItemResultReason GetReasonForNoneUsingResultCode(ConfigItemResultStatus resultStatus)
        {
            ConfigItemResultReason reason;

            // Only Success and NotSupported have a matching reason. Every other status, including
            // Failed, yields InternalError after an error trace.
            switch (resultStatus)
            {
                case ConfigItemResultStatus.Success:
                    reason = ConfigItemResultReason.Applied;
                    break;

                case ConfigItemResultStatus.NotSupported:
                    reason = ConfigItemResultReason.NotSupported;
                    break;

                default:
                    tracer.ErrorMsg("Encountered unhandled ConfigItemResultStatus. " + resultStatus.ToString() + " is not mapped in ConfigItemResultStatus.");
                    reason = ConfigItemResultReason.InternalError;
                    break;
            }

            return reason;
        }
    }
}
