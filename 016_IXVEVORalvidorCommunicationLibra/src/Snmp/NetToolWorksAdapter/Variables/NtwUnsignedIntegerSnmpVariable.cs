/*
 * Adapts a NetToolWorks unsigned-integer variable to ISnmpVariable as a uint. Only the static
 * Create methods can build one: from a library variable whose Type must be UnsignedInteger, or
 * from an oid and a boxed value. The Value setter accepts only a boxed uint, so null or a boxed
 * long raises ArgumentException.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwUnsignedIntegerSnmpVariable : NtwSnmpVariable
    {
        uint itsValue;
        NtwUnsignedIntegerSnmpVariable()
        {
        }
        public override SnmpOidType SnmpOidType
        {
            get
            {
                return SnmpOidType.UnsignedInteger;
            }
        }
        public override object Value
        {
            get
            {
                return itsValue;
            }
            set
            {
                if (!(value is uint))
                {
                    throw new System.ArgumentException("Value must be of type uint", "value");
                }
                itsValue = (uint)value;
            }
        }
        internal static NtwUnsignedIntegerSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Type is compared before GetDerivedInstance is called, so a mismatch never reaches
            // the conversion.
            if(snmpVariable.Type != SnmpVariableType.UnsignedInteger)
            {
                throw new System.ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            var unsignedIntegerSnmpVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpUnsignedIntegerVariable>(snmpVariable);
            return new NtwUnsignedIntegerSnmpVariable()
            {
                ObjectIdentifier = ((SnmpVariable)unsignedIntegerSnmpVariable).ObjectIdentifier,
                Value = unsignedIntegerSnmpVariable.Value
            };
        }
        /// <summary>
        /// The object parameter defers the uint check to the setter; for example, passing 7u works
        /// and passing 7 throws.
        /// </summary>
        internal static NtwUnsignedIntegerSnmpVariable Create(string oid, object unsignedInt)
        {
            return new NtwUnsignedIntegerSnmpVariable()
            {
                ObjectIdentifier = oid,
                Value = unsignedInt
            };
        }
    }
}
