/*
 * Reads an integer from the device over SNMP, and the step result reports whether bit 2 (value 4)
 * of it is set. The step returns true whenever the read and conversion do not throw.
 */
using MelteRo.Pipes;
using System;
using System.Linq;

namespace MelteRo.Steps
{
    internal class PipelineStepWirelessSupport : PipelineStep
    {

        public const string OID = "1.3.6.1.4.1.11.2.4.3.1.22.0";
        public const string OID_TYPE = "HPProprietaryOctetString";

        private INetworkManagerSnmp snmpManager;

        /// <summary>
        /// Gets or sets the snmp manager.
        /// </summary>
        internal INetworkManagerSnmp SnmpManager { private get { return snmpManager ?? NetworkManager.Instance; } set { snmpManager = value; } }
     protected override bool Execute(out object stepResult)
    {
            stepResult = false;
            char[] result = Convert.ToString(Convert.ToInt32((SnmpManager.GetSnmpValue(Pipeline, OID, OID_TYPE)), 10), 2).ToCharArray();
            // After the reversal, index i holds bit i. Example: "5" gives "101", so bit 2 is set
            // and the result is true; "3" gives "11", which is too short, so the result is false.
            Array.Reverse(result);
            if (result.Length > 2 && result[2].Equals('1'))
            {
                stepResult = true;
            }

            return true;

    }
    }
}
