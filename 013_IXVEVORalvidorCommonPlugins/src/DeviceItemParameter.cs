/*
 * Names a DeviceItemValue. Equality adds a Name check on top of the base Value and ValueType
 * comparison, and the operators go through EqualityOperator.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using System;

    using IXVEVO.Ralvidor.Common.Utility;

    public class DeviceItemParameter : DeviceItemValue
    {
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            DeviceItemParameter other = obj as DeviceItemParameter;

            return this.Equals(other);
        }

        /// <summary>
        /// Checks Name first, then passes Value and ValueType to DeviceItemValue.Equals.
        /// </summary>
        public bool Equals(DeviceItemParameter parameter)
        {
            if ((object)parameter == null)
            {
                return false;
            }

            if ((object)this == parameter)
            {
                return true;
            }

            if (this.Name != parameter.Name)
            {
                return false;
            }

            return base.Equals(parameter);          
        }

        public static bool operator ==(DeviceItemParameter parameter1, DeviceItemParameter parameter2)
        {
            return EqualityOperator.Equal(parameter1, parameter2);
        }

        public static bool operator !=(DeviceItemParameter parameter1, DeviceItemParameter parameter2)
        {
            return EqualityOperator.NotEqual(parameter1, parameter2);
        }

        /// <summary>
        /// Leaves Name out of the hash. This stays consistent with Equals, because equal parameters
        /// also have equal Value and ValueType.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
