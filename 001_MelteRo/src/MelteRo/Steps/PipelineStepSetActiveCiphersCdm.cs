/*
 * Writes a filtered set of cipher names to the device and reads it back to confirm the change. The
 * requested ValueToSet list is first reduced to the names also present in PossibleCiphersSupport.
 * The request is rejected when nothing remains, or when FIPS mode is on and a FIPS-blocked cipher
 * is requested. Otherwise it is serialized either as a cloud desired-state document or as a full
 * protocol settings object that echoes the values read from Pipeline.LastResult. The payload is
 * sent through XmlRest.SetRawData, and VerifyMethodForCloud or VerifyMethod, chosen by the same
 * cloud-connection test, decides between success and SetVerifyFailed.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MelteRo.Steps
{
    class PipelineStepSetActiveCiphersCdm : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// This is the network access used by Execute and by both verify methods. When nothing has
        /// been assigned, the getter falls back to NetworkManager.Instance, so assigning a value
        /// redirects every read and write in this step.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return this.xmlRest ?? NetworkManager.Instance;
            }
            set
            {
                this.xmlRest = value;
            }
        }

        protected override bool Execute(out object stepResult)
        {
            string responsetemp = null;
            bool flag = false;
            string result = string.Empty;
            try
            {
                object valueToSet;
                this.Pipeline.Parameters.TryGetValue("ValueToSet", out valueToSet);
                object temp;
                this.Pipeline.Parameters.TryGetValue("url", out temp);
                object temp1;
                this.Pipeline.Parameters.TryGetValue("FipsModeSupport", out temp1);
                object temp2;
                this.Pipeline.Parameters.TryGetValue("PossibleCiphersSupport", out temp2);
                var url = temp?.ToString();
                var fipsModeSupport = temp1?.ToString();
                var possibleCiphersSupport = temp2?.ToString();
                // LastResult holds the device's current settings JSON. The version, protocol
                // bounds, FIPS flag and elliptic curve read from it are carried unchanged into the
                // non-cloud payload.
                object json = this.Pipeline.LastResult;
                JObject.Parse(json?.ToString());
                JToken tokenVersion = JObject.Parse(json?.ToString()).SelectToken("version");
                JToken minProtocolVersion = JObject.Parse(json?.ToString()).SelectToken("minProtocolVersion");
                JToken maxProtocolVersion = JObject.Parse(json?.ToString()).SelectToken("maxProtocolVersion");
                var minVersion = minProtocolVersion?.ToString();
                var maxVersion = maxProtocolVersion?.ToString();
                // When the FipsModeSupport parameter is the string "false", the device value is
                // not read and FIPS is treated as off, which also skips the FIPS cipher check
                // below. Otherwise the JSON must contain a fipsMode token.
                var fipsMode = (fipsModeSupport == "false" ? "false" : JObject.Parse(json?.ToString()).SelectToken("fipsMode").ToString());
                JToken tokenCiphers = JObject.Parse(json?.ToString()).SelectToken("ciphers");
                JToken tokenEllipticCurve = JObject.Parse(json?.ToString()).SelectToken("ellipticCurve");

                // A missing ValueToSet leaves the filtered list empty and ends in the InvalidInput
                // failure. PossibleCiphersSupport has to be supplied because it is split directly.
                List<string> activeCiphers = valueToSet != null ? valueToSet.ToString().Split('|').ToList() : null;
                List<string> PossibleCiphers = new List<string>(possibleCiphersSupport.Split('|'));
                var address = this.Pipeline.Access.Address;

                List<string> ciphers = new List<string>();
                // The order and duplicates of the request are kept. For example, ValueToSet
                // "A|X|B" with PossibleCiphersSupport "A|B|C" yields "A|B", and a request with no
                // supported names yields an empty string.
                foreach (string val in activeCiphers ?? new List<string>())
                {
                    if (PossibleCiphers.Contains(val))
                    {
                        ciphers.Add(val);
                    }
                }
                activeCiphers = ciphers;

                string activeCiphersString = string.Join("|", activeCiphers);

                if (string.IsNullOrEmpty(activeCiphersString))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string message = string.Format("The given input is invalid");
                    Log.Error(message);
                    this.AddResultDetails(message);
                    stepResult = string.Empty;
                    return false;
                }
                // fipsMode is compared with the exact string "true", so a value in any other
                // letter case does not trigger the FIPS cipher check.
                if((fipsMode != null? fipsMode.ToString():null) == "true")
                {
                    if (activeCiphers.Contains("RC4-SHA") || activeCiphers.Contains("RC4-MD5") || activeCiphers.Contains("EDH-RSA-DES-CBC-SHA"))
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.CipherNotConfiguredFipsEnabled;
                        string message = string.Format("Fips is enabled so not able to set RC4-SHA and RC4-MD5 and EDH-RSA-DES-CBC-SHA");
                        Log.Error(message);
                        this.AddResultDetails(message);
                        stepResult = string.Empty;
                        return false;
                    }
                }

                // A cloud-connected device receives only the cipher list, under
                // state.desired.cdmData. Any other address gets the complete settings object, in
                // which absent tokens are written as JSON null because the serializer's default
                // null handling keeps them.
                if (!string.IsNullOrWhiteSpace(address) && DeviceAddress.IsCloudConnected(address))
                {
                    responsetemp = JsonConvert.SerializeObject(new CloudActiveCiphers
                    {
                        state = new State
                        {
                            desired = new Desired
                            {
                                cdmData = new CdmData
                                {
                                    ciphers = SetArrayValues(activeCiphersString)
                                }
                            }
                        }
                    });
                }
                else
                {
                    responsetemp = JsonConvert.SerializeObject(new ProtocolVersionsProperty
                    {
                        Version = tokenVersion?.ToString(),
                        Ciphers = SetArrayValues(activeCiphersString),
                        minProtocolVersion = minVersion,
                        maxProtocolVersion = maxVersion,
                        EllipticCurve = tokenEllipticCurve?.ToString(),
                        FipsMode = fipsMode?.ToString()
                    });
                }
                // Parsing and reprinting produces the indented form that VerifyMethod later
                // compares against, so the written text and the comparison text come from the same
                // JObject.
                JObject JSONParsedValue = JObject.Parse(responsetemp);
                result = this.XmlRest.SetRawData(this.Pipeline, url, JSONParsedValue.ToString()).Content;
                // The cloud path compares only the joined cipher names selected by the jsonPath
                // parameter. The other path compares the full document read back from url.
                flag = !string.IsNullOrWhiteSpace(address) && DeviceAddress.IsCloudConnected(address) ? this.VerifyMethodForCloud(url, activeCiphersString?.ToString(), out flag) : this.VerifyMethod(url, JSONParsedValue, out flag);
                if (flag)
                {
                    this.Pipeline.Result = McoResultCode.Success;
                    this.Pipeline.ResultReason = McoResultReason.None;
                }
                else
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    stepResult = string.Empty;
                    this.AddResultDetails("Set Verification Failed, Requested Value and Device value doesn't match ");
                    PipelineStep.Log.Error("Set Verify Error for " + "PipelineStepSetActiveCiphersDunes");
                    return false;
                }
                // The request value is recorded only after verification succeeds, and it is the
                // filtered list rather than the raw request.
                Pipeline.ConfigItemRequest.Value = ciphers;

            }

            catch (JsonSerializationException e)
            {
                this.AddResultDetails("Invalid json obtained from the device");
                PipelineStep.Log.Error("Error in " + "Json Serialization for " + "PipelineStepSetActiveCiphersDunes" + ": " + string.Format("exception= {0}, ", e) + string.Format("The value from device is  {0}", this.Pipeline.LastResult));
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
            catch (JsonReaderException jsonReaderException)
            {
                this.AddResultDetails("Invalid json format obtained from the device");
                PipelineStep.Log.Error("Exception occurs while parsing the json for" + " PipelineStepSetActiveCiphersDunes" + ": " + string.Format("exception= {0}, ", jsonReaderException) + string.Format("The value from device is  {0}", this.Pipeline.LastResult));
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.InvalidJsonFormat;
                stepResult = this.Pipeline.LastResult;
                return false;
            }
            catch (JsonException e)
            {
                stepResult = "";
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                PipelineStep.Log.Error(string.Format("Invalid JsonFormat Input: exception {0}", e));
                this.AddResultDetails(e.Message);
                return false;
            }

            stepResult = result;
            return true;

        }


        /// <summary>
        /// Reads url again, selects every token matching the jsonPath parameter and joins their
        /// text with "|". The check passes only when that string equals valueToVerify, so device
        /// tokens "A" and "B" match "A|B" but not "B|A". The jsonPath parameter must be present.
        /// The result is both returned and written to flag.
        /// </summary>
        public bool VerifyMethodForCloud(string url, string valueToVerify, out bool flag)
        {
            flag = false;
            object temp;
            this.Pipeline.Parameters.TryGetValue("jsonPath", out temp);
            string responseState = XmlRest.GetRawData(this.Pipeline, url).Content?.ToString();
            List<object> tokenVersion = JObject.Parse(responseState).SelectTokens(temp.ToString()).Select(s => (object)s).ToList();
            string value = string.Join<object>("|", tokenVersion);
            if (string.Compare(valueToVerify.ToString(), value.ToString()) == 0)
                flag = true;
            return flag;
        }

        /// <summary>
        /// Passes only when the reprinted JSON read from url is textually identical to the written
        /// object. Any extra property, different property order or changed value in the device
        /// response therefore counts as a mismatch.
        /// </summary>
        public bool VerifyMethod(string url, JObject response, out bool flag)
        {
           flag = false;
           if (string.Compare(JObject.Parse(XmlRest.GetRawData(this.Pipeline, url).Content).ToString(), response.ToString()) == 0)
                flag = true;
           return flag;
        }



        /// <summary>
        /// This is the non-cloud payload. Each property is emitted under the lower-case JSON name
        /// in its attribute, and both protocol bounds are typed as object but filled with the
        /// strings read from the device.
        /// </summary>
        internal class ProtocolVersionsProperty
        {
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }

            [JsonProperty(PropertyName = "ciphers")]
            public List<string> Ciphers { get; set; }

            [JsonProperty(PropertyName = "minProtocolVersion")]
            public object minProtocolVersion { get; set; }

            [JsonProperty(PropertyName = "maxProtocolVersion")]
            public object maxProtocolVersion { get; set; }

            [JsonProperty(PropertyName = "ellipticCurve")]
            public string EllipticCurve { get; set; }

            [JsonProperty(PropertyName = "fipsMode")]
            public string FipsMode { get; set; }

        }
        /// <summary>
        /// These types are nested inside the step, so within this class State, Desired and CdmData
        /// resolve to them rather than to the namespace-level types of the same names used by the
        /// fax-receive set step. Without attributes they serialize under their own lower-case
        /// names, giving {"state":{"desired":{"cdmData":{"ciphers":[...]}}}}.
        /// </summary>
        internal class CloudActiveCiphers
        {
            public State state { get; set; }
        }

        internal class State
        {
            public Desired desired { get; set; }
        }

        internal class Desired
        {
            public CdmData cdmData { get; set; }
        }

        internal class CdmData
        {
            public List<string> ciphers { get; set; }
        }
    }
}
