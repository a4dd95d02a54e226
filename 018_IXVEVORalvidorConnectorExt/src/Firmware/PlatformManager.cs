using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// The agent is virtual when it runs as the cloud-hosted connector (JAMC_TYPE "VirtualJamc"); such a connector
    /// cannot reach the printer's port 9100, so printers pull their firmware (kick pull) instead of having it pushed.
    /// </summary>
    public class PlatformManager : IPlatformManager
    {
        public bool IsVirtual()
        {
            return OSPlatform.IsVJamc();
        }
    }
}
