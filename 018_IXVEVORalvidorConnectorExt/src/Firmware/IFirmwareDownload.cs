/*
 * Starts a firmware image download and returns a TaskCompletionSource, so callers await its Task
 * for the image info.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public interface IFirmwareDownload
    {
        TaskCompletionSource<FirmwareImageInfo> DownloadFirmwareImageAsync(FirmwareImageInfo firmwareImageInfo, System.Threading.CancellationToken cancelToken);
    }
}
