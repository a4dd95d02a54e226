using MelteRo;
using static IXVEVO.Ralvidor.Common.Api.Proxy.SnmpV3;
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public static class EapTypeConvert
    {
        /// <summary>
        /// Utility function that converts configured authentication string type from RalvidorCommonLib to EapCommon
        /// </summary>
        public static DeviceCredentials.SnmpV3AuthenticationProtocolType ConvertToEapAuthenticationProtocolType(string type)
        {
            // The default is MD5, used for blank or unparseable input. SHA and SHA1 map to SHA.
            // Parsing ignores case.
            var convertedValue = DeviceCredentials.SnmpV3AuthenticationProtocolType.MD5;
            AuthenticationProtocolType requestAuthProtocolType;
            if (!string.IsNullOrWhiteSpace(type) &&
                Enum.TryParse(type, true, out requestAuthProtocolType))
            {

                switch (requestAuthProtocolType)
                {
                    case AuthenticationProtocolType.MD5:
                        convertedValue = DeviceCredentials.SnmpV3AuthenticationProtocolType.MD5;
                        break;
                    case AuthenticationProtocolType.SHA:
                    case AuthenticationProtocolType.SHA1:
                        convertedValue = DeviceCredentials.SnmpV3AuthenticationProtocolType.SHA;
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }

        /// <summary>
        /// Utility function that converts configured privacy string types from RalvidorCommonLib to EapCommon
        /// </summary>
        public static DeviceCredentials.SnmpV3PrivacyProtocolType ConvertToEapPrivacyProtocolType(string type)
        {
            // The default is DES for blank or unparseable values. Parsing ignores case.
            var convertedValue = DeviceCredentials.SnmpV3PrivacyProtocolType.DES;
            PrivacyProtocolType requestPrivacyProtocolType;
            if (!string.IsNullOrWhiteSpace(type) && Enum.TryParse(type, true, out requestPrivacyProtocolType))
            {

                switch (requestPrivacyProtocolType)
                {
                    case PrivacyProtocolType.AES:
                        convertedValue = DeviceCredentials.SnmpV3PrivacyProtocolType.AES;
                        break;
                    case PrivacyProtocolType.DES:
                        convertedValue = DeviceCredentials.SnmpV3PrivacyProtocolType.DES;
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }
    }
}
