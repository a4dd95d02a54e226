/*
 * Builds adapter SNMP variables for callers that use the ISnmpVariableFactory interface, with one
 * method per SNMP value type. Every method passes its arguments unchanged to the static Create of
 * the matching variable class, so any type checking happens in the class that is created. For
 * example, Counter32's setter accepts a boxed uint, while a boxed int of the same value throws
 * ArgumentException.
 */
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter.Variables;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal class NtwSnmpVariableFactory : ISnmpVariableFactory
    {
        /// <summary>
        /// The object value must be a boxed uint; the Counter32 variable's setter rejects any other
        /// runtime type.
        /// </summary>
        public ISnmpVariable CreateCounter32(string oid, object value)
        {
            return NtwCounter32SnmpVariable.Create(oid, value);
        }

        /// <summary>
        /// Needs a boxed ulong; any other type, including a boxed uint, throws ArgumentException.
        /// </summary>
        public ISnmpVariable CreateCounter64(string oid, object value)
        {
            return NtwCounter64SnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateEndOfMibViewException(string oid)
        {
            return NtwEndOfMibViewExceptionSnmpVariable.Create(oid);
        }

        public ISnmpVariable CreateGauge32(string oid, object value)
        {
            return NtwGauge32SnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateInteger(string oid, int value)
        {
            return NtwIntegerSnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateIPAddress(string oid, string address)
        {
            return NtwIPAddressSnmpVariable.Create(oid, address);
        }

        public ISnmpVariable CreateNoSuchInstanceException(string oid)
        {
            return NtwNoSuchInstanceExceptionSnmpVariable.Create(oid);
        }

        public ISnmpVariable CreateNoSuchObjectException(string oid)
        {
            return NtwNoSuchObjectExceptionSnmpVariable.Create(oid);
        }

        public ISnmpVariable CreateNsap(string oid, byte[] value)
        {
            return NtwNsapSnmpVariable.Create(oid, value);
        }

        /// <summary>
        /// The string overload stores the value as its UTF-8 bytes, and a null string gives a null
        /// value.
        /// </summary>
        public ISnmpVariable CreateNsap(string oid, string value)
        {
            return NtwNsapSnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateNull(string oid)
        {
            return NtwNullSnmpVariable.Create(oid);
        }

        public ISnmpVariable CreateObjectIdentifier(string oid, string value)
        {
            return NtwObjectIdentifierSnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateOctetString(string oid, byte[] value)
        {
            return NtwOctetStringSnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateOctetString(string oid, string value)
        {
            return NtwOctetStringSnmpVariable.Create(oid, value);
        }

        /// <summary>
        /// The cast to object means only a Create overload that accepts object can be chosen, even
        /// if one taking string also exists.
        /// </summary>
        public ISnmpVariable CreateOpaque(string oid, string value)
        {
            return NtwOpaqueSnmpVariable.Create(oid, (object)value);
        }

        public ISnmpVariable CreateTimeTicks(string oid, object value)
        {
            return NtwTimeTicksSnmpVariable.Create(oid, value);
        }

        public ISnmpVariable CreateUnsignedInteger(string oid, object value)
        {
            return NtwUnsignedIntegerSnmpVariable.Create(oid, value);
        }
    }
}
