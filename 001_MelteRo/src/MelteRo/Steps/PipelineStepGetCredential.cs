/*
 * Maps the step's operand to one credential of the device being accessed and yields that value as
 * the step result. The operand is checked for null first, then matched by a switch against a fixed
 * set of credential names; the two SNMPv3 algorithm names yield an enum member name rather than
 * the raw value. A null operand or an unknown name yields an error string and false, while a match
 * is logged at debug level and returns true.
 */
using System;

using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;

using EapNetworkLib;

using log4net;

namespace MelteRo.Steps
{
    /// <summary>
    ///     EAP SDK Pipeline GetCredential step.
    ///     For internal use only.
    /// </summary>
    internal class PipelineStepGetCredential : PipelineStep
    {
        /// <summary>
        ///     Pipeline step execution.
        /// </summary>
        /// <param name="stepResult">
        ///     The step result.
        /// </param>
        /// <returns>
        ///     True or False
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            // A null operand cannot be matched, so it is rejected before the credentials are read;
            // the error string becomes the step result and is also logged and recorded in the
            // result details.
            if (this.Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var logmessage = string.Format(
                    "PipelineStep GetCredential operand is null.  An operand to compare against must be provided.  Input Validation failed.");

                Log.Error(logmessage);
                this.AddResultDetails(logmessage);
                return false;
            }

            var deviceCredentials = this.Pipeline.Access.Credentials;
            // String switch matching is ordinal and case-sensitive, so operands must match the
            // labels exactly, including the differing casing of AdminUsername and
            // WebServicesUserName; for example "adminpassword" falls through to the default
            // branch.
            switch (this.Operand)
            {
                case "AdminPassword":
                    stepResult = deviceCredentials.AdminPassword;
                    break;
                case "AdminUsername":
                    stepResult = deviceCredentials.AdminUserName;
                    break;
                case "WebServicesPassword":
                    stepResult = deviceCredentials.WebServicesPassword;
                    break;
                case "WebServicesUserName":
                    stepResult = deviceCredentials.WebServicesUserName;
                    break;
                case "BootLoaderPassword":
                    stepResult = deviceCredentials.BootLoaderPassword;
                    break;
                case "CryptoDiskPassword":
                    stepResult = deviceCredentials.CryptoDiskPassword;
                    break;
                case "FileSystemPassword":
                    stepResult = deviceCredentials.FileSystemPassword;
                    break;
                case "PjlPassword":
                    stepResult = deviceCredentials.PjlPassword;
                    break;
                case "RemoteConfigPassword":
                    stepResult = deviceCredentials.RemoteConfigPassword;
                    break;
                // The read and read-write community operands map to the credentials' get and set
                // community names respectively.
                case "SnmpReadCommunityName":
                    stepResult = deviceCredentials.SnmpGetCommunityName;
                    break;
                case "SnmpReadWriteCommunityName":
                    stepResult = deviceCredentials.SnmpSetCommunityName;
                    break;
                case "HasSnmpV3Credentials":
                    stepResult = deviceCredentials.HasSnmpV3Credentials;
                    break;
                case "SnmpV3Username":
                    stepResult = deviceCredentials.SnmpV3Username;
                    break;
                case "SnmpV3AuthenticationPassword":
                    stepResult = deviceCredentials.SnmpV3AuthenticationPassword;
                    break;
                case "SnmpV3AuthenticationAlgorithm":
                    // Enum.GetName turns the protocol value into the name of its enum member, so
                    // the step yields a string such as "X" for a member named X, and null for a
                    // value with no declared member.
                    stepResult = Enum.GetName(
                            typeof(DeviceCredentials.SnmpV3AuthenticationProtocolType), 
                            deviceCredentials.SnmpV3AuthenticationProtocol);
                    break;
                case "SnmpV3PrivacyPassword":
                    stepResult = deviceCredentials.SnmpV3PrivacyPassword;
                    break;
                case "SnmpV3PrivacyAlgorithm":
                    stepResult = Enum.GetName(
                            typeof(DeviceCredentials.SnmpV3PrivacyProtocolType), 
                            deviceCredentials.SnmpV3PrivacyProtocol);
                    break;
                // Any other operand is reported in the result details with the current step number
                // and returns false, without writing to the log.
                default:
                    stepResult = "ERROR_INVALID_CREDENTIAL_NAME";
                    this.AddResultDetails($"Error Invalid Credential Name for PipelineStep {this.Pipeline.ExecuteNextOrderNumber}");
                    return false;
            }

            // The logged value goes through a helper on the current config item rather than being
            // written as read; the step result itself is left unchanged.
            Log.DebugFormat(
                "  PipelineStep #{0} GetCredential {1} = {2}", 
                this.Pipeline.ExecuteNextOrderNumber, 
                this.Operand, 
                this.Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult));

            return true;
        }
    }
}
