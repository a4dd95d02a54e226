/*
 * Represents the noSuchInstance exception marker, which has an OID but no value. Value always
 * reads null because the setter ignores its argument.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwNoSuchInstanceExceptionSnmpVariable : NtwSnmpVariable
    {
        /// <summary>
        /// Matched against the library variable's Type cast to int; no named SnmpVariableType
        /// member is used.
        /// </summary>
        private const int NoSuchInstanceTypeCode = 129;

        private object itsValue;

        private NtwNoSuchInstanceExceptionSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.NoSuchInstanceException; }
        }

        public override object Value
        {
            get { return itsValue; }
            set { itsValue = null; }
        }

        internal static NtwNoSuchInstanceExceptionSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // A mismatched type code throws ArgumentException; for a match, only the OID is
            // carried over.
            if ((int)snmpVariable.Type != NoSuchInstanceTypeCode)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var variable = new NtwNoSuchInstanceExceptionSnmpVariable
            {
                ObjectIdentifier = snmpVariable.ObjectIdentifier,
            };
            return variable;
        }

        internal static NtwNoSuchInstanceExceptionSnmpVariable Create(string oid)
        {
            // Setting Value to null here does nothing beyond the setter's own reset to null.
            var variable = new NtwNoSuchInstanceExceptionSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = null
                            };

            return variable;
        }
    }
}
