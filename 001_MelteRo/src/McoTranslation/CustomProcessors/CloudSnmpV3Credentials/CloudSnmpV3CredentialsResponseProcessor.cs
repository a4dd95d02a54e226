/*
 * Adjusts CloudSnmpV3Credentials responses in place. On Get, a ReportedCdmData whose CdmData list
 * is empty turns the whole MCO into a not-supported result with a null value. On Set, every
 * KeyType entry is removed from the SnmpV3Config under DesiredCdmData and CdmData when that config
 * holds more than one entry, such as the one CloudSnmpV3CredentialsRequestProcessor adds.
 * Exceptions are logged and turn into false; otherwise the method returns true.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System.Collections.Generic;
using System.Linq;
using System;
using McoTranslation.CustomProcessors.CdmQuickset;

namespace McoTranslation.CustomProcessors.CloudSnmpV3Credentials
{
    public class CloudSnmpV3CredentialsResponseProcessor : McoResponseProcessor
    {
        // EAP Logger
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public CloudSnmpV3CredentialsResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            try
            {

                //To retrieve the CloudSnmpV3Credentials McoReponse Key and Value
                var cloudSnmpV3ConfigResult = mcoResponse.McoResponses.FirstOrDefault((kvp) => kvp.Key.Name.Equals(mcoName));
                var cloudSnmpV3Credentials = mcoResponse.McoResponses.Keys.FirstOrDefault((r) => r.Name.Equals(mcoName));

                // A null value skips both branches, and the method returns true without changes.
                if (cloudSnmpV3Credentials.Value != null)
                {
                    var cloudSnmpV3Config = cloudSnmpV3Credentials.Value as List<Mco>;

                    // On Get, only the reported side is inspected.
                    if (operationType == RequestOperationType.Get)
                    {
                        //Loop through the MCO Response to find the contents within the mco
                        cloudSnmpV3Config.ToList().ForEach((mco) =>
                        {
                            if (mco.Name.Equals("ReportedCdmData") && mco.Value != null)
                            {
                                (mco.Value as List<Mco>).ToList().ForEach((subMco) =>
                                {
                                    if (subMco.Name.Equals("CdmData") && subMco.Value != null)
                                    {
                                        var SnmpV3ConfigValue = subMco.Value as List<Mco>;
                                        // When the reported CdmData holds no entries, the MCO
                                        // value is set to null and the result becomes
                                        // McoNotSupported with reason None. Clearing Value does
                                        // not disturb the loop, which runs over a ToList copy of
                                        // the list held in cloudSnmpV3Config.
                                        if (SnmpV3ConfigValue.Count == 0)
                                        {
                                            cloudSnmpV3Credentials.Value = null;
                                            cloudSnmpV3ConfigResult.Value.ResultCode = McoResultCode.McoNotSupported;
                                            cloudSnmpV3ConfigResult.Value.ResultReason = McoResultReason.None;
                                        }
                                    }
                                });
                            }
                        });
                    }
                    if (operationType == RequestOperationType.Set)
                    {
                        //if operationType is Set then the response sent should contain DesiredCdmData
                        //Loop through the MCO Response to find the contents within the mco
                        cloudSnmpV3Config.ToList().ForEach((mco) =>
                        {
                            if (mco.Name.Equals("DesiredCdmData") && mco.Value != null)
                            {
                                (mco.Value as List<Mco>).ToList().ForEach((subMco) =>
                                {
                                    if (subMco.Name.Equals("CdmData") && subMco.Value != null)
                                    {
                                        (subMco.Value as List<Mco>).ToList().ForEach((item) =>
                                        {
                                            if (item.Name.Equals("SnmpV3Config") && item.Value != null)
                                            {
                                                var snmpV3Config = item.Value as List<Mco>;
                                                // With a single entry or none, nothing is removed;
                                                // for example, three entries that include KeyType
                                                // leave two.
                                                if (snmpV3Config.Count > 1)
                                                {
                                                    // Iterating a ToList copy lets Remove change
                                                    // snmpV3Config itself without breaking the
                                                    // enumeration, and every entry named KeyType is
                                                    // removed, not just the first.
                                                    snmpV3Config.ToList().ForEach((config) =>
                                                    {
                                                        if (config.Name.Equals("KeyType"))
                                                        {
                                                            //Removing KeyType in snmpV3Config
                                                            snmpV3Config.Remove(config);
                                                        }
                                                    });
                                                }
                                                
                                            }
                                        });
                                    }
                                });
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Builds the same error text as the request processor: type and message, plus the
                // inner message if present. False is then returned.
                string error = "exception type=" + e.GetType().Name + ", message=" + e.Message;
                error = e.InnerException != null ? error + " InnerException= " + e.InnerException.Message : error;
                Log.Error("The details of the error occured for CloudSnmpV3CredentialsResponseProcessor: " + error);
                return false;
            }
            return true;
        }
    }
}
