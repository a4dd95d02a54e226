using MelteRo;
using IXVEVO.Ralvidor.Common.Api.Proxy.SnmpV3;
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
            // The default is MD5, used for blank or unparseable input and for any parsed value
            // other than MD5 or SHA1. Both MD5 and SHA1 map to SHA1, so for example "md5" gives
            // SHA1 while "xyz" gives MD5. Parsing ignores case.
            var convertedValue = DeviceCredentials.SnmpV3AuthenticationProtocolType.MD5;
            AuthenticationProtocolType requestAuthProtocolType;
            if (!string.IsNullOrWhiteSpace(type) &&
                Enum.TryParse(type, true, out requestAuthProtocolType))
            {

                switch (requestAuthProtocolType)
                {
                    case AuthenticationProtocolType.MD5:
                    case AuthenticationProtocolType.SHA1:
                        convertedValue = DeviceCredentials.SnmpV3AuthenticationProtocolType.SHA1;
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
            // The default is 3DES for blank, unparseable or other values; both AES and DES map to
            // AES. Parsing ignores case.
            var convertedValue = DeviceCredentials.SnmpV3PrivacyProtocolType.Encrypt3Des;
            PrivacyProtocolType requestPrivacyProtocolType;
            if (!string.IsNullOrWhiteSpace(type) && Enum.TryParse(type, true, out requestPrivacyProtocolType))
            {

                switch (requestPrivacyProtocolType)
                {
                    case PrivacyProtocolType.AES:
                    case PrivacyProtocolType.DES:
                        convertedValue = DeviceCredentials.SnmpV3PrivacyProtocolType.EncryptAes;
                        break;
                    default:
                        break;
                }
            }

            return convertedValue;
        }
    }
}
