using System;
using System.Collections.ObjectModel;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpResults
    //
    /// <summary>
    /// The variables returned by one SNMP request, keyed by OID, with the last error seen and
    /// the arguments of the request.
    /// </summary>
    //======================================================================================
    public class SnmpResults : KeyedCollection<string, SnmpVar>
    {
        private SnmpErrorType error = SnmpErrorType.NoError;
        private BaseSnmpArgs requestArgs;

        /// <summary>
        /// Gets or sets the error of the request; NoError when every variable came back.
        /// </summary>
        public SnmpErrorType Error
        {
            get { return this.error; }
            set { this.error = value; }
        }

        /// <summary>
        /// Gets or sets the arguments the request was made with.
        /// </summary>
        public BaseSnmpArgs RequestArgs
        {
            get { return this.requestArgs; }
            set { this.requestArgs = value; }
        }

        /// <summary>
        /// Returns true when a variable with the given OID was returned.
        /// </summary>
        public bool ContainsKey(string oid)
        {
            return oid != null && this.Contains(new SnmpVar(oid).Oid);
        }

        /// <summary>
        /// Gets the variable of the given OID, or null when the device did not return it.
        /// </summary>
        public new SnmpVar this[string oid]
        {
            get { return this.ContainsKey(oid) ? base[new SnmpVar(oid).Oid] : null; }
        }

        protected override string GetKeyForItem(SnmpVar item)
        {
            return item.Oid;
        }
    }
}
