/*
 * Sets the device's active cipher list over SNMP from a list of cipher names, then reads it back
 * to verify it. Requested names are checked against a fixed name-to-code table, and RC4 ciphers
 * are refused when the previous result is "True". The matching codes are reduced to those the
 * device reports as available and written as one comma-separated string. The read-back decides
 * Success or SetVerifyFailed, and the request value is replaced with the names of the codes
 * actually sent.
 */
using MelteRo.Pipes;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteRo.Steps
{
    using EapNetworkLib;
    using McoTranslation.Message;

    internal class PipelineStepSetActiveCiphers : PipelineStep
    {
        public const string availableCiphersOid = "1.3.6.1.4.1.11.2.4.3.20.75.0";
        /// <summary>
        /// The available-ciphers OID is read to learn which codes the device offers; the
        /// active-ciphers OID is written and then read back.
        /// </summary>
        public const string activeCiphersOid = "1.3.6.1.4.1.11.2.4.3.20.74.0";

        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Gets or sets the snmp manager.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager { private get { return snmpManager ?? NetworkManager.Instance; } set { snmpManager = value; } }

        protected override bool Execute(out object stepResult)
        {
            //ChiperDic
            try
            {
                // Maps each accepted cipher name to the code string the device uses in its
                // comma-separated lists. Names match exactly and case-sensitively. The table's
                // enumeration order, not the request order, sets the order in which codes are
                // written.
                Dictionary<string, string> dictCiphers = new Dictionary<string, string>();
                dictCiphers.Add("AES256-GCM-SHA384", "0x009d");
                dictCiphers.Add("AES256-SHA256", "0x003d");
                dictCiphers.Add("AES256-SHA", "0x0035");
                dictCiphers.Add("DES-CBC3-SHA", "0x000a");


                dictCiphers.Add("AES128-GCM-SHA256", "0x009c");
                dictCiphers.Add("AES128-SHA256", "0x003c");
                dictCiphers.Add("AES128-SHA", "0x002f");
                dictCiphers.Add("RC4-SHA", "0x0005");
                dictCiphers.Add("RC4-MD5", "0x0004");

                dictCiphers.Add("EDH-RSA-DES-CBC-SHA", "0x0015");
                dictCiphers.Add("EDH-RSA-DES-CBC3-SHA", "0x0016");

                dictCiphers.Add("DHE-RSA-AES128-SHA256", "0x0067");
                dictCiphers.Add("DHE-RSA-AES256-GCM-SHA384", "0x009f");
                dictCiphers.Add("DHE-RSA-AES256-SHA256", "0x006b");
                dictCiphers.Add("DHE-RSA-AES256-SHA", "0x0039");
                dictCiphers.Add("DHE-RSA-AES128-GCM-SHA256", "0x009e");
                dictCiphers.Add("DHE-RSA-AES128-SHA", "0x0033");


                dictCiphers.Add("ECDHE-RSA-AES256-GCM-SHA384", "0xc030");
                dictCiphers.Add("ECDHE-RSA-AES256-SHA384", "0xc028");
                dictCiphers.Add("ECDHE-RSA-AES256-SHA", "0xc014");
                dictCiphers.Add("ECDHE-RSA-AES128-GCM-SHA256", "0xc02f");
                dictCiphers.Add("ECDHE-RSA-AES128-SHA256", "0xc027");
                dictCiphers.Add("ECDHE-RSA-AES128-SHA", "0xc013");
                dictCiphers.Add("ECDHE-RSA-RC4-SHA", "0xc011");
                dictCiphers.Add("ECDHE-RSA-DES-CBC3-SHA", "0xc012");

                dictCiphers.Add("TLS_AES_128_GCM_SHA256", "0x1301");
                dictCiphers.Add("TLS_AES_256_GCM_SHA384", "0x1302");
                dictCiphers.Add("TLS_AES_128_CCM_SHA256", "0x1304");

                dictCiphers.Add("ECDHE-ECDSA-AES256-GCM-SHA384", "0xc02c");
                dictCiphers.Add("ECDHE-ECDSA-AES256-SHA384", "0xc024");
                dictCiphers.Add("ECDHE-ECDSA-AES256-SHA", "0xc00a");

                dictCiphers.Add("ECDHE-ECDSA-AES128-GCM-SHA256", "0xc02b");
                dictCiphers.Add("ECDHE-ECDSA-AES128-SHA256", "0xc023");
                dictCiphers.Add("ECDHE-ECDSA-AES128-SHA", "0xc009");

                object valueToSet;
                // valueToSet may arrive as a pipe-separated string or as a List<string>. A list
                // has no "|" in its ToString, so it is joined with "|" first. A single name given
                // as a plain string passes through unchanged.
                Pipeline.Parameters.TryGetValue("valueToSet", out valueToSet);
                if (!valueToSet.ToString().Contains("|"))
                {
                    var stringList = valueToSet as List<string>;
                    string stringVal = "";
                    if (stringList != null)
                    {

                        foreach (string s in stringList)
                        {

                            stringVal += s + "|";
                        }
                        valueToSet = stringVal.TrimEnd('|');
                    }
                }
                string[] multipleValueToSet = valueToSet.ToString().Split('|');
                // Every name must be in the table. One unknown name, including the empty entry
                // left by a trailing "|", fails the whole request with InvalidInput before
                // anything is sent.
                if (!multipleValueToSet.All(i => dictCiphers.Keys.Contains(i)))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string resultDetails = string.Format("The given input is invalid");
                    Log.Error(resultDetails);
                    AddResultDetails(resultDetails);
                    stepResult = "";
                    return false;
                }
                //if fips is enabled we cannot set RC4-SHA and RC4-MD5 to the device.
                if (Pipeline.LastResult?.ToString() == "True")
                {
                    if ((multipleValueToSet.Contains("RC4-SHA") || multipleValueToSet.Contains("RC4-MD5")))
                    {
                        Pipeline.Result = McoResultCode.Failed;
                        Pipeline.ResultReason = McoResultReason.CipherNotConfiguredFipsEnabled;
                        string resultDetails = string.Format("Fips is enabled so not able to set RC4-SHA and RC4-MD5");
                        Log.Error(resultDetails);
                        AddResultDetails(resultDetails);
                        stepResult = "";
                        return false;
                    }
                }
                List<string> cValue = new List<string>();
                // Collects the code for each requested name. The table is the outer loop and the
                // request the inner one, so codes come out in table order. Example:
                // "AES128-SHA|AES256-SHA" yields the AES256-SHA code first, then the AES128-SHA
                // code.
                dictCiphers.ToList().ForEach(delegate (KeyValuePair<string, string> vlist) { multipleValueToSet.ToList().ForEach(delegate (string item) { if (dictCiphers.ContainsKey(item) && item == vlist.Key) { cValue.Add(vlist.Value); } }); });

                List<string> availableCipherList = new List<string>();
                var availableCipher = string.Empty;
                //Device available cipher has to be filter out and check with available list to set on the device.

                availableCipher = SnmpManager.GetSnmpValue(Pipeline, availableCiphersOid, "OctetString");

                // A null or empty available list means the device does not support this item.
                if (string.IsNullOrEmpty(availableCipher))
                {
                    throw new EapItemNotSupportedException();
                }
                // The device list is split on commas without trimming, so a code matches only if
                // the device returns it with no spaces around it.
                availableCipherList = availableCipher.Split(',').ToList();

                List<string> ordersCipherList = new List<string>();
                // Keeps only the codes the device offers, in the table order from above. Requested
                // ciphers the device lacks are dropped without an error.
                foreach (string id in cValue)
                {
                    if (availableCipherList.Contains(id))
                    {
                        ordersCipherList.Add(id);
                    }
                }

                cValue = ordersCipherList;

                // Example: if "0x0035" and "0x002f" are both available, the written value is
                // "0x0035,0x002f". If none are available, an empty string is written.
                var result = string.Join(",", cValue);

                List<string> activeCiphersList = new List<string>();
                var returnResult = string.Empty;

                // The write is followed by a fresh read of the same OID, so verification uses what
                // the device actually stored.
                this.SnmpManager.SetSnmpValue(
                                Pipeline,
                                activeCiphersOid,
                                "OctetString",
                                result,
                                false,
                                IgnoreExceptions);
                returnResult = SnmpManager.GetSnmpValue(Pipeline, activeCiphersOid, "OctetString");
                activeCiphersList = (returnResult != null) ? returnResult.Split(',').ToList() : null;

                List<string> returnValue = new List<string>();


                // Maps the sent codes back to their names without duplicates. This list, not the
                // original request, is stored on ConfigItemRequest.Value below.
                dictCiphers.ToList().ForEach(delegate (KeyValuePair<string, string> vlist) { cValue.ToList().ForEach(delegate (string item) { if (dictCiphers.ContainsValue(item) && item == vlist.Value && !returnValue.Contains(vlist.Key)) { returnValue.Add(vlist.Key); } }); });

                // Verification passes when every sent code appears in the read-back list; extra
                // active codes on the device do not matter. An empty sent list passes without the
                // read-back being examined.
                if (cValue.All(i => activeCiphersList.Contains(i)))
                {
                    Pipeline.Result = McoResultCode.Success;
                    Pipeline.ResultReason = McoResultReason.None;
                    stepResult = result;
                }
                else
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    string resultDetails = string.Format("Set Verification Failed, Requested Value and Device value doesn't match ");
                    Log.Error(resultDetails);
                    AddResultDetails(resultDetails);
                    stepResult = "";
                }
                Pipeline.ConfigItemRequest.Value = returnValue;
                // Whatever the verification outcome, the step returns true and passes LastResult
                // on. Success or failure is carried in Pipeline.Result and ResultReason.
                stepResult = Pipeline.LastResult;
                return true;
            }
            catch (SnmpSettingException snmpsex)
            {
                string details = string.Format("PipelineStepSetActiveCiphers failed", snmpsex.Message);

                Log.Error(details);

                this.AddResultDetails(details);
                // Other SNMP setting errors return false with an empty result.
                if (snmpsex.InnerException != null && (snmpsex.InnerException.Message.Contains("NoSuchName") || snmpsex.InnerException.Message.Contains("NoSuchInstance")) || snmpsex.Message.Contains("NoSuchName") || snmpsex.Message.Contains("NoSuchInstance"))
                {
                    Log.Debug("message=Converted NoSuch to ItemNotSupported for oid" + availableCiphersOid);
                    throw new EapItemNotSupportedException();
                }
                stepResult = string.Empty;
                return false;
            }
            catch (Exception ex)
            {
                string details = string.Format("PipelineStepSetActiveCiphers failed", ex.Message);

                Log.Error(details);
                throw;
            }
        }
    }
}
