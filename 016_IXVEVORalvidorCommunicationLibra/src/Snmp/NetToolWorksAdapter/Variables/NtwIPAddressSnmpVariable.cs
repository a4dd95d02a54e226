/*
 * Holds an IP address SNMP value as a string, built from a decoded library IPAddress variable or
 * from an OID and a string. The setter accepts null or a string and stores the text as given,
 * without checking its format.
 */
using NetToolWorks.Snmp;
using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwIPAddressSnmpVariable : NtwSnmpVariable
    {
        private string itsValue;

        private NtwIPAddressSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.IPAddress; }
        }

        public override object Value
        {
            get { return itsValue; }
            set
            {
                // Null is kept as null; any non-string object, such as a byte array, throws
                // ArgumentNullException with the type message.
                string strValue = null;
                if (value != null)
                {
                    strValue = value as string;
                    if (strValue == null)
                    {
                        throw new ArgumentNullException("value", "Value must be of type string");
                    }
                }
                itsValue = strValue;
            }
        }

        internal static NtwIPAddressSnmpVariable Create(SnmpVariable snmpVariable)
        {
            // Other library variable types are rejected with ArgumentException before the value is
            // read.
            if (snmpVariable.Type != SnmpVariableType.IPAddress)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var ntwVariable = SnmpVariableTypeCracker.GetDerivedInstance<SnmpIPAddressVariable>(snmpVariable);

            var variable = new NtwIPAddressSnmpVariable
                            {
                                ObjectIdentifier = ntwVariable.ObjectIdentifier,
                                Value = ntwVariable.Value
                            };

            return variable;
        }

        /// <summary>
        /// The string goes through the Value setter, so a null ip gives a variable with a null
        /// value.
        /// </summary>
        internal static NtwIPAddressSnmpVariable Create(string oid, string ip)
        {
            var variable = new NtwIPAddressSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = ip
                            };

            return variable;
        }
    }
}
