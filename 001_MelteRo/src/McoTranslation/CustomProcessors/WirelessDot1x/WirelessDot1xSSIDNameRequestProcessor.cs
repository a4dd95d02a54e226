using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;


namespace McoTranslation.CustomProcessors.WirelessDot1x
{
    /// <summary>
    /// Request processor class for WirelessDot1xSSIDName
    /// </summary>
    public class WirelessDot1xSSIDNameRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Constructor creates MCO request processor object for WirelessDot1xSSIDName
        /// </summary>
        public WirelessDot1xSSIDNameRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) :
            base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Process method form request processor class for WirelessDot1xSSIDName
        /// </summary>
        /// <param name="mcoName"></param>
        /// <returns>bool</returns>
        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                var currRequest = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("WirelessDot1xSSIDName"));
                var value = currRequest.Value;
                // An empty SSID is not rejected here. It is recorded as an SSIDName parameter, and
                // WirelessDot1xSSIDNameResponseProcessor turns that marker into an invalid input
                // failure.
                if (currRequest.Value.Equals(string.Empty))
                {
                    currRequest.AddParameter("SSIDName", value);
                } 
            }
            return true;
        }
    }
}
