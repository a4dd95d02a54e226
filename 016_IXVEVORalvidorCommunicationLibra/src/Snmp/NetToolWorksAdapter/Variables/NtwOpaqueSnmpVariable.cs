/*
 * Adapts a NetToolWorks opaque variable to ISnmpVariable and keeps its value as a string. Objects
 * are made only through Create, either from a library variable whose Type must be Opaque or from
 * an oid and a value. Both routes use the Value setter, so only null or a string is accepted.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwOpaqueSnmpVariable : NtwSnmpVariable
    {
        string itsValue;
        NtwOpaqueSnmpVariable()
        {
        }
        public override SnmpOidType SnmpOidType
        {
            get
            {
                return SnmpOidType.Opaque;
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
                        // Rejects any other type with ArgumentNullException.
                        throw new System.ArgumentNullException("value", "Value must be of type string");
                    }
                }
                itsValue = val;
            }
        }
        internal static NtwOpaqueSnmpVariable Create(SnmpVariable snmpVariable)
        {
            if(snmpVariable.Type != SnmpVariableType.Opaque)
            {
                throw new System.ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            var opaqueSnmpVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpOpaqueVariable>(snmpVariable);
            return new NtwOpaqueSnmpVariable()
            {
                ObjectIdentifier = ((SnmpVariable)opaqueSnmpVariable).ObjectIdentifier,
                Value = opaqueSnmpVariable.Value
            };
        }
        /// <summary>
        /// opaque is typed object, but anything other than null or a string fails in the setter.
        /// </summary>
        internal static NtwOpaqueSnmpVariable Create(string oid, object opaque)
        {
            return new NtwOpaqueSnmpVariable()
            {
                ObjectIdentifier = oid,
                Value = opaque
            };
        }
    }
}
