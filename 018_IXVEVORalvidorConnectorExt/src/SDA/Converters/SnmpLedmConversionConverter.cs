using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    /// <summary>
    /// Says, for each object of an SNMP request, what the agent is to read through LEDM.
    /// </summary>
    public static class SnmpLedmConversionConverter
    {
        /// <summary>
        /// The marker of an object that has no LEDM counterpart.
        /// </summary>
        public const string NotSupported = "NOTSUPPORTED";

        /// <summary>
        /// The objects whose LEDM values SnmpSdaResultConverter turns back into SNMP variables.
        /// </summary>
        private static readonly HashSet<string> LedmOids = new HashSet<string>
        {
            "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.6.0",
            "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.3.0",
            "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.2.0",
            "1.3.6.1.4.1.11.2.3.9.4.2.1.1.3.1.0",
            "1.3.6.1.2.1.1.1.0",
            "1.3.6.1.4.1.11.2.3.9.1.1.7.0",
            "1.3.6.1.2.1.43.12.1.1.4.1.2",
            "1.3.6.1.4.1.11.2.3.9.4.2.1.1.2.17.0",
        };

        /// <summary>
        /// One conversion per variable, in the request's order: the agent is asked for the object
        /// itself, or told by the marker that it has none.
        /// </summary>
        public static List<SnmpLedmConversion> ConvertSnmpVariables(List<ISnmpVariable> variables)
        {
            var conversions = new List<SnmpLedmConversion>(variables.Count);
            foreach (var variable in variables)
            {
                var oid = variable.ObjectIdentifier;
                var requested = LedmOids.Contains(oid.TrimStart('.')) ? oid.TrimStart('.') : NotSupported;
                conversions.Add(new SnmpLedmConversion { Oid = oid, RequestedObject = new Collection<string> { requested } });
            }

            return conversions;
        }
    }
}
