/*
 * Adapts a NetToolWorks octet-string variable to ISnmpVariable and stores the value as bytes. The
 * private constructor forces use of the Create methods, which take a library variable, an oid with
 * bytes, or an oid with text. Every path ends in the Value setter, which copies the array, so
 * later changes to the source array do not reach the stored value.
 */
using System;
using System.Text;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables
{
    public class NtwOctetStringSnmpVariable : NtwSnmpVariable
    {
        byte[] itsValueBytes;
        NtwOctetStringSnmpVariable()
        {
        }
        public override SnmpOidType SnmpOidType
        {
            get
            {
                return SnmpOidType.OctetString;
            }
        }
        public override object Value
        {
            get
            {
                // Returns the stored array itself, not a copy.
                return itsValueBytes;
            }
            set
            {
                if (value == null)
                {
                    itsValueBytes = null;
                }
                else
                {
                    var byteValue = value as byte[];
                    if (byteValue == null)
                    {
                        // Any non-null value that is not byte[] raises ArgumentNullException.
                        throw new ArgumentNullException("value", "Value must be of type byte[]");
                    }
                    itsValueBytes = new byte[byteValue.Length];
                    byteValue.CopyTo(itsValueBytes, 0);
                }
            }
        }
        internal static NtwOctetStringSnmpVariable Create(SnmpVariable snmpVariable)
        {
            if(snmpVariable.Type != SnmpVariableType.OctetString)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            // Checked twice: Type must match, and the object must cast to SnmpOctetStringVariable.
            // Either failure raises ArgumentException.
            var astOctetStringSnmpVariable = snmpVariable as SnmpOctetStringVariable;
            if(astOctetStringSnmpVariable == null)
            {
                throw new ArgumentException("Invalid SNMP variable type", "snmpVariable");
            }
            return new NtwOctetStringSnmpVariable()
            {
                ObjectIdentifier = snmpVariable.ObjectIdentifier,
                Value = astOctetStringSnmpVariable.ValueByteArray
            };
        }
        internal static NtwOctetStringSnmpVariable Create(string oid, byte[] value)
        {
            return new IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables.NtwOctetStringSnmpVariable()
            {
                ObjectIdentifier = oid,
                Value = value
            };
        }
        /// <summary>
        /// Encodes text as UTF-8, so "ab" becomes the two bytes 0x61 0x62; null stays null.
        /// </summary>
        internal static NtwOctetStringSnmpVariable Create(string oid, string value)
        {
            return new NtwOctetStringSnmpVariable()
            {
                ObjectIdentifier = oid, 
                Value = (value != null) ? Encoding.UTF8.GetBytes(value) : null
            };
        }
    }
}
