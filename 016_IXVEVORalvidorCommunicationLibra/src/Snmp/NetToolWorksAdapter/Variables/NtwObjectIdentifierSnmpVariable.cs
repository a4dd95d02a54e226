/*
 * Adapts a NetToolWorks object-identifier variable into the library's ISnmpVariable and holds the
 * value as a string. Instances come only from the static Create methods, since the constructor is
 * private. One method converts a library SnmpVariable after checking its type; the other builds
 * from an oid and a string value. Both go through the Value setter, which accepts null or a
 * string.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwObjectIdentifierSnmpVariable : NtwSnmpVariable
    {
        string itsValue;
        NtwObjectIdentifierSnmpVariable()
        {
        }
        public override SnmpOidType SnmpOidType
        {
            get
            {
                return SnmpOidType.ObjectIdentifier;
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
                string val = null;
                if (value != null)
                {
                    val = value as string;
                    if (val == null)
                    {
                        // A non-null value of any other type raises ArgumentNullException.
                        throw new System.ArgumentNullException("value", "Value must be of type string");
                    }
                }
                itsValue = val;
            }
        }
        internal static NtwObjectIdentifierSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // A mismatched Type raises ArgumentException before any conversion.
            if(snmpVariable.Type != SnmpVariableType.ObjectIdentifier)
            {
                throw new System.ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            var objectIdentifierSnmpVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpObjectIdentifierVariable>(snmpVariable);
            return new NtwObjectIdentifierSnmpVariable()
            {
                ObjectIdentifier = ((SnmpVariable)objectIdentifierSnmpVariable).ObjectIdentifier,
                Value = objectIdentifierSnmpVariable.Value
            };
        }
        /// <summary>
        /// oid names the variable; objectIdentifier is the value it holds.
        /// </summary>
        internal static NtwObjectIdentifierSnmpVariable Create(string oid, string objectIdentifier)
        {
            return new NtwObjectIdentifierSnmpVariable()
            {
                ObjectIdentifier = oid,
                Value = objectIdentifier
            };
        }
    }
}
