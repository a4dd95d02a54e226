/*
 * Adds the step's operand to the pipeline's result details and passes the previous result through
 * unchanged. A null operand fails the step with an empty result. Two specific operand values are
 * replaced by a fixed configuration hint that names the operand.
 */
namespace MelteRo.Steps
{
    internal class PipelineStepAddResultDetails : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (this.Operand == null)
            {
                stepResult = string.Empty;
                string resultDetails = string.Format("PipelineStep AddResultDetails operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(resultDetails);
                this.AddResultDetails(resultDetails);
                return false;
            }
            // Only these two exact, case-sensitive operands get the hint text; any other operand
            // is added word for word.
            if (Operand == "DiscoveredDevices" || Operand == "RemoteWSDiscovery")
            {
                AddResultDetails("Configure rfoEnabled to true on the device using ConfigItem: RfoConfig to access " + Operand + ".");
            }
            else
            {
                AddResultDetails(Operand);
            }
            // The step makes no new value, so the next step sees the same LastResult this one saw.
            stepResult = this.Pipeline.LastResult;
            Log.Debug("  PipelineStep #" + this.Pipeline.ExecuteNextOrderNumber.ToString() + " SetResult = " + this.Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(stepResult)?.ToString());
            return true;
        }
    }
}
