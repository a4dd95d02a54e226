namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
    using System;
    using System.Collections.Specialized;
    using IXVEVO.Imaging.Wjp.Communication;
    using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
    using IXVEVO.Imaging.Wjp.Discovery.Client;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client;
    using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;
    using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

    /// <summary>
    /// SnmpHpProxyResolver.
    /// </summary>
    public class SnmpHpProxyResolver : SnmpResolver
    {
        #region Construtors
        public SnmpHpProxyResolver(int snmpTimeout, int snmpPort, int snmpRetries, ISnmp iSnmp) : base(snmpTimeout,
            snmpPort, snmpRetries, iSnmp)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Determines whether the node is an IXVEVO Proxy device with a MAC address.
        /// </summary>
        protected override bool IsMoabDevice(DeviceNode dNode)
        {
            bool mdev = false;
            // mdev is always false at this point, so the type check always runs. A null DeviceType
            // leaves the node rejected.
            if (!mdev)
            {
                // do a check and see if the payload exists, and so on
                if (dNode.DeviceType != null)
                {
                    if (dNode.DeviceType ==
                        DeviceType.DEV_HP_PROXY.ToString())
                    {
                        mdev = true;
                    }
                    else
                    {
                        mdev = false;
                    }
                }
            }

            // Must have a mac
            if (mdev && String.IsNullOrEmpty(dNode.AddressMac))
            {
                mdev = false;
            }

            if (!mdev && dNode.DeviceModel != null && dNode.AddressIpv4 != null)
            {
                string msg = "IsMoabDevice() - NOT MOAB IXVEVO Proxy DEVICE: " + dNode.DeviceModel
                    + " IP: " + dNode.AddressIpv4.ToString();

                Tracer.Debug(msg);
            }
            return mdev;
        }

        /// <summary>
        /// Sends an SNMP command to the device behind the proxy at the given port.
        /// </summary>
        protected override SnmpResults SnmpCommandAtPort(AbstractIPAddress ipAddr, Credential snmpCred,
            int devicePort, StringCollection oids, SnmpRequestType command)
        {
            SnmpV1GetCredential cred = snmpCred as SnmpV1GetCredential;

            // For HpProxy, we only support SNMPV1 - so if its not V1, then -- the community string should be 
            // ignored.  We give it the community name from cred
            SnmpPcArgs pcargs = null;
            // Without a v1 credential, the args use the configured SNMP port. With one, the port
            // is left to SnmpPcArgs and the credential's community is used.
            if (cred == null)
            {
                pcargs = new SnmpPcArgs(ipAddr, command);
                pcargs.Port = this.snmpPort;
            }
            else
            {
                pcargs = new SnmpPcArgs(ipAddr, command, cred.CommunityName);
            }
            pcargs.Timeout = this.timeout;
            pcargs.Retries = this.snmpRetries;

            // cast the port as per jetdirect
            pcargs.Address.JDExPortNumber = (JetDirectPort)devicePort;

            foreach (string oid in oids)
            {
                pcargs.Add(oid);
            }
            // OIDs are rewritten for the proxy before the request, and each returned OID is mapped
            // back below. Callers therefore see their original OIDs.
            pcargs.ModifyOID();

            SnmpResults phpReturn = this.snmp.SnmpRequest(pcargs);

            // UnModify OIDs
            SnmpResults retVal = new SnmpResults();
            foreach (SnmpVar snmpVar in phpReturn)
            {
                snmpVar.Oid = SnmpPcArgs.UnModifyOID(snmpVar.Oid);
                // If the proxy returns a duplicate OID after unmapping, the later value replaces
                // the earlier one.
                if (retVal.Contains(snmpVar.Oid))
                {
                    retVal.Remove(snmpVar.Oid);

                }
                retVal.Add(snmpVar);
            }
            return retVal;
        }

        #endregion
    }
}
