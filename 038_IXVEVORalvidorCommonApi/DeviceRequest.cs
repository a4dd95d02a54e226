using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Work on one device: the items to read or write.
    /// </summary>
    public class DeviceRequest
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public string Operation { get; set; }
        public IEnumerable<ConfigItem> ConfigItems { get; set; }

        /// <summary>
        /// Turns the values that arrived as JSON arrays into lists (see <see cref="ConfigItem.ConvertJArraysToListOfObjects"/>).
        /// </summary>
        public void ConvertJArraysToListOfObjects()
        {
            ConfigItem.ConvertJArraysToListOfObjects(this.ConfigItems);
        }

        /// <summary>
        /// Turns the values that arrived as JSON objects into dictionaries (see <see cref="ConfigItem.ConvertObjectsToDictionaries"/>).
        /// </summary>
        public void ConvertObjectsToDictionaries()
        {
            ConfigItem.ConvertObjectsToDictionaries(this.ConfigItems);
        }

        /// <summary>
        /// Gets the cloud id of the device, or null when it is not known.
        /// </summary>
        public long? GetDeviceId()
        {
            return this.DeviceIdentifier?.DeviceIdentity?.DeviceId;
        }
    }
}
