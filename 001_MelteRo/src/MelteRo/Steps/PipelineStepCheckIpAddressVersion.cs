/*
 * Builds a DeviceAddress from the pipeline's access address and sets the step result to "IPV4",
 * "IPV6" or "Unknown" according to its address family; the step returns true in every case.
 */
using System.Net.Sockets;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepCheckIpAddressVersion: PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            EapNetworkLib.DeviceAddress deviceAddress = new EapNetworkLib.DeviceAddress()
            {
                HostAddress = Pipeline.Access.Address
            };
            AddressFamily addressFamliy = deviceAddress.AddressFamily;
            string value = string.Empty;
            switch (addressFamliy)
            {
                case AddressFamily.InterNetwork:
                    value = "IPV4";
                    break;
                case AddressFamily.InterNetworkV6:
                    value = "IPV6";
                    break;
                // Families other than the two IP ones do not fail the step, so later steps receive
                // the string "Unknown" and must handle it.
                default:
                    value = "Unknown";
                    break;
            }

            stepResult = value;
            return true;
        }
    }
}
