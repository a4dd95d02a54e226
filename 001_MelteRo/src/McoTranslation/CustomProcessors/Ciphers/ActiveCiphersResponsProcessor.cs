/*
 * Post-processes a device response for cipher settings. On a Set it checks the failure details of
 * the named response and, when they hold one of three known error texts, marks that response as
 * failed with invalid input. On a Get it gathers comma-separated hex cipher codes from either the
 * ActiveCiphers list or the AvailableCiphers string. It then replaces the response value with the
 * matching suite names. Any exception is logged at debug level, and Process returns true in every
 * case.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.Ciphers
{
    /// <summary>
    /// Reads and rewrites entries of the inherited mcoResponse, picking the McoResponses pair whose
    /// key name matches the requested name.
    /// </summary>
    internal class ActiveCiphersResponsProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        private List<int> bandValues = new List<int>();

        public ActiveCiphersResponsProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
                : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {

            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    // The query is lazy and runs again at each FirstOrDefault below, so every step
                    // acts on the first pair whose key name matches mcoName.
                    var McoPair = mcoResponse.McoResponses.Where(a => a.Key.Name.Equals(mcoName));

                    var val = McoPair.FirstOrDefault().Key.Value?.ToString();
                    // The null-conditional gives null when there are no result details, and a null
                    // here skips the reclassification.
                    var val1 = McoPair.FirstOrDefault().Value.ResultDetails?["FailureDetails"];

                    if (val1 != null)
                    {
                        if (val1.Contains("The given input is invalid") || val1.Contains("CommitFailed error at index") || val1.Contains("GeneralError error at index"))
                        {
                            McoPair.FirstOrDefault().Value.ResultDetails.Add("ResultReason", "InvalidCipherList");
                            // This is logged before the next two lines overwrite the code and
                            // reason, so the log records the values the device returned.
                            PipelineLog.Debug(string.Format("DAT mcoresponse RequestOperation {0} mcoName= {1} mcoResultCode= {2} mcoResultReason = {3} ", RequestOperationType.Set, mcoName, McoPair.FirstOrDefault().Value.ResultCode, McoPair.FirstOrDefault().Value.ResultReason));
                            PipelineLog.Debug("The reason of InvalidInput : " + val + "is not supported");
                            McoPair.FirstOrDefault().Value.ResultCode = McoResultCode.Failed;
                            McoPair.FirstOrDefault().Value.ResultReason = McoResultReason.InvalidInput;
                        }
                    }
                    
                }
                if (operationType == RequestOperationType.Get)
                {
                    var mco = mcoResponse.McoResponses.Keys.FirstOrDefault(subMco => subMco.Name.Equals(mcoName));
                    string[] listCipher = null;
                    if (mco.Name.Equals("ActiveCiphers"))
                    {
                        // ActiveCiphers arrives as a list, and each element is split on commas and
                        // appended, so the elements "0x009d,0x002f" and "0xc030" give three codes.
                        List<object> c = mco.Value as List<object>;
                        c.ToList().ForEach(val => {

                            listCipher = (listCipher ?? new string[0]).Concat(val.ToString().Split(',')).ToArray();
                        });
                    }
                    if (mco.Name.Equals("AvailableCiphers"))
                    {
                        // AvailableCiphers arrives as a single comma-separated string.
                        listCipher = mco.Value.ToString().Split(',');
                    }

                    if (mco != null && (listCipher.Count() >= 1))
                    {
                        List<string> cValue = new List<string>();
                        // Maps hex code text to a suite name. The match is exact, so input codes
                        // must use the same case and have no spaces around the commas.
                        var dictCiphers = new Dictionary<string,string>();
                        dictCiphers.Add("0x009d", "AES256-GCM-SHA384");
                        dictCiphers.Add("0x003d", "AES256-SHA256");
                        dictCiphers.Add("0x0035", "AES256-SHA");
                        dictCiphers.Add("0x000a", "DES-CBC3-SHA");
                        dictCiphers.Add("0x009c", "AES128-GCM-SHA256");
                        dictCiphers.Add("0x003c", "AES128-SHA256");
                        dictCiphers.Add("0x002f", "AES128-SHA");
                        dictCiphers.Add("0x0005", "RC4-SHA");
                        dictCiphers.Add("0x0004", "RC4-MD5");
                        dictCiphers.Add("0x0015", "EDH-RSA-DES-CBC-SHA");
                        dictCiphers.Add("0x0016", "EDH-RSA-DES-CBC3-SHA");
                        dictCiphers.Add("0x0067", "DHE-RSA-AES128-SHA256");
                        dictCiphers.Add("0x009f", "DHE-RSA-AES256-GCM-SHA384");
                        dictCiphers.Add("0x006b", "DHE-RSA-AES256-SHA256");
                        dictCiphers.Add("0x0039", "DHE-RSA-AES256-SHA");
                        dictCiphers.Add("0x009e", "DHE-RSA-AES128-GCM-SHA256");
                        dictCiphers.Add("0x0033", "DHE-RSA-AES128-SHA");
                        dictCiphers.Add("0xc030", "ECDHE-RSA-AES256-GCM-SHA384");
                        dictCiphers.Add("0xc028", "ECDHE-RSA-AES256-SHA384");
                        dictCiphers.Add("0xc014", "ECDHE-RSA-AES256-SHA");
                        dictCiphers.Add("0xc02f", "ECDHE-RSA-AES128-GCM-SHA256");
                        dictCiphers.Add("0xc027", "ECDHE-RSA-AES128-SHA256");
                        dictCiphers.Add("0xc013", "ECDHE-RSA-AES128-SHA");
                        dictCiphers.Add("0xc011", "ECDHE-RSA-RC4-SHA");
                        dictCiphers.Add("0xc012", "ECDHE-RSA-DES-CBC3-SHA");
                        dictCiphers.Add("0x1301", "TLS_AES_128_GCM_SHA256");
                        dictCiphers.Add("0x1302", "TLS_AES_256_GCM_SHA384");
                        dictCiphers.Add("0x1304", "TLS_AES_128_CCM_SHA256");
                        dictCiphers.Add("0xc02c", "ECDHE-ECDSA-AES256-GCM-SHA384");
                        dictCiphers.Add("0xc024", "ECDHE-ECDSA-AES256-SHA384");
                        dictCiphers.Add("0xc00a", "ECDHE-ECDSA-AES256-SHA");
                        dictCiphers.Add("0xc02b", "ECDHE-ECDSA-AES128-GCM-SHA256");
                        dictCiphers.Add("0xc023", "ECDHE-ECDSA-AES128-SHA256");
                        dictCiphers.Add("0xc009", "ECDHE-ECDSA-AES128-SHA");

                        // For each table entry, every input code equal to its key adds that
                        // entry's name. Unknown codes are dropped, a repeated code adds its name
                        // twice, and the names are grouped by table entry rather than following
                        // the input order. For example, ["0x002f","0xffff","0x009d"] yields the
                        // names for 0x009d and 0x002f only.
                        dictCiphers.ToList().ForEach(vlist => {
                            listCipher.ToList().ForEach(item =>
                            {
                                if (dictCiphers.ContainsKey(item) && item == vlist.Key)
                                {
                                    cValue.Add(vlist.Value);
                                }
                            });
                        });
                        // The response value becomes a list of names, which is empty when no code
                        // matched.
                        mco.Value = cValue;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from either branch ends here and is only logged, and the caller
                // still receives true.
                Log.Debug(string.Format("Current device configuration does not support this\u00A0item. exception = {0}", e));
            }

            return true;
        }
    }
}
