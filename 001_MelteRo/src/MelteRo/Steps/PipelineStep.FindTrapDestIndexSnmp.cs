/*
 * Pipeline step that reads SNMP rows 1 to 10 under the "oid" prefix. It returns, as a string, the
 * first row index whose value equals one of this host's local IP addresses, or "-1" when none
 * match. An SnmpSettingException ends the scan, logs a warning and keeps "-1"; the step returns
 * true in every case.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using System;
using System.Net;

namespace MelteRo.Steps
{
  /// <summary>
  /// This function will walk through .1 to .10 to find the index where we are a trap target.
  /// </summary>
  internal class PipelineStepFindTrapDestIndexSnmp : PipelineStep
  {
    /// <summary>
    /// Internal execution.
    /// </summary>
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // parameter: oid
      Pipeline.Parameters.TryGetValue("oid", out var objOid);

      // parameter: oidtype
      if(!Pipeline.Parameters.TryGetValue("oidtype", out var objOidtype))
      {
        Log.Warn("  PipelineStep GetSnmp required parameter 'oidtype' is missing. Defaulting to 'type=OctetString'");
        objOidtype = "OctetString";
      }

      // The index is appended with no separator, so a prefix ending in "." yields "<prefix>1"
      // through "<prefix>10".
      string oidHead = (string)objOid;
      string oidType = (string)objOidtype;

      // "-1" is what the caller sees when no row matches or when the read throws.
      stepResult = "-1";

      try
      {
        // Rows are read in order and the first match wins: if row 4 holds a local address, the
        // result is "4" and rows 5 to 10 are not queried.
        for(int i = 1; i <= 10; i++)
        {
          string value = NetworkManager.GetSnmpValue(Pipeline, oidHead + i, oidType);

          if(CompareIPAddr(value))
          {
            stepResult = i.ToString();
            break;
          }
        }
      }
      catch(SnmpSettingException)
      {
        string s = String.Format("  PipelineStep #{0}: FindTrapDestIndexSnmp cannot find our IP in the trap table!", Pipeline.ExecuteNextOrderNumber);
        Log.WarnFormat(s);
      }

      return true;
    }

    /// <summary>
    /// Uses exact string equality with each local IPAddress.ToString(), so the SNMP value must be
    /// in that same text form.
    /// </summary>
    private bool CompareIPAddr(string value)
    {
      foreach (IPAddress ip in MelteRo.Pipes.NetworkManager.Instance.GetLocalIPAddresses())
      {
        if (value.Equals(ip.ToString()))
        {
          return true;
        }
      }
      return false;
    }

  }
}
