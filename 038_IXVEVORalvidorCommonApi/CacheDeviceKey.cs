using System;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The key of a device in the device cache: model name and intrinsic id (a serial number or a UUID).
    /// </summary>
    public class CacheDeviceKey
    {


        /// <summary>
        /// Initializes a new instance of the <see cref="CacheDeviceKey"/> class.
        /// </summary>
        public CacheDeviceKey(string modelName, string intrinsicId, bool useSerialNumber)
        {
            this.ModelName = modelName;
            this.IntrinsicId = intrinsicId;
            this.UseSerialNumber = useSerialNumber;
        }

        public string ModelName { get; }

        public string IntrinsicId { get; }

        public bool UseSerialNumber { get; }

        public override bool Equals(object obj)
        {
            var other = obj as CacheDeviceKey;
            return other != null
                && string.Equals(this.ModelName, other.ModelName, StringComparison.Ordinal)
                && string.Equals(this.IntrinsicId, other.IntrinsicId, StringComparison.Ordinal)
                && this.UseSerialNumber == other.UseSerialNumber;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.ModelName?.GetHashCode() ?? 0;
                hash = (hash * 397) ^ (this.IntrinsicId?.GetHashCode() ?? 0);
                return (hash * 397) ^ this.UseSerialNumber.GetHashCode();
            }
        }
    }
}
