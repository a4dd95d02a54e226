/*
 * Holds an Integer SNMP value as an int, created from a decoded library Integer variable or from
 * an OID and an int. Both Create methods assign through the Value setter, which accepts only a
 * boxed int.
 */
using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwIntegerSnmpVariable : NtwSnmpVariable
    {
        private int itsValue;

        private NtwIntegerSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Integer; }
        }

        public override object Value
        {
            get { return itsValue; }
            set
            {
                // The is-check needs an exact boxed int: a boxed long 7 or short 7 throws
                // ArgumentException.
                if (!(value is int))
                {
                    throw new ArgumentException("Value must be of type long", "value");
                }
                itsValue = (int)value;
            }
        }

        internal static NtwIntegerSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Variables whose library Type is not Integer throw ArgumentException.
            if (snmpVariable.Type != SnmpVariableType.Integer)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var ntwVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpIntegerVariable>(snmpVariable);

            var variable = new NtwIntegerSnmpVariable
                            {
                                ObjectIdentifier = ntwVariable.ObjectIdentifier,
                                Value = ntwVariable.Value
                            };

            return variable;
        }

        /// <summary>
        /// Because it takes an int, this path always passes the setter's type check.
        /// </summary>
        internal static NtwIntegerSnmpVariable Create(string oid, int integer)
        {
            var variable = new NtwIntegerSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = integer
                            };

            return variable;
        }
    }
}
