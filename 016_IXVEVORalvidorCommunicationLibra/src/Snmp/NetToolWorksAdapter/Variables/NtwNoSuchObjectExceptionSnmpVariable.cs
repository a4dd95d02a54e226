/*
 * Represents the noSuchObject exception marker, which keeps an OID and no value; the Value setter
 * throws away its argument, so reads give null.
 */
using System;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwNoSuchObjectExceptionSnmpVariable : NtwSnmpVariable
    {
        /// <summary>
        /// Checked against the library variable's Type cast to int rather than against a named enum
        /// member.
        /// </summary>
        private const int NoSuchObjectTypeCode = 128;

        private object itsValue;

        private NtwNoSuchObjectExceptionSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.NoSuchObjectException; }
        }

        public override object Value
        {
            get { return itsValue; }
            // Whatever is assigned, null is stored.
            set { itsValue = null; }
        }

        internal static NtwNoSuchObjectExceptionSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Any other code throws ArgumentException, and a matching variable contributes only
            // its OID.
            if ((int)snmpVariable.Type != NoSuchObjectTypeCode)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var variable = new NtwNoSuchObjectExceptionSnmpVariable
                            {
                                ObjectIdentifier = snmpVariable.ObjectIdentifier,
                            };
            return variable;
        }

        /// <summary>
        /// Creates the marker from a bare OID, as NtwSnmpVariableFactory does.
        /// </summary>
        internal static NtwNoSuchObjectExceptionSnmpVariable Create(string oid)
        {
            var variable = new NtwNoSuchObjectExceptionSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = null
                            };
            return variable;
        }
    }
}
