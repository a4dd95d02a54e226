using MelteRo.Pipes;
using System.Collections.Generic;

namespace MelteRo.Steps
{
  /// <summary>
  /// Filter event.
  /// </summary>
  internal class PipelineStepFilterEvent : PipelineStep
  {
    /// <summary>
    /// Internal execution.
    /// </summary>
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // Validate input
      if (false == ValidateInput(typeof(string), out string validationResult))
      {
        // The event id must be a string taken from the last result.
        stepResult = validationResult;
        return false;
      }

      // Get the value list provided
      Pipeline.Parameters.TryGetValue("valueList", out var objIp);

      // The cast requires a HashSet<string>; a missing "valueList" parameter leaves this null, so
      // Contains throws.
      HashSet<string> valueList = (HashSet<string>)objIp;

      string returnId = (string)Pipeline.LastResult;
      // Only the condition code carries the filter outcome; the step itself still succeeds.
      Pipeline.ConditionCode = valueList.Contains(returnId);
      Log.DebugFormat("  PipelineStep #{0} FilterEvent: id:{1} filter status:{2}", Pipeline.ExecuteNextOrderNumber, returnId, Pipeline.ConditionCode);

      // Pass the last result through
      stepResult = Pipeline.LastResult;

      return true;
    }
  }
}
