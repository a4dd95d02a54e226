/*
 * Holds a Counter32 SNMP value as a uint, built either from a decoded library variable or from an
 * OID and a boxed value. Both Create paths assign through the Value setter, so the uint rule
 * applies to each of them.
 */
using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwCounter32SnmpVariable : NtwSnmpVariable
    {
        private uint itsValue;

        /// <summary>
        /// The private constructor leaves the creation of instances to the Create methods.
        /// </summary>
        private NtwCounter32SnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Counter32; }
        }

        public override object Value
        {
            get { return itsValue; }
            set
            {
                // Only an exact boxed uint passes; a boxed int 5 or long 5 throws
                // ArgumentException, since the is-check does not convert.
                if (!(value is uint))
                {
                    throw new ArgumentException("Value must be of type long", "value");
                }
                itsValue = (uint)value;
            }
        }

        internal static NtwCounter32SnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Only a library variable of type Counter is accepted; any other type throws before
            // conversion starts.
            if (snmpVariable.Type != SnmpVariableType.Counter)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var ntwVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpCounter32Variable>(snmpVariable);

            var variable = new NtwCounter32SnmpVariable
                            {
                                ObjectIdentifier = ntwVariable.ObjectIdentifier,
                                Value = ntwVariable.Value
                            };

            return variable;
        }

        internal static NtwCounter32SnmpVariable Create(string oid, object unsignedInt)
        {
            var variable = new NtwCounter32SnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = unsignedInt
                            };
            return variable;
        }
    }
}
