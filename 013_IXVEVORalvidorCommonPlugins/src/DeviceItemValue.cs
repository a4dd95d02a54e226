/*
 * Holds an item value as a string together with its declared type. It gives value equality over
 * both fields, and its operators go through EqualityOperator.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using IXVEVO.Ralvidor.Common.Utility;

    public class DeviceItemValue
    {
        public string Value { get; set; }

        public DeviceItemValueType ValueType { get; set; }

        public override bool Equals(object obj)
        {
            DeviceItemValue other = obj as DeviceItemValue;

            return this.Equals(other);
        }

        /// <summary>
        /// Reference equality returns true early. Otherwise Value is compared as a string, with
        /// ordinal matching that is case-sensitive, and then ValueType.
        /// </summary>
        public bool Equals(DeviceItemValue deviceItemValue)
        {
            if ((object)deviceItemValue == null)
            {
                return false;
            }

            if ((object)this == deviceItemValue)
            {
                return true;
            }

            if (this.Value != deviceItemValue.Value)
            {
                return false;
            }

            if (this.ValueType != deviceItemValue.ValueType)
            {
                return false;
            }

            return true;
        }

        public static bool operator ==(DeviceItemValue deviceItemValue1, DeviceItemValue deviceItemValue2)
        {
            return EqualityOperator.Equal(deviceItemValue1, deviceItemValue2);
        }

        public static bool operator !=(DeviceItemValue deviceItemValue1, DeviceItemValue deviceItemValue2)
        {
            return EqualityOperator.NotEqual(deviceItemValue1, deviceItemValue2);
        }

        /// <summary>
        /// A null Value counts as 0. For example, a null Value gives 0 * 397 ^ ValueType hash,
        /// which is just the ValueType hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ((this.Value == null ? 0 : this.Value.GetHashCode()) * 397) ^ this.ValueType.GetHashCode();
        }
    }
}
