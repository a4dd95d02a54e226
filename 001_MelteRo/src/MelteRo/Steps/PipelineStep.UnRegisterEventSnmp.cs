/*
 * Pipeline step that clears the SNMP event callback for the pipeline's device through
 * SubscriptionManager. It logs the change and passes the previous step's result through unchanged.
 */
using MelteRo.Pipes;
using McoTranslation.Message;

namespace MelteRo.Steps
{
  /// <summary>
  /// Remove the subscriber.
  /// </summary>
  internal class PipelineStepUnRegisterEventSnmp : PipelineStep
  {
    /// <summary>
    /// Internal execution.
    /// </summary>
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      SubscriptionManager.Instance.SnmpUnRegisterEventCallback(Pipeline);
      Log.DebugFormat("  PipelineStep #{0} UnRegisterEventSnmp: Callback cleared for device {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address);

      stepResult = Pipeline.LastResult;

      return true;
    }
  }
}
