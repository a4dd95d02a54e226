/*
 * Tells whether a device result reason means credentials are needed.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{    public static class PolicyDeviceResultReasonExtension
    {
        /// <summary>
        /// True only for the SNMP v1/v2 read, SNMP v1/v2 write, HTTP and SNMP v3 credentials-needed
        /// reasons. Every other reason returns false.
        /// </summary>
        public static bool IsCredentialError(this DeviceResultReason reason)
        {
            if (reason == DeviceResultReason.SnmpV1V2ReadCredentialsNeeded
                || reason == DeviceResultReason.SnmpV1V2WriteCredentialsNeeded
                || reason == DeviceResultReason.HttpCredentialsNeeded
                || reason == DeviceResultReason.SnmpV3CredentialsNeeded)
            {
                return true;
            }

            return false;
        }        
    }
}
