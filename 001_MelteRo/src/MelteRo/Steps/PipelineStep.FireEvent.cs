using MelteRo.Pipes;

namespace MelteRo.Steps
{
  /// <summary>
  /// Fire the event indication.
  /// </summary>
  internal class PipelineStepFireEvent : PipelineStep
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
        // A non-string last result is rejected before any event is raised.
        stepResult = validationResult;
        return false;
      }

      // Fire the device indication event
      stepResult = Pipeline.LastResult;
      // Events are keyed by the device IP parsed from the access address.
      DeviceIndicationEventArgs devArgs = new DeviceIndicationEventArgs(Pipeline.Access.ParseAsIpAddress(), (string)stepResult);
      EapDeviceManager.Instance.FireDeviceIndication(devArgs);
      Log.DebugFormat("  PipelineStep #{0} FireEvent: DeviceIndication with payload: {1}", Pipeline.ExecuteNextOrderNumber, stepResult);

      // Always succeeds once raised; listener results are not checked.
      return true;
    }
  }
}
