/*
 * Pipeline step that parses its operand as an invariant-culture integer and uses that number as
 * the key into the pipeline's event parameters. It returns the stored value, or null when the key
 * is absent, and sets ConditionCode to whether it was found. A null operand fails the step with
 * "ERROR_NULL_OPERAND".
 */
using MelteRo.Pipes;
using EapNetworkLib;
using System.Globalization;

namespace MelteRo.Steps
{
  /// <summary>
  /// This step retrieves a parameter from the event parameters at a given index.
  /// </summary>
  internal class PipelineStepGetEventParameterAtIndex : PipelineStep
  {
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // Validate the operand
      if (null == this.Operand)
      {
        stepResult = "ERROR_NULL_OPERAND";
        string msg = string.Format("PipelineStep Compare operand is null.  An operand to compare against must be provided.  Input Validation failed.");
        Log.Error(msg);
        AddResultDetails(msg);
        return false;
      }
      var indexStr = this.Operand;
      // "3" gives 3. Non-numeric text throws FormatException and text outside the int range throws
      // OverflowException; neither is caught here.
      int indexInt = System.Convert.ToInt32(indexStr, CultureInfo.InvariantCulture);
     
      Pipeline.ConditionCode = Pipeline.EventParameters.TryGetValue(indexInt, out object result);
      stepResult = result;
      Log.DebugFormat("  PipelineStep #{0}  GetParameterAtIndex: {1} = {2}", Pipeline.ExecuteNextOrderNumber, indexInt, stepResult);

      return true;
    }
  }
}
