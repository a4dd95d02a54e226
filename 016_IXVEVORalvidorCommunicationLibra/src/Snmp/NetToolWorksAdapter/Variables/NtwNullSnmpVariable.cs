/*
 * Represents an SNMP NULL value, which carries only an OID; the Value setter ignores its argument
 * and stores null, so Value always reads null.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwNullSnmpVariable : NtwSnmpVariable
    {
        private object itsValue;

        /// <summary>
        /// Instances come only from the two Create methods.
        /// </summary>
        private NtwNullSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Null; }
        }

        public override object Value
        {
            get { return itsValue; }
            // A non-null assignment is not rejected, just dropped.
            set { itsValue = null; }
        }

        internal static NtwNullSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Only library variables of type NullObject are accepted, and the OID is the only
            // thing copied.
            if (snmpVariable.Type != SnmpVariableType.NullObject)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var variable = new NtwNullSnmpVariable
                            {
                                ObjectIdentifier = snmpVariable.ObjectIdentifier
                            };

            return variable;
        }

        internal static NtwNullSnmpVariable Create(string oid)
        {
            var variable = new NtwNullSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = null
                            };

            return variable;
        }
    }
}
