using System;
using System.Collections.Generic;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // SnmpPcArgs
    //
    /// <summary>
    /// The arguments of an SNMP version 1 request to a device behind a PC-connect proxy. The
    /// proxy forwards a request to the device on one of its ports when the OID is put under
    /// the proxy redirector OID followed by the port number (see ModifyOID).
    /// </summary>
    //======================================================================================
    public class SnmpPcArgs : Snmpv1Args
    {
        /// <summary>
        /// The proxy redirector OID; the port number and then the device OID follow it.
        /// </summary>
        private const string ProxyRedirectorOid = "1.3.6.1.4.1.11.2.3.9.14.1.5";

        /// <summary>
        /// The community used when the caller gives none.
        /// </summary>
        private const string DefaultCommunityName = "public";

        public SnmpPcArgs(AbstractIPAddress address, SnmpRequestType type)
            : this(address, type, DefaultCommunityName)
        {
        }

        public SnmpPcArgs(AbstractIPAddress address, SnmpRequestType type, string communityName)
            : base(address, 0, type, communityName)
        {
        }

        /// <summary>
        /// Puts each OID of the request under the redirector OID and the JetDirect port number
        /// of the address, so that the proxy forwards it to the device on that port. Without a
        /// port the OIDs stay as they are.
        /// </summary>
        public void ModifyOID()
        {
            int port = this.Address == null ? 0 : (int)this.Address.JDExPortNumber;
            if (port <= 0)
            {
                return;
            }

            List<SnmpVar> vars = new List<SnmpVar>(this);
            this.Clear();
            foreach (SnmpVar var in vars)
            {
                this.Add(new SnmpVar(ProxyRedirectorOid + "." + port + "." + var.Oid, var.Type, var.Value));
            }
        }

        /// <summary>
        /// Returns the device OID of an OID put under the redirector by ModifyOID; any other OID
        /// is returned unchanged.
        /// </summary>
        public static string UnModifyOID(string oid)
        {
            string prefix = ProxyRedirectorOid + ".";
            if (oid == null || !oid.StartsWith(prefix, StringComparison.Ordinal))
            {
                return oid;
            }

            string rest = oid.Substring(prefix.Length);
            int dot = rest.IndexOf('.');
            return dot < 0 ? oid : rest.Substring(dot + 1);
        }
    }
}
