// Stand-in for DeviceId's builder extensions: the machine values a device id is made of, read
// through WMI on Windows and from the kernel's files elsewhere.
using System;
using DeviceId.Components;

namespace DeviceId
{
    public static class DeviceIdBuilderExtensions
    {
        private static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static DeviceIdBuilder AddMachineName(this DeviceIdBuilder builder)
        {
            return builder.AddComponent(new ValueDeviceIdComponent("MachineName", Environment.MachineName));
        }

        public static DeviceIdBuilder AddProcessorId(this DeviceIdBuilder builder)
        {
            return builder.AddComponent(IsWindows
                ? (IDeviceIdComponent)new WmiDeviceIdComponent("ProcessorId", "Win32_Processor", "ProcessorId")
                : new FileDeviceIdComponent("ProcessorId", "/proc/cpuinfo", "Serial"));
        }

        public static DeviceIdBuilder AddMotherboardSerialNumber(this DeviceIdBuilder builder)
        {
            return builder.AddComponent(IsWindows
                ? (IDeviceIdComponent)new WmiDeviceIdComponent("MotherboardSerialNumber", "Win32_BaseBoard", "SerialNumber")
                : new FileDeviceIdComponent("MotherboardSerialNumber", "/sys/class/dmi/id/board_serial", null));
        }

        public static DeviceIdBuilder AddOSInstallationID(this DeviceIdBuilder builder)
        {
            return builder.AddComponent(IsWindows
                ? (IDeviceIdComponent)new WmiDeviceIdComponent("OSInstallationID", "Win32_OperatingSystem", "SerialNumber")
                : new FileDeviceIdComponent("OSInstallationID", "/etc/machine-id", null));
        }

        public static DeviceIdBuilder AddSystemUUID(this DeviceIdBuilder builder)
        {
            return builder.AddComponent(IsWindows
                ? (IDeviceIdComponent)new WmiDeviceIdComponent("SystemUUID", "Win32_ComputerSystemProduct", "UUID")
                : new FileDeviceIdComponent("SystemUUID", "/sys/class/dmi/id/product_uuid", null));
        }
    }
}
