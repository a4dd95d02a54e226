using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Api.Proxy.Firmware;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Persist;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Legacy firmware upgrade: the connector downloads the image into its firmware cache, readies the printer
    /// (port 9100, remote firmware upgrade, recovery mode), pushes the image over port 9100 and leaves the reboot to a
    /// device monitor. The result is posted when the job ends: InProgress once the image is sent, else Failed.
    /// </summary>
    public class FirmwareWorkHandler : WorkHandler<FirmwareUpgradeRequest, UpgradeResponse>
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("FirmwareWorkHandler", typeof(FirmwareWorkHandler));

        private readonly IDeviceCache deviceCache;
        private readonly IFirmwareDownload firmwareDownload;
        private readonly IFirmwareUpgradeUtility firmwareUpgradeUtility;
        private readonly IFirmwareUpgrade firmwareUpgrade;
        private readonly IFirmwareCache firmwareCache;

        public FirmwareWorkHandler(IWorkResultResponder responder,
            IDeviceCache deviceCache,
            IFirmwareDownload firmwareDownload,
            IFirmwareUpgradeUtility firmwareUpgradeUtility,
            IFirmwareUpgrade firmwareUpgrade,
            IFirmwareCache firmwareCache)
            : base(responder)
        {
            Guard.ArgumentNotNull(deviceCache, "deviceCache");
            Guard.ArgumentNotNull(firmwareDownload, "firmwareDownload");
            Guard.ArgumentNotNull(firmwareUpgradeUtility, "firmwareUpgradeUtility");
            Guard.ArgumentNotNull(firmwareUpgrade, "firmwareUpgrade");
            Guard.ArgumentNotNull(firmwareCache, "firmwareCache");

            this.deviceCache = deviceCache;
            this.firmwareDownload = firmwareDownload;
            this.firmwareUpgradeUtility = firmwareUpgradeUtility;
            this.firmwareUpgrade = firmwareUpgrade;
            this.firmwareCache = firmwareCache;
        }

        public override WorkType WorkType
        {
            get { return WorkType.FirmwareUpgrade; }
        }

        protected override async Task HandleAsync(IDictionary<string, string> correlationData, FirmwareUpgradeRequest request, CancellationToken cancelToken)
        {
            Guard.ArgumentNotNull(request, "request");
            Guard.ArgumentNotNull(request.DeviceIdentifier, "request.DeviceIdentifier");
            Guard.ArgumentNotNull(request.FirmwareInfo, "request.FirmwareInfo");

            var response = new UpgradeResponse { Reason = UpgradeReason.Failed, OriginalFWVersion = "Unknown", FinalFWVersion = "Unknown" };
            var imageFileName = request.FirmwareInfo.ImageFileName;
            DeviceIdentifier deviceIdentifier = null;
            var pushed = false;
            try
            {
                var resolved = await this.deviceCache.ResolveDeviceAsync(request.DeviceIdentifier, cancelToken);
                if (resolved.IsFailedOrCanceledDeviceResponse() || resolved.DSDevice == null)
                {
                    response.Details = resolved.InternalDeviceResponse?.Response?.State?.Reason ?? DeviceResultReason.UnknownCondition.ToString();
                    return;
                }

                deviceIdentifier = resolved.DSDevice.ToDeviceIdentifier();
                var currentVersion = await this.firmwareUpgradeUtility.RetrieveCurrentFirmwareVersionAsync(deviceIdentifier, cancelToken);
                if (currentVersion.Reason == DeviceResultReason.Success)
                {
                    response.OriginalFWVersion = currentVersion.Version;
                }

                long size;
                long.TryParse(request.FirmwareInfo.Size, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out size);
                if (!await this.firmwareCache.RegisterImageAsync(imageFileName, size, cancelToken))
                {
                    response.Details = "Connector could not register a location for the image";
                    return;
                }

                this.firmwareCache.LockImage(imageFileName);
                var firmwareInfo = await this.firmwareDownload.DownloadFirmwareImageAsync(request.FirmwareInfo, cancelToken).Task;
                if (firmwareInfo == null)
                {
                    response.Details = DeviceResultReason.DownloadFirmwareImageFailed.ToString();
                    return;
                }

                var port9100Result = await this.firmwareUpgradeUtility.EnablePrinterPort9100Async(deviceIdentifier, cancelToken);
                var rfuResult = port9100Result == DeviceResultReason.Success
                    ? await this.firmwareUpgradeUtility.EnableRFUAsync(deviceIdentifier, cancelToken)
                    : port9100Result;
                var recoveryResult = rfuResult == DeviceResultReason.Success
                    ? await this.firmwareUpgradeUtility.EnableDeviceRecoveryModeAsync(deviceIdentifier, cancelToken)
                    : rfuResult;
                if (recoveryResult != DeviceResultReason.Success)
                {
                    response.Details = $"Failed to ready the printer for the firmware, response={recoveryResult}";
                    return;
                }

                var address = deviceIdentifier.Addressing.Address;
                var addressType = deviceIdentifier.Addressing.AddressType;
                var job = new FirmwareJob(firmwareInfo, deviceIdentifier, null, address, addressType);
                pushed = await this.firmwareUpgrade.SendFirmwareToDeviceAsync(job, new PrinterStreamFactory(address, addressType, TimeSpan.FromMinutes(15)));
                if (!pushed)
                {
                    response.Details = DeviceResultReason.FailedToOperateDevice.ToString();
                    return;
                }

                if (this.firmwareUpgradeUtility.InsertDeviceMonitor(deviceIdentifier, correlationData, WorkType.FirmwareUpgrade))
                {
                    ConnectorContext.EventRouter.PublishEvent(new RebootDeviceMonitorEvent());
                    response.Reason = UpgradeReason.InProgress;
                    response.Details = "Firmware sent, monitoring reboot";
                }
                else
                {
                    this.firmwareUpgradeUtility.SetupLostDevice(deviceIdentifier);
                    response.Details = DeviceResultReason.FailedToOperateDevice.ToString();
                }
            }
            catch (Exception e)
            {
                Tracer.ErrorMsg("Exception upgrading device firmware", e);
                response.Details = cancelToken.IsCancellationRequested
                    ? DeviceResultReason.TaskCanceled.ToString()
                    : DeviceResultReason.FailedToGetResponseFromDevice.ToString();
            }
            finally
            {
                if (!pushed && deviceIdentifier != null)
                {
                    await this.firmwareUpgradeUtility.ResetDeviceAsync(deviceIdentifier, CancellationToken.None);
                }

                this.firmwareCache.UnlockImage(imageFileName);
                Tracer.InfoMsg("Firmware upgrade result={0}, details={1}", null, response.Reason, response.Details);
                this.PostResult(correlationData, response);
            }
        }
    }
}
