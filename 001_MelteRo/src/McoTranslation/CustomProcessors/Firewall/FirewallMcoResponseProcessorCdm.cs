/*
 * Forwards the FirewallRules child of the requested firewall Mco to FirewallHelperMethod. Get
 * responses go to ProcessFirewallRulesMco and Set responses to ProcessSetFirewallMco, and both
 * edit the response through the shared mcoResponse. Unlike FirewallMcoResponseProcessor, this
 * class does no local filtering and does not map NotFound or Unauthorized parameters to result
 * codes. Any exception is logged and makes Process return false; otherwise it returns true,
 * including for other operation types.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace McoTranslation.CustomProcessors.Firewall
{
    public class FirewallMcoResponseProcessorCdm : McoResponseProcessor
    {
        private readonly string firewallRules = "FirewallRules";
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
        public FirewallMcoResponseProcessorCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Get)
                {
                    // Looks up the requested Mco by exact name among the response keys; its Value
                    // is read as the list of child Mcos.
                    var firewallMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals(mcoName));
                    if (firewallMco.Value != null)
                    {
                        Log.Debug("firewall value is not equal to null");
                        (firewallMco.Value as List<Mco>).ToList().ForEach(mco =>
                        {
                            // Only the FirewallRules child is passed on; other children stay as
                            // the device returned them.
                            if (mco.Name.Equals(firewallRules))
                            {
                                FirewallHelperMethod.ProcessFirewallRulesMco(mco.Value as Collection<List<Mco>>, Log, mcoResponse);
                                Log.Debug("Updated the response of portLists value");
                            }
                        });
                    }
                }
                if (operationType == RequestOperationType.Set)
                {
                    var firewallMco = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name.Equals(mcoName));
                    if (firewallMco.Value != null)
                    {
                        Log.Debug("firewall value is not equal to null");
                        (firewallMco.Value as List<Mco>).ToList().ForEach(mco =>
                        {
                            if (mco.Name.Equals(firewallRules))
                            {
                                FirewallHelperMethod.ProcessSetFirewallMco(mco.Value as Collection<List<Mco>>, Log, mcoResponse);
                                Log.Debug("Updated the response of portLists value");
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // The log line combines the exception type, its message and, when present, the
                // inner exception's message.
                string exceptionDetails = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                exceptionDetails = ex.InnerException != null ? exceptionDetails + " InnerException= " + ex.InnerException.Message : exceptionDetails;
                Log.Error("The details of the error occured for FirewallMcoResponseProcessorCdm: " + exceptionDetails);
                return false;
            }
            return true;
        }
    }
}
