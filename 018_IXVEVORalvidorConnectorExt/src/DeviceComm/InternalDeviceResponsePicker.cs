using IXVEVO.Ralvidor.Common.Plugins;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Chooses between the reply from the host name attempt (primary) and the reply from the IP
    /// attempt (secondary).
    /// </summary>
    public static class InternalDeviceResponsePicker
    {
        /// <summary>
        /// Declaration order sets the rank; a lower value is preferred. Any reason not in the table
        /// falls back to Other (0) through FirstOrDefault, so an unlisted reason wins against a
        /// credential error or a timeout.
        /// </summary>
        private enum ReasonType
        {
            Other,
            CredError,
            CredErrorOrTimeout,
            IdentityNotSame,
            Timeout
        }

        /// <summary>
        /// Lookup is linear and finds the first match, so adding a reason twice means only its
        /// first entry counts.
        /// </summary>
        private static List<KeyValuePair<DeviceResultReason, ReasonType>> ReasonTypes = new List<KeyValuePair<DeviceResultReason, ReasonType>> {
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.SnmpGet, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.SnmpSet, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.SnmpWalk, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.SnmpV3Encryption, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.DeviceStatus, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.FileSystemInit, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.OAuth, ReasonType.CredError),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.SnmpProbeFailure, ReasonType.CredErrorOrTimeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.UnsupportedDevice, ReasonType.CredErrorOrTimeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.IdentityNotSame, ReasonType.IdentityNotSame),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.DeviceLocked, ReasonType.Timeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.ConnectionError, ReasonType.Timeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.DeviceBusy, ReasonType.Timeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.BootLoader, ReasonType.Timeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.DeviceInitialization, ReasonType.Timeout),
            new KeyValuePair<DeviceResultReason, ReasonType>(DeviceResultReason.WebProxy, ReasonType.Timeout),
        };

        public static InternalDeviceResponse Pick(InternalDeviceResponse primaryResponse, InternalDeviceResponse secondaryResponse)
        {
            // Primary ok always wins. Primary nodevice wins unless secondary is ok.
            if (primaryResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.ok ||
                (primaryResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.nodevice &&
                 (secondaryResponse == null || secondaryResponse.Response?.State?.ResultAsEnum() != DeviceResultStatus.ok)))
            {
                return primaryResponse;
            }

            // Reached only when the primary is neither ok nor a nodevice that won above, so a
            // definite secondary reply is preferred.
            if (secondaryResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.ok ||
                secondaryResponse?.Response?.State?.ResultAsEnum() == DeviceResultStatus.nodevice)
            {
                return secondaryResponse;
            }

            // When neither has a definite result, a reply that has a state is preferred over one
            // without; if both lack a state, primary is returned.
            if (secondaryResponse?.Response?.State == null)
            {
                return primaryResponse;
            }

            if (primaryResponse?.Response?.State == null)
            {
                return secondaryResponse;
            }

            var hostNameReason = primaryResponse.Response.State.ReasonAsEnum();
            var ipReason = secondaryResponse.Response.State.ReasonAsEnum();
            var hostNameRank = ReasonTypes.FirstOrDefault(reason => reason.Key == hostNameReason).Value;
            var ipRank = ReasonTypes.FirstOrDefault(reason => reason.Key == ipReason).Value;

            // On equal rank the host name reply wins. For example, a CredError (1) from host name
            // beats a Timeout (4) from IP.
            if (hostNameRank <= ipRank)
            {
                return primaryResponse;
            }

            return secondaryResponse;
        }
    }
}
