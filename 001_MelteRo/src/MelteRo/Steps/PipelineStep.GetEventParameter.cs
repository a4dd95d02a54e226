/*
 * Pipeline step that uses its operand string as a key into the pipeline's event parameters. It
 * returns the stored value, or null when the key is absent, and sets ConditionCode to whether the
 * key was found. A null operand fails the step with "ERROR_NULL_OPERAND".
 */
using MelteRo.Pipes;

namespace MelteRo.Steps
{
  /// <summary>
  /// This step retrieves a parameter from the event index list.
  /// </summary>
  internal class PipelineStepGetEventParameter : PipelineStep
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
      // The operand is used as-is, whereas the AtIndex step first converts it to an int.
      Pipeline.ConditionCode = Pipeline.EventParameters.TryGetValue(indexStr, out object result);
      stepResult = result;
      Log.DebugFormat("  PipelineStep #{0} GetParameterAtIndex: {1} = {2}", Pipeline.ExecuteNextOrderNumber, indexStr, stepResult);

      // Returns true even when the key is missing, so later steps must branch on ConditionCode.
      return true;
    }
  }
}
