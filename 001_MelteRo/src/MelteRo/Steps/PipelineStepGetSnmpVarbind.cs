/*
 * Reads the varbind list that AddSnmpVarbind stored under the operand's name, fetches every value
 * from the device and returns the list of result settings as the step result. Settings marked v2c
 * that are not walks are switched to v1 and sent together in one request. If that request fails
 * with any exception other than the three rethrown HTTP and Wpp ones, each of those settings is
 * sent alone with its version set back to v2c. The remaining settings are then fetched in one more
 * request and appended. SNMP setting errors and timeouts either fail the step or, with
 * IgnoreExceptions, are absorbed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Reflection;
using EapNetworkLib;

using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline Step to get multiple varbind values from the SNMP data, using the same
    /// Access Address information for each request.
    /// </summary>
    [EapPipelineStep("GetSnmpVarbind")]
    internal class PipelineStepGetSnmpVarbind : PipelineStep
    {
        #region Var

        private INetworkManagerSnmp snmpManager;
        #endregion

        internal INetworkManagerSnmp SnmpManager
        {
            // Falls back to the shared NetworkManager instance whenever none has been assigned, so
            // setting SnmpManager only redirects this step's requests.
            private get { return this.snmpManager ?? Pipes.NetworkManager.Instance; }
            set { this.snmpManager = value; }
        }

        protected override Boolean Execute(out object stepResult)
        {
            // For a Wpp device whose model id contains CDM, the step returns the previous result
            // unchanged and sends nothing, skipping the operand and list checks below.
            if (DeviceAddress.IsWppDevice(Pipeline.Access.Address) && Pipeline.DeviceResponse.ModelId.Mcid.Contains("CDM"))
            {    // Have Id-Ext, use previous result, no additional network traffic
                stepResult = Pipeline.LastResult;
                return true;
            }

            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string message1 = "PipelineStep GetSnmpVarbind operand is null.  An operand specifying the name of the list to get must be provided.  Input Validation failed.";
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            object globalList;
            List<SnmpSetting> snmpSettingList;
            // Unlike AddSnmpVarbind, this step treats a missing list as an error rather than
            // creating one, so an AddSnmpVarbind step with the same operand must run first.
            if (Pipeline.GlobalVariables.TryGetValue(Operand, out globalList))
            {
                snmpSettingList = (List<SnmpSetting>)globalList;
            }
            else
            {
                stepResult = "GetSnmpVarbind failed.";
                string message1 = string.Format("PipelineStep #{0} GetSnmpVarbind can't find global variable '{1}'.", Pipeline.ExecuteNextOrderNumber, Operand);
                PipelineStep.Log.Error(message1);
                AddResultDetails(message1);
                return false;
            }

            // Request varbinds v2c first, if failure then request each v1 varbind
            var snmpResults = new List<SnmpSetting>();
            var snmpV1Settings = new List<SnmpSetting>();
            var snmpV2Settings = new List<SnmpSetting>();

            try
            {
                // Partition example: a v2c get, a v2c walk and a v1 get give one entry in
                // snmpV1Settings, now marked v1, and two in snmpV2Settings. The version changes on
                // the stored objects themselves, so the list in GlobalVariables sees the change
                // too.
                foreach (SnmpSetting snmpSetting in snmpSettingList)
                {
                    if ((snmpSetting.Version == SnmpVersionType.SnmpVersion2C) && (snmpSetting.GetOperation != SnmpGetOperationType.SnmpWalk))
                    {
                        snmpSetting.Version = SnmpVersionType.SnmpVersion1;
                        snmpV1Settings.Add(snmpSetting);
                    }
                    else
                    {
                        snmpV2Settings.Add(snmpSetting);
                    }
                }

                try
                {
                    PipelineStep.Log.VerboseFormat("PipelineStepSnmpVarbind.Execute Number of Varbinds = {0} , SnmpVersion = v2c , Timeout = {1}", snmpSettingList.Count, Pipeline.Options.SnmpTimeout);
                    // The first group goes out in a single request, and the returned list becomes
                    // the start of snmpResults.
                    snmpResults = SnmpManager.GetSnmpVarbindValues(Pipeline, snmpV1Settings);
                }
                catch (EapOAuthAccessException exception)
                {
                    // OAuth, HTTP timeout and Wpp not-supported failures are logged and rethrown,
                    // so they never reach the one-by-one retry below.
                    PipelineStep.Log.InfoFormat("OAuth failure sending multivarbind SNMPv2c request over HTTP.");

                    throw;
                }
                catch (EapSnmpOverHttpTimeoutException e)
                {
                    PipelineStep.Log.InfoFormat("Multivarbind SNMPv2c over HTTP request timed out, timeout=60 seconds");

                    throw;
                }
                catch (EapSnmpOverWppNotSupportedException eswnse)
                {
                    PipelineStep.Log.InfoFormat("Multivarbind SNMPv2c over Wpp not supported.");

                    throw;
                }

                catch (Exception)
                {
                    // Retry each varbind on its own as a fallback.
                    PipelineStep.Log.InfoFormat("PipelineStepSnmpVarbind.Execute MultiVarbind with v2c failed, trying v1 on each varbind. Number of Varbinds = {0} , SnmpVersion = v1 , Timeout = {1}", snmpSettingList.Count, Pipeline.Options.SnmpTimeout);
                    // Empties snmpResults before the retry fills it one setting at a time.
                    snmpResults.Clear();
                    foreach (SnmpSetting snmpSetting in snmpV1Settings)
                    {
                        List<SnmpSetting> resultsSnmpSetting = new List<SnmpSetting>();
                        try
                        {
                            // Each retried setting is switched back to v2c before it is sent on
                            // its own.
                            snmpSetting.Version = SnmpVersionType.SnmpVersion2C;
                            resultsSnmpSetting = SnmpManager.GetSnmpVarbindValues(Pipeline, new List<SnmpSetting>() { snmpSetting });
                            
                        }
                        catch(SnmpSettingException e)
                        {
                            // A NoSuchName answer for one varbind does not stop the retry. The
                            // setting itself is marked NoSuchInstanceException, given the
                            // McoNotSupported value and kept as that varbind's result. Any other
                            // setting error leaves the loop and reaches the outer
                            // SnmpSettingException handler.
                            if (e.NoSuchNameToItemNotSupported() == true)
                            {
                                PipelineStep.Log.VerboseFormat("PipelineStepSnmpVarbind.Execute encountered NoSuch for snmp oid = {0}", snmpSetting.Oid);
                                snmpSetting.Oidtype = SnmpOidType.NoSuchInstanceException;
                                snmpSetting.Value = McoResultCode.McoNotSupported.ToString();
                                resultsSnmpSetting.Add(snmpSetting);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        // Only the first returned setting is kept from each single-varbind
                        // request, so snmpResults ends with one entry per retried setting, in list
                        // order.
                        snmpResults.Add(resultsSnmpSetting[0]);
                    }
                }

                //Gets results of v1 requests and appends with v2W results 
                if (snmpV2Settings.Any())
                {
                    // Walks and settings that were not v2c are fetched together after the first
                    // group and appended, so their results follow the first group's.
                    snmpResults.AddRange(SnmpManager.GetSnmpVarbindValues(Pipeline, snmpV2Settings));
                }
            }
            catch (SnmpSettingException snmpSettingException)
            {            
               // With IgnoreExceptions, an SnmpSettingException from either phase yields an
               // empty-string result and a true condition code, and the step reports success.
               if (IgnoreExceptions)
               {
                  stepResult = string.Empty;
                  Pipeline.ConditionCode = true;
                  PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmpVarbind ignored exception due to Operand=IgnoreExceptions.", Pipeline.ExecuteNextOrderNumber);
                  return true;

               }
                string errorMessage = string.Format("SNMP GetSnmpVarbind failed: {0}", snmpSettingException.InnerException != null ? snmpSettingException.InnerException.Message : snmpSettingException.Message);
                stepResult = errorMessage;
                AddResultDetails(errorMessage);
                // Without IgnoreExceptions the condition code is set false and the message is
                // recorded in the result details before the step fails.
                Pipeline.ConditionCode = false;
                PipelineStep.Log.Warn(errorMessage);
                return false;
            }
            catch (EapSnmpTimeoutException)
            {
                // Ignored timeouts are handled the same way, but when not ignored they are
                // rethrown rather than turned into a false result.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmpVarbind ignored timeout due to IgnoreExceptions=true.", Pipeline.ExecuteNextOrderNumber);
                    return true;
                }
                throw;
            }


            // On success the step result is the combined list of result settings, not a string.
            stepResult = snmpResults;
            PipelineStep.Log.DebugFormat("  PipelineStep #{0} GetSnmpVarbind complete: ", Pipeline.ExecuteNextOrderNumber);
            return true;
        }

    }
}
