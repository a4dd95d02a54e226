using System.Collections.Generic;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Names of the verification actions and groups of result reasons used by the communication
    /// strategies.
    /// </summary>
    public static class CommunicationStrategyConstants
    {
        /// <summary>
        /// These strings must match the action names the UI and server send. VerifyList below is
        /// the full accepted set.
        /// </summary>
        internal const string VerifySnmpV3UsingRequestCredential = "VerifySnmpV3UsingRequestCredential";
        internal const string VerifyAdmin = "VerifyAdmin";
        internal const string VerifySnmpV1V2Read = "VerifySnmpV1V2Read";
        internal const string VerifySnmpV1V2ReadWrite = "VerifySnmpV1V2ReadWrite";
        internal const string VerifySnmpV3 = "VerifySnmpV3";
        internal const string VerifySnmpV1V2ReadUsingRequestCredential = "VerifySnmpV1V2ReadUsingRequestCredential";
        internal const string VerifyAdminUsingRequestCredential = "VerifyAdminUsingRequestCredential";
        internal const string VerifySnmpV1V2ReadWriteUsingRequestCredential = "VerifySnmpV1V2ReadWriteUsingRequestCredential";

        /// <summary>
        /// Verify Actions ( Keep In Sync with ConnectorDefinition UI JS and Server )
        /// </summary>
        internal static readonly List<string> VerifyList = new List<string>
        {
            VerifyAdmin,
            VerifySnmpV1V2Read,
            VerifySnmpV1V2ReadWrite,
            VerifySnmpV3,
            VerifySnmpV1V2ReadUsingRequestCredential,
            VerifySnmpV3UsingRequestCredential,
            VerifyAdminUsingRequestCredential,
            VerifySnmpV1V2ReadWriteUsingRequestCredential
        };


        /// <summary>
        /// Reasons that count as a credential failure. Some, such as DeviceNotConfigured, also
        /// appear in the addressing-independent list.
        /// </summary>
        internal static readonly List<DeviceResultReason> FailedCredsReasonList =
            new List<DeviceResultReason>
            {
                DeviceResultReason.DeviceCommSnmpV1V2ReadFailed,
                DeviceResultReason.DeviceCommSnmpV1V2ReadWriteFailed,
                DeviceResultReason.DeviceCommSnmpV3Failed,
                DeviceResultReason.DeviceCommAdminCredentialFailed,
                DeviceResultReason.DeviceAdminCredNeeded,
                DeviceResultReason.DeviceCommBadAdmin,
                DeviceResultReason.DeviceAdminCredVerificationFailed,
                DeviceResultReason.DeviceLockedAccountOut,
                DeviceResultReason.DeviceCommAdminCredentialFailedDefaultPin,
                DeviceResultReason.DeviceNotConfigured,
                DeviceResultReason.DeviceNotConfiguredNeedsAdminPin,
                DeviceResultReason.DeviceLockedAccountOutNeedsAdminPin,
                DeviceResultReason.DeviceLockedAccountOutSrvcReference,
                DeviceResultReason.DeviceCommAdminCredentialFailedDefaultSrvcPin
            };

        /// <summary>
        /// Reasons that count as verified or deliberately skipped credentials.
        /// </summary>
        internal static readonly List<DeviceResultReason> SucceededCredsReasonList =
            new List<DeviceResultReason>
            {
                DeviceResultReason.DeviceVerified,
                DeviceResultReason.DeviceAdminCredVerified,
                DeviceResultReason.DeviceAdminCredValidationSkipped,
                DeviceResultReason.AddedAdminCredVerificationSkipped,
                DeviceResultReason.AddedAdminCredVerified
            };

        /// <summary>
        /// Reasons that do not depend on how the device is addressed. Numeric casts refer to enum
        /// members by value, so renumbering the enum would silently change this list.
        /// </summary>
        internal static readonly List<DeviceResultReason> AddressingIndependentFailuresList =
            new List<DeviceResultReason>
            {
                DeviceResultReason.DeviceNotConfigured,
                DeviceResultReason.DeviceCommBadAdmin,
                (DeviceResultReason)107,
                (DeviceResultReason)91,
                (DeviceResultReason)83,
                (DeviceResultReason)90,
                (DeviceResultReason)97,
                (DeviceResultReason)105,
                (DeviceResultReason)24,
                (DeviceResultReason)25,
                (DeviceResultReason)33,
                DeviceResultReason.DeviceLockedAccountOutSrvcReference,
                DeviceResultReason.DeviceCommSnmpV3Failed,
                (DeviceResultReason)71,
                DeviceResultReason.AddedAdminCredVerified,
                (DeviceResultReason)56,
                (DeviceResultReason)95,
                (DeviceResultReason)93,
                (DeviceResultReason)98,
                DeviceResultReason.AddedAdminCredVerificationSkipped,
                (DeviceResultReason)60,
                (DeviceResultReason)21,
                (DeviceResultReason)5,
                (DeviceResultReason)106
            };

    }
}
