/*
 * For an IPv6 device address, replaces the "oid" pipeline parameter with a fixed OID so later
 * steps query that one; the previous step's result passes through unchanged.
 */
using System.Net.Sockets;
using EapNetworkLib;


namespace MelteRo.Steps
{
    class PipelineStepIpAddress : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {

            EapNetworkLib.DeviceAddress deviceAddress = new EapNetworkLib.DeviceAddress()
            {
                HostAddress = Pipeline.Access.Address
            };
            if (deviceAddress.AddressFamily == AddressFamily.InterNetworkV6)
                Pipeline.Parameters["oid"] = "1.3.6.1.4.1.11.2.4.3.5.53.1.3.2";
            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
