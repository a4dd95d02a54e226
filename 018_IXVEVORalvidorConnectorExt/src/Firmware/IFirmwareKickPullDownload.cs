/*
 * Kick-pull variant of the firmware download, returning a TaskCompletionSource whose Task yields
 * the image info.
 */
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public interface IFirmwareKickPullDownload
    {
        TaskCompletionSource<FirmwareImageInfo> DownloadFirmwareKickPullImageAsync(FirmwareImageInfo firmwareImageInfo, System.Threading.CancellationToken cancelToken);
    }
}
