using MelteRo.Pipes;
using McoTranslation.Message;

namespace MelteRo.Steps
{
  /// <summary>
  /// Register a callback.
  /// </summary>
  internal class PipelineStepRegisterEventWs : PipelineStep
  {
    /// <summary>
    /// Internal execution.
    /// </summary>
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      // The event to subscribe to
      string eventToSubscribeTo = this.Operand;

      // Each missing parameter is passed on as null.
      Pipeline.Parameters.TryGetValue("subrefresh", out var objSubRefresh);

      // sinkUri parameter
      Pipeline.Parameters.TryGetValue("sinkUri", out var objSinkUri);

      // package parameter
      Pipeline.Parameters.TryGetValue("package", out var objPackage);

      // validate and set the result
      string sinkUri = (string)objSinkUri;
      string packageBinding = (string)objPackage;
      string subRefresh = (string)objSubRefresh;

      // The package binding stored with this subscription is later read back by the PackageEvent
      // step.
      SubscriptionManager.Instance.WsRegisterEventCallback(Pipeline, eventToSubscribeTo, subRefresh, sinkUri, packageBinding);
      Log.DebugFormat("  PipelineStep #{0} RegisterEventWs: Callback {1} registered for device {2}", Pipeline.ExecuteNextOrderNumber, eventToSubscribeTo, Pipeline.Access.Address);

      // Registering only adds a callback; the previous result flows through unchanged.
      stepResult = Pipeline.LastResult;

      return true;
    }
  }
}
