using System;
using System.Globalization;
using System.Linq;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    /// <summary>
    /// What the SDA converters share: their tracer, the SNMP message client that builds messages,
    /// variables and errors, and two value helpers.
    /// </summary>
    public static class Resources
    {
        public static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(Resources));

        public static readonly SnmpV1V2MessageClient MessageClient = new SnmpV1V2MessageClient();

        /// <summary>
        /// Comma-separated numbers, one byte each ("21,3,05,06,14,07,09" gives 7 bytes, the PML
        /// date and time format).
        /// </summary>
        public static byte[] GetByteArray(string value)
        {
            return value.Split(',').Select(part => byte.Parse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// The OID past the given one and its subtree: the last sub-identifier plus one.
        /// </summary>
        public static string CreateGetNextOid(string oid)
        {
            var parts = oid.Trim('.').Split('.');
            var last = parts.Length - 1;
            parts[last] = (Convert.ToUInt64(parts[last], CultureInfo.InvariantCulture) + 1).ToString(CultureInfo.InvariantCulture);
            return string.Join(".", parts);
        }
    }
}
