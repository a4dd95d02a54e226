/*
 * Adapts a NetToolWorks time-ticks variable to ISnmpVariable with a uint value. Create either
 * checks the library variable's Type before converting or builds from an oid and an object. Both
 * paths set Value, which accepts only a boxed uint; the private constructor leaves Value at 0
 * until then.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwTimeTicksSnmpVariable : NtwSnmpVariable
    {
        uint itsValue;
        NtwTimeTicksSnmpVariable()
        {
        }
        public override SnmpOidType SnmpOidType
        {
            get
            {
                return SnmpOidType.TimeTicks;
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
                // null and other numeric types fail here; a boxed int 5 is not uint, so it raises
                // ArgumentException.
                if (!(value is uint))
                {
                    throw new System.ArgumentException("Value must be of type uint", "value");
                }
                var val = (uint)value;
                itsValue = val;
            }
        }
        internal static NtwTimeTicksSnmpVariable Create(SnmpVariable snmpVariable)
        {
            if(snmpVariable.Type != SnmpVariableType.TimeTicks)
            {
                throw new System.ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            var timeTicksSnmpVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpTimeTicksVariable>(snmpVariable);
            return new NtwTimeTicksSnmpVariable()
            {
                ObjectIdentifier = ((SnmpVariable)timeTicksSnmpVariable).ObjectIdentifier,
                Value = timeTicksSnmpVariable.Value
            };
        }
        /// <summary>
        /// unsignedInt is untyped; the Value setter is what enforces uint.
        /// </summary>
        internal static NtwTimeTicksSnmpVariable Create(string oid, object unsignedInt)
        {
            return new NtwTimeTicksSnmpVariable()
            {
                ObjectIdentifier = oid,
                Value = unsignedInt
            };
        }
    }
}
