/*
 * Before a Set, checks whether enabling the time service would leave the device without an NTP
 * server, and if so marks the TimeServiceStatus item so that TimeServiceResponseCdm can fail it.
 * The device's current clock configuration is fetched through the CDM helper, and its ntpServer
 * field is read.
 */
using System;
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using McoTranslation.CustomProcessors.GetCdmUrl;
using MelteRo;
using EapNetworkLib;


namespace McoTranslation.CustomProcessors.TimeServiceCdm
{
    class TimeServiceCdmProcessor : McoRequestProcessor
    {
        internal const string serviceUrlPathClockConfig = "clock.configuration";

        public TimeServiceCdmProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        
        public override bool Process(string mcoName)
        {
            var timeServiceEnableOrDisabled = this.mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("TimeServiceStatus"));

            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // Fetches the clock.configuration document from the device on every Set, even when
                // no flag ends up being added; a missing ntpServer field gives null, which counts
                // as empty below.
                var timeServiceAddress = ((JToken)JObject.Parse(GetCdmUrlRequestProcessor.GetValuesFromDevice(GetCdmUrlRequestProcessor.GetCdmUrl(this.mcoRequest, serviceUrlPathClockConfig), mcoRequest))).SelectToken("ntpServer")?.ToString();

                // Flags only when TimeServiceStatus is the sole item in the request, its value is
                // Enabled, and the device reports no server address; a request carrying other
                // items is left alone.
                if (mcoRequest.mcos.Count == 1 && timeServiceEnableOrDisabled.Value.Equals("Enabled") && String.IsNullOrEmpty(timeServiceAddress))
                {
                    // TimeServiceResponseCdm checks only for the presence of this parameter, not
                    // its value.
                    mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("TimeServiceStatus")).AddParameter("ServerPresent", "False");
                }     
            }
           
            return true;
        }
    }
}
