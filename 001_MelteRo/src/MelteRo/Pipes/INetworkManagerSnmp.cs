/*
 * SNMP access for pipeline steps. It reads and writes OIDs described by a type string and reads
 * lists of SnmpSetting varbinds in one call. It also clears or writes back a cache kept per device
 * address.
 */
using System.Collections.Generic;
using EapNetworkLib;

namespace MelteRo.Pipes
{
    internal interface INetworkManagerSnmp
    {
        void ClearSnmpCache(DeviceAddress address);
        string GetSnmpValue(IPipeline pipeline, string oid, string oidtype);
        /// <summary>
        /// This overload uses the given credentials instead of those the pipeline supplies.
        /// </summary>
        string GetSnmpValue(IPipeline pipeline, string oid, string oidtype, NetLibDeviceCredentials credentialsOverride);
        List<SnmpSetting> GetSnmpVarbindValues(IPipeline pipeline, List<SnmpSetting> snmpVarbind);
        SnmpSetting CreateSnmpSetting(IPipeline pipeline, string oid, string oidtype);
        void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions);
        void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, NetLibDeviceCredentials credentialsOverride);
        /// <summary>
        /// Same as the verifySet and ignoreExceptions overload, with an added setDelay argument.
        /// </summary>
        void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions, int setDelay);
        void SnmpWriteBackCache(DeviceAddress address);
    }
}
