/*
 * Holds a Gauge32 SNMP value as a uint, built from a decoded library variable of type Gauge or
 * from an OID and a boxed value. Both Create methods set Value through its setter, so a wrong
 * runtime type fails in either path.
 */
using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwGauge32SnmpVariable : NtwSnmpVariable
    {
        private uint itsValue;

        private NtwGauge32SnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Gauge32; }
        }

        public override object Value
        {
            get { return itsValue; }
            set
            {
                // Only a boxed uint passes the is-check; a boxed int or long throws
                // ArgumentException even when the number would fit.
                if (!(value is uint))
                {
                    throw new ArgumentException("Value must be of type long", "value");
                }
                itsValue = (uint)value;
            }
        }

        internal static NtwGauge32SnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Library variables of any type other than Gauge throw before their value is touched.
            if (snmpVariable.Type != SnmpVariableType.Gauge)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var ntwVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpGauge32Variable>(snmpVariable);

            var variable = new NtwGauge32SnmpVariable
                            {
                                ObjectIdentifier = ntwVariable.ObjectIdentifier,
                                Value = ntwVariable.Value
                            };

            return variable;
        }

        /// <summary>
        /// The value is checked only when the initializer assigns Value.
        /// </summary>
        internal static NtwGauge32SnmpVariable Create(string oid, object unsignedInt)
        {
            var variable = new NtwGauge32SnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = unsignedInt
                            };
            return variable;
        }
    }
}
