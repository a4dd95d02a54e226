/*
 * Rewrites Set requests for the MinTlsVersion and MaxTlsVersion MCOs into one numeric code, then
 * turns device failures in the matching response into result reasons. The request processor reads
 * the device's current value over SNMP with the request's credentials. It stores each MCO's
 * original text under a "minValue" or "maxValue" parameter and overwrites the MCO value with the
 * code. If the combination is rejected, it adds a "ResultReason" parameter set to "InvalidInput".
 * The response processor reads those parameters back from the response MCOs: it restores the
 * original text and marks the entry failed where the request was rejected or the device reported
 * an error.
 */
using MelteRo;
using EapNetworkLib;
using log4net;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace McoTranslation.CustomProcessors.Ciphers
{
    /// <summary>
    /// Request-side processor that acts only on Enterprise-level Set requests from MC version 8.6
    /// up. It reads the device's current value once per call, then rewrites whichever of the two
    /// TLS MCOs are present.
    /// </summary>
    public class TlsVersionRequestProcessorJedi : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Filled from the request on each qualifying call and used only for the version parse that
        /// follows.
        /// </summary>
        string mcVersion;
        /// <summary>
        /// SNMP object read to get the value already on the device; it is the only object this
        /// class reads.
        /// </summary>
        string oid = ".1.3.6.1.4.1.11.2.4.3.20.58.0";
        /// <summary>
        /// Lowest MC version that gets rewriting. The compare uses Version, so it is numeric per
        /// part: "8.10" counts as newer than "8.6", which a plain string compare would get wrong.
        /// </summary>
        private string compareMC = "8.6";
        public TlsVersionRequestProcessorJedi(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Returns true when the request needs no change or was rewritten, and false when the TLS
        /// input is rejected or anything throws. Rejections also leave a "ResultReason" parameter
        /// on the MCO for the response side.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                // A non-Set request falls straight through to return true, with its MCOs left as
                // they are.
                if (mcoRequest.RequestOperationType == RequestOperationType.Set)
                {
                    
                    // Only Enterprise-level MCs are handled; every other level passes through
                    // unchanged with true.
                    if (McoRequest.MCInfo.Level == MCLevel.Enterprise)
                    {
                        
                        mcVersion = mcoRequest.MCInfo.Version?.ToString();
                        // Version.Parse throws on null text or on a single-part string such as
                        // "8". The catch below turns that into a false return.
                        Version mcVersionP = Version.Parse(mcVersion);
                        Version comparemcVersionP = Version.Parse(compareMC);
                        string result = null;
                        // Versions below 8.6 skip all rewriting and return true.
                        if (mcVersionP >= comparemcVersionP)
                        {
                            string maxInput = null;
                            string minInput = null;
                            // Either MCO may be absent. The three blocks below cover both present,
                            // min only and max only. If neither is present, nothing changes.
                            Mco maxInputTlsMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("MaxTlsVersion"));
                            Mco minInputTlsMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("MinTlsVersion"));
                            
                            SnmpManager snmpManagerSet = new SnmpManager();
                            DeviceAddress address = new DeviceAddress { HostAddress = mcoRequest.DeviceAddress };
                            // TotalAttempts counts the first try as well, so a retry limit of 2
                            // gives 3 attempts.
                            SnmpSetting setting = new SnmpSetting(oid)
                            {
                                DeviceCredentials = mcoRequest.DeviceCredentials.NetworkLibraryCredentials,
                                Timeout = mcoRequest.Options.SnmpTimeout,
                                TotalAttempts = mcoRequest.Options.RetryLimit + 1
                            };
                            // A non-empty privacy password switches the setting to SNMPv3 before
                            // reading.
                            if (mcoRequest.DeviceCredentials.SnmpV3PrivacyPassword != String.Empty)
                            {
                                setting.Version = SnmpVersionType.SnmpVersion3;
                                result = snmpManagerSet.GetSettingValue(address, setting);

                            }
                            // This read runs whether or not v3 was chosen. Its value is the one
                            // every switch below uses.
                            result = snmpManagerSet.GetSettingValue(address, setting);
                            Log.Debug("response value present on device " + result);
                            // A null or empty device value skips all rewriting and returns true.
                            // This holds even when both MCOs are present, although that case never
                            // looks at the value.
                            if (!String.IsNullOrEmpty(result))
                            {
                                // Both bounds given: the device value is not needed, because the
                                // requested pair alone fixes the code.
                                if (minInputTlsMco != null && maxInputTlsMco != null)
                                {
                                    var minINput = mcoRequest.mcos;

                                    // As named, maxInput holds the MinTlsVersion text and minInput
                                    // holds the MaxTlsVersion text. So plus reads min first, then
                                    // max, as in "Tls10Tls12".
                                    maxInput = minInputTlsMco.Value?.ToString();
                                    minInput = maxInputTlsMco.Value?.ToString();
                                    // Each MCO keeps its own original text under a parameter
                                    // before its value is overwritten, so the response processor
                                    // can put that text back.
                                    minInputTlsMco.AddParameter("minValue", maxInput);
                                    maxInputTlsMco.AddParameter("maxValue", minInput);
                                    string plus = maxInput + minInput;
                                    // In this table the single versions Tls10, Tls11, Tls12 and
                                    // Tls13 give 2, 4, 8 and 16. A range gives the sum of every
                                    // version it spans, so Tls11 to Tls13 is 4+8+16 = 28. Both
                                    // MCOs receive the same code. Unknown text, or a min later
                                    // than the max, matches no case and leaves both values as
                                    // sent.
                                    switch (plus)
                                    {

                                        case "Tls10Tls10":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "2";
                                            break;

                                        case "Tls10Tls11":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "6";
                                            break;

                                        case "Tls10Tls12":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "14";
                                            break;

                                        case "Tls10Tls13":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "30";
                                            break;

                                        case "Tls11Tls11":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "4";
                                            break;

                                        case "Tls11Tls12":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "12";
                                            break;

                                        case "Tls11Tls13":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "28";
                                            break;

                                        case "Tls12Tls12":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "8";
                                            break;

                                        case "Tls12Tls13":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "24";
                                            break;

                                        case "Tls13Tls13":

                                            minInputTlsMco.Value = maxInputTlsMco.Value = "16";
                                            break;
                                        default:
                                            break;
                                    }

                                    // With these names only the last digit differs, so the compare
                                    // orders them by version. For min Tls12 and max Tls10 it is
                                    // positive, and the request is rejected. Every listed case has
                                    // min no later than max, so a rejected pair was never
                                    // rewritten above.
                                    if (String.Compare(maxInput, minInput) > 0)
                                    {
                                        // The rejection flag goes on the MinTlsVersion MCO only.
                                        // The response processor looks for this value among the
                                        // parameters.
                                        minInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                        Log.Debug("Adding the parameter InvalidInput");
                                        return false;
                                    }
                                }

                                // Only a minimum given: the device value is read as a sum of the
                                // codes 2, 4, 8 and 16. Its largest part is kept as the top, and
                                // every version from the requested minimum up to it is added.
                                if (minInputTlsMco != null && maxInputTlsMco == null)
                                {
                                    var minIput = mcoRequest.mcos;
                                    var maxInput_in = minInputTlsMco.Value;
                                    minInputTlsMco.AddParameter("minValue", maxInput_in);
                                    string minFormatValue = maxInput_in as string;
                                    // Text outside the four names matches no case, so the value is
                                    // left as sent and the call still returns true.
                                    switch (minFormatValue)
                                    {

                                        // For Tls10 every device value is accepted, and only its
                                        // top part matters. For example, 10 = 2+8 gives 2+4+8 =
                                        // 14, and 20 = 4+16 gives 30.
                                        case "Tls10":
                                            switch (result)
                                            {
                                                case "2":
                                                    minInputTlsMco.Value = "2";
                                                    break;
                                                case "4":
                                                case "6":
                                                    minInputTlsMco.Value = "6";
                                                    break;
                                                case "8":
                                                case "10":
                                                case "12":
                                                case "14":
                                                    minInputTlsMco.Value = "14";
                                                    break;
                                                case "16":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                case "20":
                                                case "28":
                                                case "24":
                                                    minInputTlsMco.Value = "30";
                                                    break;
                                                default:
                                                    minInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for minTlsMco");
                                                    return false;
                                            }
                                            break;

                                        case "Tls11":
                                            switch (result)
                                            {
                                                // Only 4 and 6 are listed among values below 8.
                                                // Value 2 falls to the default and is rejected,
                                                // because its top version sits below Tls11.
                                                case "4":
                                                // For example, 10 = 2+8 keeps 8 as the top and gives
                                                // 4+8 = 12.
                                                case "6":
                                                    minInputTlsMco.Value = "4";
                                                    break;
                                                case "8":
                                                case "10":
                                                case "12":
                                                case "14":
                                                    minInputTlsMco.Value = "12";
                                                    break;
                                                case "16":
                                                case "20":
                                                case "28":
                                                case "24":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                    minInputTlsMco.Value = "28";
                                                    break;
                                                default:
                                                    minInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for minTlsMco");
                                                    return false;
                                            }

                                            break;
                                        // Device values under 8 have a top below Tls12, so they
                                        // fall to the default and are rejected. Any value with 16
                                        // in it gives 8+16 = 24.
                                        case "Tls12":
                                            switch (result)
                                            {
                                                case "8":
                                                case "10":
                                                case "12":
                                                case "14":
                                                    minInputTlsMco.Value = "8";
                                                    break;
                                                case "16":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                case "20":
                                                case "28":
                                                case "24":
                                                    minInputTlsMco.Value = "24";
                                                    break;
                                                default:
                                                    minInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for minTlsMco");
                                                    return false;
                                            }

                                            break;
                                        // Only values that include 16 are listed, since Tls13 is
                                        // the only version at or above a Tls13 minimum. The result
                                        // is always 16.
                                        case "Tls13":
                                            switch (result)
                                            {
                                                case "16":
                                                case "18":
                                                case "20":
                                                case "22":
                                                case "24":
                                                case "26":
                                                case "28":
                                                case "30":
                                                    minInputTlsMco.Value = "16";
                                                    break;
                                                default:
                                                    minInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for minTlsMco");
                                                    return false;
                                            }

                                            break;
                                    }
                                }

                                // Only a maximum given: the smallest part of the device value is
                                // kept as the bottom, and every version from it up to the
                                // requested maximum is added. A device value whose smallest part
                                // is above the requested maximum is rejected.
                                if (minInputTlsMco == null && maxInputTlsMco != null)
                                {
                                    var maxInput_In = mcoRequest.mcos;
                                    var minInput_in = maxInputTlsMco.Value;
                                    // As above, the MCO's original text is stored before the value
                                    // is replaced, this time under "maxValue".
                                    maxInputTlsMco.AddParameter("maxValue", minInput_in);
                                    string minFormatValues = minInput_in as string;
                                    switch (minFormatValues)
                                    {

                                        // Only device values that include 2 are accepted, and all
                                        // of them collapse to 2. Values starting at 4 or higher
                                        // lie wholly above a Tls10 maximum.
                                        case "Tls10":
                                            switch (result)
                                            {
                                                case "2":
                                                case "6":
                                                case "10":
                                                case "14":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                    maxInputTlsMco.Value = "2";
                                                    break;
                                                default:
                                                    maxInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for maxTlsMco");
                                                    return false;

                                            }
                                            break;

                                        // Values that include 2 give 2+4 = 6, and values whose
                                        // smallest part is 4 give 4. Values starting at 8 or 16
                                        // fall to the default and are rejected.
                                        case "Tls11":
                                            switch (result)
                                            {
                                                case "2":
                                                case "6":
                                                case "10":
                                                case "14":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                    maxInputTlsMco.Value = "6";
                                                    break;
                                                case "4":
                                                case "12":
                                                case "20":
                                                case "28":
                                                    maxInputTlsMco.Value = "4";
                                                    break;
                                                default:
                                                    maxInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for maxTlsMco");
                                                    return false;
                                            }

                                            break;
                                        // For example, 28 = 4+8+16 keeps 4 and gives 4+8 = 12,
                                        // while 24 = 8+16 gives 8. The value 16 alone sits above
                                        // Tls12 and is rejected.
                                        case "Tls12":
                                            switch (result)
                                            {
                                                case "8":
                                                case "24":
                                                    maxInputTlsMco.Value = "8";
                                                    break;
                                                case "2":
                                                case "6":
                                                case "10":
                                                case "14":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                    maxInputTlsMco.Value = "14";
                                                    break;
                                                case "4":
                                                case "12":
                                                case "20":
                                                case "28":
                                                    maxInputTlsMco.Value = "12";
                                                    break;
                                                default:
                                                    maxInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for maxTlsMco");
                                                    return false;
                                            }

                                            break;
                                        // Every even value from 2 to 30 is accepted here. The
                                        // smallest part decides the bottom: 26 = 2+8+16 gives 30,
                                        // and 24 gives 8+16 = 24.
                                        case "Tls13":
                                            switch (result)
                                            {
                                                case "16":
                                                    maxInputTlsMco.Value = "16";
                                                    break;
                                                case "2":
                                                case "6":
                                                case "10":
                                                case "14":
                                                case "18":
                                                case "22":
                                                case "26":
                                                case "30":
                                                    maxInputTlsMco.Value = "30";
                                                    break;
                                                case "4":
                                                case "12":
                                                case "20":
                                                case "28":
                                                    maxInputTlsMco.Value = "28";
                                                    break;
                                                case "8":
                                                case "24":
                                                    maxInputTlsMco.Value = "24";
                                                    break;
                                                default:
                                                    maxInputTlsMco.AddParameter("ResultReason", "InvalidInput");
                                                    Log.Debug("Adding the parameter InvalidInput for maxTlsMco");
                                                    return false;
                                            }

                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when the rewrite succeeded or nothing applied. Unknown version text also
                // ends up here.
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including a failed version parse, is logged with its type and
                // message, and the request is reported as not processed.
                Log.Error($"Caught exception in TlsVersionRequestProcessor, type is {e.GetType()} and message is {e.Message}");
                return false;
            }
        }
    }
    /// <summary>
    /// Response-side processor for the TLS MCOs on Set. It puts back the text that the request
    /// processor replaced and turns failure details into result codes and reasons.
    /// </summary>
    internal class MaxMinTlsVersionResponseProcessor : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private List<int> bandValues = new List<int>();
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public MaxMinTlsVersionResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Every path, including the catch, returns true. The processor reports its findings only
        /// by changing result fields on the response entries.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {

                // Responses to anything but a Set are left untouched.
                if (operationType == RequestOperationType.Set)
                {
                    // The entry named mcoName is whichever TLS MCO this run is for, so it may be
                    // the max entry despite its variable name. If no entry has that name, the
                    // accesses below throw into the catch.
                    var minMco = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));
                    var activeCiphers = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("ActiveCiphers"));
                    var minTlsMco = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MinTlsVersion"));
                    var maxTlsMco = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("MaxTlsVersion"));
                    // Read before the value is restored, so it still holds the code that was sent,
                    // for example "14", and that code is what the logs below report.
                    var maxValue = minMco.Key.Value?.ToString();
                    string cipherDeatails = minMco.Value.ResultDetails?["FailureDetails"];
                    // Restores the requested text, for example "Tls10", that the request processor
                    // stored under this parameter before writing the code.
                    if (minMco.Key.ParametersDictionary.Keys.Contains("minValue"))
                    {
                        minMco.Key.ParametersDictionary.TryGetValue("minValue", out object minvalue);
                        minMco.Key.Value = minvalue;
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoValue={minvalue} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");
                    }
                    // Only one of the two parameters is added to a given MCO on the request side.
                    // If both were present, this later one would win.
                    if (minMco.Key.ParametersDictionary.Keys.Contains("maxValue"))
                    {
                        minMco.Key.ParametersDictionary.TryGetValue("maxValue", out object maxvalue);
                        minMco.Key.Value = maxvalue;
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoValue={maxvalue} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");

                    }
                    // Device failure text marks the entry InvalidInput with an
                    // "InvalidTlsProtocol" detail but leaves ResultCode as it is. Because of the
                    // else, the request-side rejection below is checked only when none of these
                    // device messages is present.
                    if (cipherDeatails != null && (cipherDeatails.Contains("BadValue error at index") || cipherDeatails.Contains("GeneralError error at index")
                                     || (cipherDeatails.Contains("CommitFailed"))))
                    {
                        minMco.Value.ResultReason = McoResultReason.InvalidInput;
                        minMco.Value.ResultDetails.Add("ResultReason", "InvalidTlsProtocol");
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");
                        PipelineLog.Debug("The reason of InvalidInput: " + maxValue + " is not supported");
                    }
                    else if (minMco.Key.ParametersDictionary.Values.Contains("InvalidInput"))
                    {
                        minMco.Value.ResultCode = McoResultCode.Failed;
                        minMco.Value.ResultReason = McoResultReason.InvalidInput;
                        minMco.Value.ResultDetails.Add("ResultReason", "MinTls version cannot be greater than Maxtls version");
                        PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");
                        PipelineLog.Debug("The reason of InvalidInput: " + maxValue + " is not supported");
                    }

                    // When ActiveCiphers was set in the same request, its failure text is checked
                    // too. A cipher rejection is reported on this TLS entry as a bad protocol and
                    // cipher combination.
                    if (activeCiphers.Key != null)
                    {
                        var activeCiphersMcoValue = activeCiphers.Key.Value?.ToString();
                        string activeCipherDetails = activeCiphers.Value.ResultDetails?["FailureDetails"];
                        if (activeCipherDetails != null)
                        {
                            if (activeCipherDetails.Contains("The given input is invalid") || activeCipherDetails.Contains("InvalidCipherList") ||
                                activeCipherDetails.Contains("GeneralError error at index"))
                            {
                                minMco.Value.ResultCode = McoResultCode.Failed;
                                minMco.Value.ResultReason = McoResultReason.InvalidInput;
                                minMco.Value.ResultDetails.Add("ResultReason", "Invalid Tls Protocol and Ciphers combination");
                                PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");
                                PipelineLog.Debug("The reason of InvalidInput: " + activeCiphersMcoValue + " is not supported");
                            }
                        }

                    }
                    // Only when both bounds were sent together: a CommitFailed on the current
                    // entry is recorded on the MinTlsVersion entry, whichever of the two this run
                    // handles.
                    if (minTlsMco.Key != null && maxTlsMco.Key != null)
                    {
                        string tlsDetails = minMco.Value.ResultDetails?["FailureDetails"];
                        if (tlsDetails != null)
                        {
                            if (tlsDetails.Contains("CommitFailed"))
                            {
                                minTlsMco.Value.ResultCode = McoResultCode.Failed;
                                minTlsMco.Value.ResultReason = McoResultReason.InvalidInput;
                                minTlsMco.Value.ResultDetails.Add("ResultReason", "Invalid Tls Protocol and Ciphers combination");
                                PipelineLog.Debug($"DAT mcoresponse RequestOperation {RequestOperationType.Set} mcoName= {mcoName} mcoResultCode= {minMco.Value.ResultCode} mcoResultReason = {minMco.Value.ResultReason}");
                            }
                        }



                    }

                }


            }
            catch (Exception e)
            {
                // Exceptions are logged at debug level only and never change the returned value.
                Log.Debug($"Current device configuration does not support this\u00A0item. exception = {e}");

            }
            return true;
        }
    }
}
