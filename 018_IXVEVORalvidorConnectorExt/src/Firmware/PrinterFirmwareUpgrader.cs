using System;
using System.IO;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Pushes a cached firmware image (a PJL upgrade job) to the printer over the connection the stream factory opens,
    /// in chunks of the factory's buffer size. The image stays locked in the cache while it is sent.
    /// </summary>
    public class PrinterFirmwareUpgrader : IFirmwareUpgrade
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("PrinterFirmwareUpgrader", typeof(PrinterFirmwareUpgrader));
        private readonly IFirmwareCache firmwareCache;

        public PrinterFirmwareUpgrader(IFirmwareCache firmwareCache)
        {
            Guard.ArgumentNotNull(firmwareCache, "firmwareCache");
            this.firmwareCache = firmwareCache;
        }

        public async Task<bool> SendFirmwareToDeviceAsync(FirmwareJob firmwareJob, IPrinterStreamFactory streamFactory)
        {
            Guard.ArgumentNotNull(firmwareJob, "firmwareJob");
            Guard.ArgumentNotNull(streamFactory, "streamFactory");

            string imageFileName = firmwareJob.image?.ImageFileName;
            string fileName = this.firmwareCache.FileNameForImage(imageFileName);
            if (fileName == null || !File.Exists(fileName))
            {
                Tracer.WarningMsg("Firmware image={0} is not in the cache", null, imageFileName);
                return false;
            }

            this.firmwareCache.LockImage(imageFileName);
            try
            {
                using (var connection = streamFactory.OpenNetworkConnection())
                {
                    if (!connection.Open())
                    {
                        Tracer.WarningMsg("Could not connect to printer={0}", null, firmwareJob.deviceAddress);
                        return false;
                    }

                    var buffer = new byte[streamFactory.SendBufferSize];
                    using (var file = File.OpenRead(fileName))
                    {
                        int read;
                        while ((read = await file.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await connection.SendChunkAsync(buffer, read);
                            firmwareJob.fileBlocks++;
                        }
                    }

                    connection.Close();
                }

                Tracer.InfoMsg("Sent firmware image={0} to printer={1} in {2} blocks", null, imageFileName, firmwareJob.deviceAddress, firmwareJob.fileBlocks);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("Sending firmware image={0} to printer={1} failed: {2}", ex, imageFileName, firmwareJob.deviceAddress, ex.Message);
                return false;
            }
            finally
            {
                this.firmwareCache.UnlockImage(imageFileName);
            }
        }
    }
}
