/*
 * Declares SNMP setting access for devices. It covers choosing a manager per operation and
 * setting, reading and writing values singly or in lists, and a cache that can be cleared or
 * written back. It also covers parameter checks before get and set, and helpers that log
 * exceptions.
 */
using NetToolWorks.Snmp;
using System.Collections.Generic;

namespace EapNetworkLib
{
    public interface ISnmpManager
    {
        NetToolWorks.Snmp.SnmpContextInformation GetSnmpV3Context(NetLibDeviceCredentials credentials);

        /// <summary>
        /// Picks a protocol manager for the device from the operation, read or write, and from the
        /// setting.
        /// </summary>
        IEapSnmpProtocolManager GetManager(DeviceAddress device, SnmpManagerOperationType operation, SnmpSetting setting);

        void LogCredentials(SnmpSetting setting, SnmpManagerOperationType operation);

        List<string> GetValues(DeviceAddress address, List<SnmpSetting> settings);

        string GetSettingValue(DeviceAddress device, Setting setting);

        List<SnmpSetting> GetSettingValue(DeviceAddress device, List<SnmpSetting> settings);

        void SetSettingValue(DeviceAddress device, Setting setting);

        string GetSettingValue(DeviceAddress device, SnmpSetting setting);

        SnmpSetting GetSetting(DeviceAddress device, SnmpSetting setting);

        void SetSettingValue(DeviceAddress device, SnmpSetting setting);

        void ClearCache(DeviceAddress device);

        void ClearCache();

        void WriteBackCache(DeviceAddress device);

        void ValidateSnmpGetParameters(string host, SnmpSetting setting);

        void ValidateSnmpSetParameters(string host, SnmpSetting setting);

        /// <summary>
        /// Fetches the device's SNMP engine identifier as raw bytes.
        /// </summary>
        byte[] GetEngineID(DeviceAddress address, SnmpSetting setting);

        void ThrowExceptionWithLogging(System.Exception exception);

        void ThrowExceptionMessageWithLogging(System.Exception exception);

        /// <summary>
        /// Attaches one exception to a list of settings.
        /// </summary>
        void SetExceptionInSettings(List<Setting> settings, EapNetworkException exception);
    }
}
