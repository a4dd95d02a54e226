/*
 * On a Get, turns the device's verdict on the SNMPv3 credentials into the authentication result. A
 * SnmpV3Credentials response whose value is the string "SET_Match" sets SnmpV3Response to Success,
 * and any other value leaves it as it was; the method always returns true.
 */
using System.Linq;
using MelteRo;
using McoTranslation.Utility;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;

namespace McoTranslation.CustomProcessors.SnmpV3Credentials
{
    internal class SnmpV3CredentialsResponseProcessor : McoResponseProcessor
    {
        public SnmpV3CredentialsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType.Equals(RequestOperationType.Get))
            {
                var getMcoResult = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("SnmpV3Credentials"));
                // The comparison is exact and case-sensitive, so "set_match" does not count.
                if ((string)getMcoResult.Key.Value == "SET_Match")
                {
                    mcoResponse.DeviceAuthenticationResponse.SnmpV3Response = CredentialAuthenticationResponse.Success;  
                }
            }
            return true;
        }
    }
}
