using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using System.Net;

namespace MelteRo.Steps
{
  /// <summary>
  /// Create SNMPv3 target address.
  /// </summary>
  internal class PipelineStepCreateTargetAddressSnmpV3 : PipelineStep
  {
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // Validate input
      if (false == ValidateInput(typeof(string), out string validationResult))
      {
        // The last result must be a string holding the host IP.
        stepResult = validationResult;
        return false;
      }
      string hostAddr = (string)Pipeline.LastResult;

      // Get the port
      Pipeline.Parameters.TryGetValue("port", out var objPort);
      // A missing "port" parameter converts to 0.
      int port = Convert.ToInt32(objPort, System.Globalization.CultureInfo.InvariantCulture);


      // For v3, the address is the hex digits of the target IP address followed by 4 hex digits for the port
      string hexdigits = BitConverter.ToString(IPAddress.Parse(hostAddr).GetAddressBytes());
      hexdigits = hexdigits.Replace("-","");
      // With port 162 the result is "0A00000100A2"; X4 pads to four hex digits.
      stepResult = String.Format("{0}{1:X4}",hexdigits, port);
      return true;
    }
  }
}
