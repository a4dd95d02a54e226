/*
 * Holds an NSAP SNMP value as a byte array, built from a decoded library NSAP variable, from
 * bytes, or from a string encoded as UTF-8. The setter copies incoming arrays, so later changes to
 * the caller's array do not reach the variable. The getter, however, returns the stored array
 * itself.
 */
using System;
using System.Text;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwNsapSnmpVariable : NtwSnmpVariable
    {
        private byte[] itsValueBytes;

        private NtwNsapSnmpVariable()
        {
        }

        public override SnmpOidType SnmpOidType
        {
            get { return IXVEVO.Ralvidor.CommunicationLibrary.Snmp.SnmpOidType.Nsap; }
        }

        public override object Value
        {
            get { return itsValueBytes; }
            set
            {
                if (value == null)
                {
                    itsValueBytes = null;
                    return;
                }

                // Any non-null value that is not a byte[] throws ArgumentNullException; a string
                // must go through the string Create overload.
                var valueBytes = value as byte[];
                if (valueBytes == null)
                {
                    throw new ArgumentNullException("value", "Value must be of type byte[]");
                }

                // Because of the copy, an input of { 1, 2 } that the caller changes afterwards
                // still reads { 1, 2 } here.
                itsValueBytes = new byte[valueBytes.Length];
                valueBytes.CopyTo(itsValueBytes, 0);
            }
        }

        internal static NtwNsapSnmpVariable Create(SnmpVariable snmpVariable)
        {
            if (snmpVariable.Type != SnmpVariableType.NSAP)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            // The Type check alone is not relied on: the object must also be a SnmpNSAPVariable,
            // or ArgumentException is thrown.
            var nsapVariable = snmpVariable as SnmpNSAPVariable;
            if (nsapVariable == null)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }

            var variable = new NtwNsapSnmpVariable
            {
                ObjectIdentifier = snmpVariable.ObjectIdentifier,
                Value = nsapVariable.ValueByteArray
            };

            return variable;
        }

        internal static NtwNsapSnmpVariable Create(string oid, byte[] value)
        {
            var variable = new NtwNsapSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = value
                            };
            return variable;
        }

        internal static NtwNsapSnmpVariable Create(string oid, string value)
        {
            // For example, "ab" becomes the bytes 0x61 0x62, and a null string stays null.
            var variable = new NtwNsapSnmpVariable
                            {
                                ObjectIdentifier = oid,
                                Value = value != null ? Encoding.UTF8.GetBytes(value) : null
                            };
            return variable;
        }
    }
}
