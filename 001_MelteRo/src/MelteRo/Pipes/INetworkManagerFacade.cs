/*
 * Declares SNMP access routed through a pipeline: reading one OID or a batch of varbinds, building
 * a setting, and setting a value with optional verification and exception suppression.
 */
using System.Collections.Generic;
using EapNetworkLib;

namespace MelteRo.Pipes
{
  interface INetworkManagerFacade
  {

    string GetSnmpValue(IPipeline pipeline, string oid, string oidtype);

    List<SnmpSetting> GetSnmpVarbindValues(IPipeline pipeline, List<SnmpSetting> snmpVarbind);

    SnmpSetting CreateSnmpSetting(IPipeline pipeline, string oid, string oidtype);

    void SetSnmpValue(IPipeline pipeline, string oid, string oidType, string value, bool verifySet, bool ignoreExceptions);

  }
}
