using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.AssessAndRemediate
{
    /// <summary>
    /// Assessment (and remediation) work on one device.
    /// </summary>
    public class ARDeviceRequest
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }
        public IEnumerable<ARConfigItem> ConfigItems { get; set; }
        public List<string> GetOnlyConfigItems { get; set; }
        public List<string> SetOnlyConfigItems { get; set; }
        public Dictionary<string, string> AssessAndRemediateConfigItemMap { get; set; }
        public List<string> PasswordItems { get; set; }
        public List<string> VerifyConfigItems { get; set; }

        /// <summary>
        /// A copy of this request with its own lists, so that the copy's items can be replaced without touching this one.
        /// </summary>
        public ARDeviceRequest Clone()
        {
            var copy = (ARDeviceRequest)this.MemberwiseClone();
            copy.ConfigItems = this.ConfigItems?.ToList();
            copy.GetOnlyConfigItems = this.GetOnlyConfigItems == null ? null : new List<string>(this.GetOnlyConfigItems);
            copy.SetOnlyConfigItems = this.SetOnlyConfigItems == null ? null : new List<string>(this.SetOnlyConfigItems);
            copy.PasswordItems = this.PasswordItems == null ? null : new List<string>(this.PasswordItems);
            copy.VerifyConfigItems = this.VerifyConfigItems == null ? null : new List<string>(this.VerifyConfigItems);
            copy.AssessAndRemediateConfigItemMap = this.AssessAndRemediateConfigItemMap == null ? null : new Dictionary<string, string>(this.AssessAndRemediateConfigItemMap);
            return copy;
        }

        /// <summary>
        /// The plain device request for the same device and items.
        /// </summary>
        public DeviceRequest ToDeviceRequest()
        {
            return new DeviceRequest { DeviceIdentifier = this.DeviceIdentifier, ConfigItems = this.ConfigItems };
        }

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
    }
}
