using System;
using System.Linq;
using MelteRo.Pipes;
using MelteRo.Reflection;
using EapNetworkLib;
using McoTranslation.Message;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline Step that builds a list of SNMP OIDs to retrieve, then sends a multi-varbind SNMP request to increase performance.
    /// on legacy devices.
    /// </summary>
    [EapPipelineStep("ModelResolutionSnmpPrefetch")]
    internal class PipelineStepModelResolutionSnmpPrefetch : PipelineStep
    {
        private INetworkManagerSnmp snmpManager;

        internal INetworkManagerSnmp SnmpManager
        {
            private get { return this.snmpManager ?? NetworkManager; }
            set { this.snmpManager = value; }
        }

        /// <summary>
        /// Records the error on ConfigItemResponse and clears ConditionCode. It always returns
        /// false, so a caller can return its result directly.
        /// </summary>
        private bool SetItemDefinitionError(string errorDescription, out object stepResult)
        {
            stepResult = "";
            PipelineStep.Log.Error(string.Format("PipelineStep #{0}, name=ModelResolutionSnmpPrefetch, error=ItemDefinitionError, {1}", this.Pipeline.ExecuteNextOrderNumber, errorDescription));
            Pipeline.ConditionCode = false;
            Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
            Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
            Pipeline.ConfigItemResponse.ResultDetails.Add("ItemDefinitionError", errorDescription ?? string.Empty);
            return false;
        }

        /// <summary>
        /// Defines a new SnmpSetting object with one valid SNMP varbind and adjusts the timeout value of the SNMP
        /// setting to be based on the number of varbinds.
        /// </summary>
        /// <param name="setting">The original settings for the SNMP Request.</param>
        /// <param name="varbindCount"> Number of varbinds in the list that will be sent. </param>
        /// <returns></returns>
        private static SnmpSetting GetSnmpSetting(SnmpSetting setting, int varbindCount, SnmpVersionType version)
        {
            // The copy does a single Get with one attempt and new credentials built from the
            // original setting. Only the timeout grows with the varbind count.
            return new SnmpSetting(setting.Oid)
            { 
                DeviceCredentials = new NetLibDeviceCredentials(setting.DeviceCredentials),
                GetOperation = SnmpGetOperationType.SnmpGet, 
                Timeout = PipelineStepModelResolutionSnmpPrefetch.GetTimeoutForVarbindCount(varbindCount, setting.Timeout.TimeoutMillis),
                Version = version,
                TotalAttempts = 1
            };
        }


        /// <summary>
        /// Every 10 varbinds add an additional 300ms onto the timeout value. This prevents WPP devices from 
        /// timing out before returning the results.
        /// </summary>
        /// <param name="varbindCount"> Number of varbinds in the list that will be sent. </param>
        /// <param name="originalTimeout"> Original timeout that the snmp setting was created with. </param>
        /// <returns></returns>
        private static SnmpTimeout GetTimeoutForVarbindCount(int varbindCount, int originalTimeout)
        {
            // The timeout is 600 ms plus 300 ms for each full 10 varbinds. For example, 25
            // varbinds give 2 full tens, so 600 + 600 = 1200 ms; an original timeout of 2000 ms is
            // kept instead.
            int divResult, newTimeout, remainder;
            divResult = Math.DivRem(varbindCount, 10, out remainder);
            
            newTimeout = 600 + (300 * divResult); // 600 mills timeout + 300mills for every 10 varbinds

            if (originalTimeout >= newTimeout)
            {
                return SnmpTimeout.CreateWithMilliseconds(originalTimeout);
            }

            else 
            {
                // The 60000 ms cap applies only to the computed value. An original timeout above
                // 60000 ms is returned unchanged.
                if (newTimeout > 60000)
                {
                    newTimeout = 60000;
                }

                return SnmpTimeout.CreateWithMilliseconds(newTimeout);
            }
        }

        private static bool IsNotSupportedResult(string modelName)
        {
            // A null modelName throws NullReferenceException. The match ignores case.
            return modelName.Equals("NotSupported", StringComparison.InvariantCultureIgnoreCase) ||
                   modelName.Equals("NoSuchInstanceException", StringComparison.InvariantCultureIgnoreCase) ||
                   modelName.Equals("NoSuchObjectException", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
