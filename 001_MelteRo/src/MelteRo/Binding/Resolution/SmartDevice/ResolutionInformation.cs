/*
 * Holds a device's ID, model and management contract ID, read from and written to JSON under
 * camel-case names, and compares instances by value. The == operator, Equals and GetHashCode all
 * use the same three strings, so two instances with matching values are equal and hash alike. The
 * != operator negates ==.
 */
namespace MelteRo.Binding.Resolution.SmartDevice
{
    using Newtonsoft.Json;

    internal class ResolutionInformation
    {
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }

        [JsonProperty(PropertyName = "managementContractId")]
        public string ManagementContractId { get; set; }

        public static bool operator ==(ResolutionInformation resolutionInformation, ResolutionInformation otherResolutionInformation)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(resolutionInformation, otherResolutionInformation))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (ReferenceEquals(resolutionInformation, null) || ReferenceEquals(otherResolutionInformation, null))
            {
                return false;
            }

            // String == compares contents ordinally and case-sensitively, and two null fields
            // count as equal.
            return resolutionInformation.DeviceId == otherResolutionInformation.DeviceId
                   && resolutionInformation.Model == otherResolutionInformation.Model
                   && resolutionInformation.ManagementContractId == otherResolutionInformation.ManagementContractId;
        }

        public static bool operator !=(ResolutionInformation resolutionInformation, ResolutionInformation otherResolutionInformation)
        {
            return !(resolutionInformation == otherResolutionInformation);
        }

        public override bool Equals(object obj)
        {
            ResolutionInformation otherResolutionInformation = obj as ResolutionInformation;

            // This != goes through the overloaded operator, whose ReferenceEquals checks end the
            // call without recursing back into Equals.
            return otherResolutionInformation != null
                && this.DeviceId == otherResolutionInformation.DeviceId
                && this.Model == otherResolutionInformation.Model
                && this.ManagementContractId == otherResolutionInformation.ManagementContractId;
        }

        public override int GetHashCode()
        {
            // Starts from a constant seed, then for each field in a fixed order multiplies by 2897
            // and adds that field's hash, with a null field adding 0. Because of this, equal
            // instances give equal hashes.
            return ((unchecked(4339 * 2897) +
                      (this.DeviceId == null ? 0 : this.DeviceId.GetHashCode())) * 2897 +
                    (this.Model == null ? 0 : this.Model.GetHashCode())) * 2897 +
                   (this.ManagementContractId == null ? 0 : this.ManagementContractId.GetHashCode());
        }

        public override string ToString()
        {
            // Concatenation turns a null field into empty text, so a missing model prints as
            // "Model=," without throwing.
            return "DeviceIdentity: DeviceId=" + this.DeviceId + ", Model=" + this.Model + ", ManagementContractId=" + this.ManagementContractId;
        }
    }
}
