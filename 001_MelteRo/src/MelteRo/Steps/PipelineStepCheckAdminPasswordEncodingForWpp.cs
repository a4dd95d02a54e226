/*
 * Tells a pipeline whether admin password encoding applies: the result is the string True for a
 * WPP device address and False otherwise, and the step always succeeds.
 */
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    internal class PipelineStepCheckAdminPasswordEncodingForWpp : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (DeviceAddress.IsWppDevice(Pipeline.Access.Address))
            {
                stepResult = "True";
                return true;
            }
            else 
            {
                stepResult = "False";
                return true;
            }
        }
    }
}
