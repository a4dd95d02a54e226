// Stand-in for NetToolWorks.Snmp: one variable binding (object identifier, type and value) and its BER form.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Base of every SNMP variable binding.
    /// </summary>
    public abstract class SnmpVariable
    {
        protected SnmpVariable(string objectIdentifier, SnmpVariableType type)
        {
            this.ObjectIdentifier = objectIdentifier;
            this.Type = type;
        }

        public string ObjectIdentifier { get; set; }

        public SnmpVariableType Type { get; }

        /// <summary>Gets the value as an object (null for Null and the exception types).</summary>
        public abstract object GetObjectValue();

        public override string ToString()
        {
            object value = this.GetObjectValue();
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The BER value element (tag, length, content).</summary>
        internal abstract byte[] EncodeValue();

        internal byte[] Encode()
        {
            return Ber.Tlv(Ber.Sequence, Ber.Tlv(Ber.ObjectIdentifier, Ber.EncodeOid(this.ObjectIdentifier)), this.EncodeValue());
        }

        internal static SnmpVariable Decode(BerReader binding)
        {
            string oid = Ber.DecodeOid(binding.Read(Ber.ObjectIdentifier));
            byte tag;
            int offset;
            byte[] content = binding.Read(out tag, out offset);
            switch ((SnmpVariableType)tag)
            {
                case SnmpVariableType.Integer:
                    return new SnmpIntegerVariable(oid, (int)Ber.DecodeInteger(content));
                case SnmpVariableType.OctetString:
                    return new SnmpOctetStringVariable(oid, content);
                case SnmpVariableType.Null:
                    return new SnmpNullVariable(oid);
                case SnmpVariableType.ObjectIdentifier:
                    return new SnmpObjectIdentifierVariable(oid, Ber.DecodeOid(content));
                case SnmpVariableType.IPAddress:
                    return new SnmpIPAddressVariable(oid, content.Length == 4 ? new IPAddress(content).ToString() : string.Empty);
                case SnmpVariableType.Counter32:
                    return new SnmpCounter32Variable(oid, (uint)Ber.DecodeUnsigned(content));
                case SnmpVariableType.Gauge32:
                    return new SnmpGauge32Variable(oid, (uint)Ber.DecodeUnsigned(content));
                case SnmpVariableType.TimeTicks:
                    return new SnmpTimeTicksVariable(oid, (uint)Ber.DecodeUnsigned(content));
                case SnmpVariableType.Opaque:
                    return new SnmpOpaqueVariable(oid, content);
                case SnmpVariableType.NSAP:
                    return new SnmpNSAPVariable(oid, content);
                case SnmpVariableType.Counter64:
                    return new SnmpCounter64Variable(oid, Ber.DecodeUnsigned(content));
                case SnmpVariableType.UnsignedInteger:
                    return new SnmpUnsignedIntegerVariable(oid, (uint)Ber.DecodeUnsigned(content));
                case SnmpVariableType.NoSuchObject:
                    return new SnmpNoSuchObjectExceptionVariable(oid);
                case SnmpVariableType.NoSuchInstance:
                    return new SnmpNoSuchInstanceExceptionVariable(oid);
                case SnmpVariableType.EndOfMibView:
                    return new SnmpEndOfMibViewExceptionVariable(oid);
                default:
                    throw new SnmpException(string.Format(CultureInfo.InvariantCulture, "Unknown variable type 0x{0:X2} for {1}.", tag, oid));
            }
        }

        internal static byte[] ToBytes(string value)
        {
            return value == null ? new byte[0] : Encoding.UTF8.GetBytes(value);
        }

        internal static string FromBytes(byte[] value)
        {
            return value == null ? null : Encoding.UTF8.GetString(value);
        }

        internal static byte[] IPAddressBytes(string value)
        {
            IPAddress address;
            if (string.IsNullOrEmpty(value))
            {
                return new byte[4];
            }

            if (!IPAddress.TryParse(value, out address) || address.GetAddressBytes().Length != 4)
            {
                throw new SnmpException("Not an IPv4 address: " + value);
            }

            return address.GetAddressBytes();
        }

        internal static byte[] Copy(byte[] value)
        {
            return value == null ? new byte[0] : value.ToArray();
        }
    }
}
