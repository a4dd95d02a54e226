// Stand-in for DeviceId's Linux components: a value read from a kernel file, whole or from its
// "key : value" line.
using System;
using System.IO;
using System.Linq;

namespace DeviceId.Components
{
    public class FileDeviceIdComponent : IDeviceIdComponent
    {
        private readonly string path;
        private readonly string key;

        public FileDeviceIdComponent(string name, string path, string key)
        {
            Name = name;
            this.path = path;
            this.key = key;
        }

        public string Name { get; }

        public string GetValue()
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                if (key == null)
                {
                    return File.ReadAllText(path).Trim();
                }

                return File.ReadAllLines(path)
                    .Select(line => line.Split(new[] { ':' }, 2))
                    .Where(parts => parts.Length == 2 && parts[0].Trim() == key)
                    .Select(parts => parts[1].Trim())
                    .FirstOrDefault();
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
