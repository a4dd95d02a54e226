using MelteRo.Pipes;

namespace MelteRo.Steps
{
  /// <summary>
  /// Remove the subscriber.
  /// </summary>
  internal class PipelineStepUnRegisterEventWs : PipelineStep
  {
    /// <summary>
    /// Internal execution.
    /// </summary>
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // Clears the web-service event callback for this pipeline.
      SubscriptionManager.Instance.WsUnRegisterEventCallback(Pipeline);
      Log.DebugFormat("  PipelineStep #{0} UnRegisterEventWs: Callback cleared for device {1}", Pipeline.ExecuteNextOrderNumber, Pipeline.Access.Address);

      // Passes the previous result through so later steps can still use it.
      stepResult = Pipeline.LastResult;

      return true;
    }
  }
}
