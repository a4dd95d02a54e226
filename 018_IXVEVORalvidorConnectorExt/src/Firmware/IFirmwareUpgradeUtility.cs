/*
 * Declares the upgrade outcome enum and the contract that FirmwareUpgradeUtility implements.
 * Through it, callers prepare a device for a firmware upgrade, read its version, manage reboot
 * monitors and restore changed settings.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// These are the values carried by UpgradeResponse.Reason. Failed is the first member, so an
    /// unset field defaults to Failed.
    /// </summary>
    public enum UpgradeReason
    {
        Failed,
        InProgress,
        Success,
        CancelPending,
        Canceled
    }

    /// <summary>
    /// In FirmwareUpgradeUtility, ResetDeviceAsync runs the port reset and then the RFU reset,
    /// ignoring both boolean results.
    /// </summary>
    public interface IFirmwareUpgradeUtility
    {
        Task<bool> ResetPrinterPort9100Async(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        Task<DeviceResultReason> EnablePrinterPort9100Async(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        Task<DeviceResultReason> EnableRFUAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        Task<bool> ResetRFUAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        bool SetupLostDevice(DeviceIdentifier deviceIdentifier);

        bool RemoveDeviceMonitor(DeviceIdentifier deviceIdentifier);

        Task<FirmwareVersionResult> RetrieveCurrentFirmwareVersionAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        Task<DeviceResultReason> EnableDeviceRecoveryModeAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);

        bool InsertDeviceMonitor(DeviceIdentifier device, IDictionary<string, string> correlationData, WorkType monitorType);
        Task ResetDeviceAsync(DeviceIdentifier deviceIdentifier, CancellationToken cancelToken);
    }
}
