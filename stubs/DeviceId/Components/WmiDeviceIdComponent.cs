// Stand-in for DeviceId's WmiDeviceIdComponent: a property of the WMI class's instances, joined.
using System;
using System.Collections.Generic;
using System.Management;

namespace DeviceId.Components
{
    public class WmiDeviceIdComponent : IDeviceIdComponent
    {
        private readonly string className;
        private readonly string propertyName;

        public WmiDeviceIdComponent(string name, string className, string propertyName)
        {
            Name = name;
            this.className = className;
            this.propertyName = propertyName;
        }

        public string Name { get; }

        public string GetValue()
        {
            // WMI is Windows only.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }

            var values = new List<string>();
            using (var searcher = new ManagementObjectSearcher("SELECT " + propertyName + " FROM " + className))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    var value = item[propertyName];
                    if (value != null)
                    {
                        values.Add(value.ToString());
                    }

                    item.Dispose();
                }
            }

            values.Sort(StringComparer.Ordinal);
            return values.Count > 0 ? string.Join(",", values) : null;
        }
    }
}
