// Stand-in for NetToolWorks.Snmp: BER (X.690) primitives used by the SNMP message codec.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Basic Encoding Rules writer and reader for the subset SNMP uses.
    /// </summary>
    internal static class Ber
    {
        internal const byte Integer = 0x02;
        internal const byte OctetString = 0x04;
        internal const byte Null = 0x05;
        internal const byte ObjectIdentifier = 0x06;
        internal const byte Sequence = 0x30;

        internal static byte[] Tlv(byte tag, byte[] content)
        {
            var stream = new MemoryStream();
            stream.WriteByte(tag);
            WriteLength(stream, content.Length);
            stream.Write(content, 0, content.Length);
            return stream.ToArray();
        }

        internal static byte[] Tlv(byte tag, params byte[][] parts)
        {
            return Tlv(tag, parts.SelectMany(p => p).ToArray());
        }

        private static void WriteLength(Stream stream, int length)
        {
            if (length < 0x80)
            {
                stream.WriteByte((byte)length);
                return;
            }

            var bytes = new List<byte>();
            for (int value = length; value > 0; value >>= 8)
            {
                bytes.Insert(0, (byte)value);
            }

            stream.WriteByte((byte)(0x80 | bytes.Count));
            stream.Write(bytes.ToArray(), 0, bytes.Count);
        }

        internal static byte[] EncodeInteger(byte tag, long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));

            return Tlv(tag, bytes.ToArray());
        }

        internal static byte[] EncodeUnsigned(byte tag, ulong value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (value != 0);

            if ((bytes[0] & 0x80) != 0)
            {
                bytes.Insert(0, 0);
            }

            return Tlv(tag, bytes.ToArray());
        }

        internal static byte[] EncodeOid(string oid)
        {
            uint[] arcs = ParseOid(oid);
            var bytes = new List<byte>();
            if (arcs.Length > 0)
            {
                AddBase128(bytes, arcs[0] * 40 + (arcs.Length > 1 ? arcs[1] : 0));
            }

            for (int i = 2; i < arcs.Length; i++)
            {
                AddBase128(bytes, arcs[i]);
            }

            return bytes.ToArray();
        }

        internal static uint[] ParseOid(string oid)
        {
            if (string.IsNullOrEmpty(oid))
            {
                return new uint[0];
            }

            try
            {
                return oid.Trim().TrimStart('.').Split('.').Select(uint.Parse).ToArray();
            }
            catch (FormatException e)
            {
                throw new SnmpException("Invalid object identifier: " + oid, e);
            }
        }

        private static void AddBase128(List<byte> bytes, uint value)
        {
            var group = new List<byte> { (byte)(value & 0x7F) };
            for (value >>= 7; value > 0; value >>= 7)
            {
                group.Insert(0, (byte)(0x80 | (value & 0x7F)));
            }

            bytes.AddRange(group);
        }

        internal static string DecodeOid(byte[] content)
        {
            var arcs = new List<ulong>();
            ulong value = 0;
            foreach (byte b in content)
            {
                value = (value << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    if (arcs.Count == 0)
                    {
                        ulong first = Math.Min(value / 40, 2);
                        arcs.Add(first);
                        arcs.Add(value - first * 40);
                    }
                    else
                    {
                        arcs.Add(value);
                    }

                    value = 0;
                }
            }

            return string.Join(".", arcs);
        }

        internal static long DecodeInteger(byte[] content)
        {
            if (content.Length == 0)
            {
                return 0;
            }

            long value = (content[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }

            return value;
        }

        internal static ulong DecodeUnsigned(byte[] content)
        {
            ulong value = 0;
            foreach (byte b in content)
            {
                value = (value << 8) | b;
            }

            return value;
        }
    }
}
