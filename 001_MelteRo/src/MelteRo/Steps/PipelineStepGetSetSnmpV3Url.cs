/*
 * Locates the device's SNMPv3 configuration endpoint from a network-interface listing and reads
 * it. Execute takes Pipeline.LastResult as the JSON listing. SnmpV3Account gathers every link
 * whose rel is snmpv3Config and tries them in order through SnmpV3CdmGetMethod, which stores the
 * first successful body in the shared response field. Subclasses reuse SnmpV3Account to find the
 * URL they then write to, so this GET also runs before their set.
 */
using MelteRo.Pipes;
using static MelteRo.Steps.Cdm.Snmp;
using EapNetworkLib;
using log4net;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepGetSetSnmpV3Url : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Calls made through XmlRest go to the assigned instance when one has been set, and to
        /// NetworkManager otherwise.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return xmlRest != null ? xmlRest : NetworkManager;
            }
            set
            {
                xmlRest = value;
            }
        }

        protected override bool Execute(out object stepResult)
        {
            //get the snmpv3 base uri from network interface
            var urlResponse = (string)Pipeline.LastResult;
            SnmpV3Account(urlResponse);
            string outStepResponse;
            // response is still empty when no snmpv3Config link exists or every GET ended in
            // NotFound, and the item is then reported as unsupported.
            if (!string.IsNullOrEmpty(response))
            {
                outStepResponse=response;
            }
            else {
                throw new EapItemNotSupportedException();
            }
            stepResult = outStepResponse;
            return true;
        }

        public string SnmpV3Account(string urlResponse)
        {
            var items = new List<string>();
            string url = string.Empty;
            //Get all Network Interface objects into a list
            var networkinterface = JsonConvert.DeserializeObject<Rootobject>(urlResponse).networkInterfaces.ToList();
            Action<Networkinterface> action = item =>
            {
                item.links.ForEach(dd =>
                {
                    if (dd.rel == "snmpv3Config")
                    {
                        items.Add(dd.href);
                    }
                });
            };
            networkinterface.ForEach(action);
            // Links are tried in listing order and the loop stops at the first successful GET. If
            // every link fails with NotFound, url holds the last link tried, and with no links it
            // stays empty.
            foreach (var item in items)
            {
                url = item;
                var success=SnmpV3CdmGetMethod(item);
                if (success)
                { break; }
            }
            return url;
        }

        public bool SnmpV3CdmGetMethod(string url)
        {
            try
            {
                response = XmlRest.GetRawData(Pipeline, url).Content;
                return true;
            }
            catch (Exception e)
            {
                var exceptionMessage = "exception type=" + e.GetType().Name + ", message=" + e.Message; 
                exceptionMessage = e.InnerException != null ? exceptionMessage + " InnerException= " + e.InnerException.Message : exceptionMessage;
                Log.Info("The details of the error occured for PipelineStepGetSetSnmpV3Url : exception type=" + e.GetType().Name + ", exception message=" + e.Message);
                AddResultDetails(exceptionMessage);
                // Only errors whose text contains NotFound are absorbed. They mark the result
                // McoNotSupported and return false so the caller moves to the next link; any other
                // exception propagates.
                if (exceptionMessage.Contains("NotFound"))
                {
                    Pipeline.Result = McoResultCode.McoNotSupported;
                    Pipeline.ResultReason = McoResultReason.None;
                    return false;
                }
                throw e;
            }
        }
        string response = string.Empty;
    }
}
