/*
 * Represents the endOfMibView exception marker, which carries an OID and no value. The Value
 * setter discards whatever it is given, so Value always reads null.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    internal class NtwEndOfMibViewExceptionSnmpVariable : NtwSnmpVariable
    {
        /// <summary>
        /// Compared against the library variable's Type cast to int, not against a named
        /// SnmpVariableType member.
        /// </summary>
        private const int EndOfMibViewTypeCode = 130;

        private object itsValue;

        private NtwEndOfMibViewExceptionSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.EndOfMibViewException; }
        }

        public override object Value
        {
            get { return itsValue; }
            // Any assigned value, non-null included, is dropped and null is stored.
            set { itsValue = null; }
        }

        internal static NtwEndOfMibViewExceptionSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Any other type code throws ArgumentException; only the OID is copied from a matching
            // variable.
            if ((int)snmpVariable.Type != EndOfMibViewTypeCode)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var variable = new NtwEndOfMibViewExceptionSnmpVariable
                            {
                                ObjectIdentifier = snmpVariable.ObjectIdentifier
                            };
            return variable;
        }

        internal static NtwEndOfMibViewExceptionSnmpVariable Create(string objectIdentifier)
        {
            var variable = new NtwEndOfMibViewExceptionSnmpVariable
                            {
                                ObjectIdentifier = objectIdentifier
                            };

            return variable;
        }
    }
}
