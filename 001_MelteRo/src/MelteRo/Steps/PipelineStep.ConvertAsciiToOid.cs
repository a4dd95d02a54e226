using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
  /// <summary>
  /// Build an SNMP OID from an ascii value.
  /// </summary>
  internal class PipelineStepConvertAsciiToOid : PipelineStep
  {
    protected override bool Execute(out object stepResult)
    {
      // Validate input
      if (false == ValidateInput(typeof(string), out string validationResult))
      {
        // A non-string last result fails the step.
        stepResult = validationResult;
        return false;
      }

      // Get the value used for the OID
      var inputStr = (string)Pipeline.LastResult;
      string resultAsString = string.Empty;
      // Each UTF-16 code unit becomes one sub-identifier, e.g. "AB" gives ".65.66".
      foreach (char inputChar in inputStr)
      {
        // Convert the character to the int value
        resultAsString += "." + (int)inputChar;
      }

      // The result starts with a dot, ready to append to an OID prefix.
      stepResult = resultAsString;
      Log.DebugFormat("  PipelineStep #{0}  ConvertAsciiToOid: {1} = {2}", Pipeline.ExecuteNextOrderNumber, inputStr, resultAsString);

      return true;
    }
  }
}
