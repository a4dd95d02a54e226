/*
 * Base for SNMP queries that keeps the device address, SNMP setting, requested OID, timeout and a
 * caller-supplied return-type code. Every read operation and the timeout getter are left to
 * subclasses. The constructor adjusts the setting before it reads anything from it, so subclasses
 * see the final credentials and version.
 */
using System;
using EapNetworkLib;

namespace MelteRo.Steps.MpsBilling.Core
{
    public abstract class AbstractQuery : IQuery
    {
        protected readonly SnmpSetting SnmpSetting;
        protected readonly DeviceAddress DeviceAddress;
        protected readonly string RequestedOid;
        protected string Value;
        protected sbyte[] ValueBytes;
        protected int QueryTimeoutMillis;
        protected string ReturnedSnmpOid;
        protected string ReturnedSnmpValue;
        protected SnmpOidType ReturnedSnmpType;
        protected sbyte[] ReturnedSnmpValueBytes;
        protected readonly int RmType;

        public abstract sbyte[] ReadGetNextBytes();
        public abstract string ReadNext();
        public abstract string Read();
        public abstract sbyte[] ReadBytes();
        public abstract string DebugString();
        public abstract int GetQueryTimeoutMillis();

        /// <summary>
        /// Puts a new credentials object built from credentials into the setting. It forces SNMP v3
        /// only when v3 credentials exist and their status is Reading or Validating; any other
        /// status keeps the setting's existing version.
        /// </summary>
        protected AbstractQuery(int requestedReturnValueType, SnmpSetting snmpSetting, NetLibDeviceCredentials credentials, DeviceAddress deviceAddress)
        {
            DeviceAddress = deviceAddress;
            SnmpSetting = snmpSetting;
            SnmpSetting.DeviceCredentials = new NetLibDeviceCredentials(credentials);
            if (SnmpSetting.DeviceCredentials.HasSnmpV3Credentials)
            {
                if (snmpSetting.DeviceCredentials.SnmpV3Status == NetLibDeviceCredentials.NetLibCredentialStatus.Reading ||
                    snmpSetting.DeviceCredentials.SnmpV3Status == NetLibDeviceCredentials.NetLibCredentialStatus.Validating)
                {
                    SnmpSetting.Version = SnmpVersionType.SnmpVersion3;
                }
            }

            RequestedOid = SnmpSetting.Oid;
            RmType = requestedReturnValueType;
            QueryTimeoutMillis = snmpSetting.Timeout.TimeoutMillis;
        }
    }
}
