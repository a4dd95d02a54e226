/*
 * Holds a Counter64 SNMP value as a ulong, created from a decoded library variable or from an OID
 * and a boxed value. Both Create methods assign through the Value setter, so each of them enforces
 * the ulong rule.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwCounter64SnmpVariable : NtwSnmpVariable
    {
        private ulong itsValue;

        private NtwCounter64SnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Counter64; }
        }

        public override object Value
        {
            get { return itsValue; }
            set
            {
                // Requires an exact boxed ulong; a boxed uint or long throws ArgumentException
                // even when the number fits.
                if (!(value is ulong))
                {
                    throw new ArgumentException("Value must be of type uint64Value", "value");
                }
                ulong uint64Value = (ulong)value;
                itsValue = uint64Value;
            }
        }

        internal static NtwCounter64SnmpVariable Create(SnmpVariable snmpVariable)
        {
            // A library variable whose Type is not Counter64 is rejected before its value is read.
            if (snmpVariable.Type != SnmpVariableType.Counter64)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var ntwVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpCounter64Variable>(snmpVariable);

            var variable = new NtwCounter64SnmpVariable
                            {
                                ObjectIdentifier = ntwVariable.ObjectIdentifier,
                                Value = ntwVariable.Value
                            };
            return variable;
        }

        /// <summary>
        /// The object parameter is not checked here; a wrong runtime type throws from the Value
        /// setter during the initializer.
        /// </summary>
        internal static NtwCounter64SnmpVariable Create(string oid, object unsignedLong)
        {
            var variable = new NtwCounter64SnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = unsignedLong
                            };

            return variable;
        }
    }
}
