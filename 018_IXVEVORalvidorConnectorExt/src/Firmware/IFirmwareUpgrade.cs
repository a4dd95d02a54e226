/*
 * Sends a firmware job to a device through streams from the given factory, reporting success as a
 * bool.
 */
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    public interface IFirmwareUpgrade
    {
        Task<bool> SendFirmwareToDeviceAsync(FirmwareJob firmwareJob, IPrinterStreamFactory streamFactory);
    }
}
