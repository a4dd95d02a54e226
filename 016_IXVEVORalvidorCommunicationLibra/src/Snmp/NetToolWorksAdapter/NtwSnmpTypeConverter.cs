/*
 * Converts SNMP variables in both directions between the library's ISnmpVariable abstraction and
 * the NetToolWorks SnmpVariable classes. ConvertFrom switches on the library's SnmpOidType, casts
 * Value to the .NET type that case expects, and builds the matching NetToolWorks variable from the
 * object identifier and that value. ConvertTo hands off to CreateVariable, which switches on the
 * NetToolWorks Type and passes the whole variable to a per-type Create factory in the Variables
 * namespace. The class keeps no fields, so its methods can be called in any order and share
 * nothing between calls.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    using System;

    using IXVEVO.Ralvidor.CommunicationLibrary.Utility;

    using NetToolWorks.Snmp;

    /// <summary>
    /// Implements INtwSnmpTypeConverter, so callers can reach both conversion directions through
    /// the interface.
    /// </summary>
    internal class NtwSnmpTypeConverter : INtwSnmpTypeConverter
    {
        /// <summary>
        /// Creates a NTW type from an IXVEVO.Ralvidor SnmpVariable
        /// </summary>
        /// <param name="snmpVariable">Variable for an SNMP value operation</param>
        /// <returns>An instance of NTW SNMP variable</returns>
        public SnmpVariable ConvertFrom(ISnmpVariable snmpVariable)
        {
            // Checked first because the switch below reads SnmpOidType from this argument.
            Guard.ArgumentNotNull(snmpVariable, "snmpVariable");

            // Value is cast to uint, ulong, int, string or byte[] depending on the case, so its
            // runtime type must match the declared SnmpOidType; a mismatch makes the cast throw
            // instead of producing a variable.
            switch (snmpVariable.SnmpOidType)
            {
                case SnmpOidType.Counter32:
                    return new SnmpCounter32Variable(
                        snmpVariable.ObjectIdentifier,
                        (uint)snmpVariable.Value);
                case SnmpOidType.Counter64:
                    return new SnmpCounter64Variable(
                        snmpVariable.ObjectIdentifier,
                        (ulong)snmpVariable.Value);
                // The exception kinds and Null carry only the object identifier, and Value is not
                // read for them.
                case SnmpOidType.EndOfMibViewException:
                    return new SnmpEndOfMibViewExceptionVariable(snmpVariable.ObjectIdentifier);
                // Counter32, Gauge32, TimeTicks and UnsignedInteger all take a uint, so the same
                // number, such as 42, becomes a different NetToolWorks class depending only on
                // SnmpOidType.
                case SnmpOidType.Gauge32:
                    return new SnmpGauge32Variable(
                        snmpVariable.ObjectIdentifier,
                        (uint)snmpVariable.Value);
                // IP addresses, NSAP values, object identifiers and Opaque values are expected as
                // strings, while OctetString is the only case that needs a byte array.
                case SnmpOidType.IPAddress:
                    return new SnmpIPAddressVariable(
                        snmpVariable.ObjectIdentifier,
                        (string)snmpVariable.Value);
                // Integer is the only signed 32-bit case, so a negative value such as -1 fits here
                // but would fail the uint cast of the counter-style cases.
                case SnmpOidType.Integer:
                    return new SnmpIntegerVariable(
                        snmpVariable.ObjectIdentifier,
                        (int)snmpVariable.Value);
                case SnmpOidType.Nsap:
                    return new SnmpNSAPVariable(
                        snmpVariable.ObjectIdentifier,
                        (string)snmpVariable.Value);
                case SnmpOidType.NoSuchInstanceException:
                    return new SnmpNoSuchInstanceExceptionVariable(snmpVariable.ObjectIdentifier);
                case SnmpOidType.NoSuchObjectException:
                    return new SnmpNoSuchObjectExceptionVariable(snmpVariable.ObjectIdentifier);
                case SnmpOidType.ObjectIdentifier:
                    return new SnmpObjectIdentifierVariable(
                        snmpVariable.ObjectIdentifier,
                        (string)snmpVariable.Value);
                // The byte array is passed on as given; no text encoding is applied here.
                case SnmpOidType.OctetString:
                    return new SnmpOctetStringVariable(
                        snmpVariable.ObjectIdentifier,
                        (byte[])snmpVariable.Value);
                case SnmpOidType.Opaque:
                    return new SnmpOpaqueVariable(snmpVariable.ObjectIdentifier, (string)snmpVariable.Value);
                case SnmpOidType.TimeTicks:
                    return new SnmpTimeTicksVariable(
                        snmpVariable.ObjectIdentifier,
                        (uint)snmpVariable.Value);
                case SnmpOidType.UnsignedInteger:
                    return new SnmpUnsignedIntegerVariable(
                        snmpVariable.ObjectIdentifier,
                        (uint)snmpVariable.Value);
                case SnmpOidType.Null:
                    return new SnmpNullVariable(snmpVariable.ObjectIdentifier);
                default:
                    // Reached by any SnmpOidType value without a case above; the message includes
                    // the enum value's name to show which type was not handled.
                    throw new ArgumentException("SNMP variable has an unknown type=" + snmpVariable.SnmpOidType.ToString(), "snmpVariable");
            }
        }

        /// <summary>
        /// Convert an NTW variable to an IXVEVO.Ralvidor SNMP variable
        /// </summary>
        /// <param name="snmpVariable">NTW SNMP variable to convert</param>
        /// <returns>A converted IXVEVO.Ralvidor SNMP variable</returns>
        public ISnmpVariable ConvertTo(SnmpVariable snmpVariable)
        {
            // The conversion logic lives in the static CreateVariable, which needs no instance
            // state.
            return CreateVariable(snmpVariable);
        }

        /// <summary>
        /// Create an IXVEVO.Ralvidor variable type from a NetToolWorks variable
        /// </summary>
        /// <param name="snmpVariable">Variable to convert from NTW to IXVEVO.Ralvidor</param>
        /// <returns>Instance of IXVEVO.Ralvidor SNMP variable class</returns>
        private static ISnmpVariable CreateVariable(SnmpVariable snmpVariable)
        {
            // Checked first because the switch below reads Type from this argument.
            Guard.ArgumentNotNull(snmpVariable, "snmpVariable");

            // Unlike ConvertFrom, no value is cast here: each factory receives the whole
            // NetToolWorks variable and reads its own value from it.
            switch (snmpVariable.Type)
            {
                case SnmpVariableType.Counter32:
                    return Variables.NtwCounter32SnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Counter64:
                    return Variables.NtwCounter64SnmpVariable.Create(snmpVariable);
                case SnmpVariableType.EndOfMibViewException:
                    return Variables.NtwEndOfMibViewExceptionSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Gauge32:
                    return Variables.NtwGauge32SnmpVariable.Create(snmpVariable);
                case SnmpVariableType.IPAddress:
                    return Variables.NtwIPAddressSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Integer:
                    return Variables.NtwIntegerSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Nsap:
                    return Variables.NtwNsapSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.NoSuchInstanceException:
                    return Variables.NtwNoSuchInstanceExceptionSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.NoSuchObjectException:
                    return Variables.NtwNoSuchObjectExceptionSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.ObjectIdentifier:
                    return Variables.NtwObjectIdentifierSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.OctetString:
                    return Variables.NtwOctetStringSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Opaque:
                    return Variables.NtwOpaqueSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.TimeTicks:
                    return Variables.NtwTimeTicksSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.UnsignedInteger:
                    return Variables.NtwUnsignedIntegerSnmpVariable.Create(snmpVariable);
                case SnmpVariableType.Null:
                    return Variables.NtwNullSnmpVariable.Create(snmpVariable);
                default:
                    // Reached by any SnmpVariableType without a case above; unlike ConvertFrom,
                    // the message does not name the type that was rejected.
                    throw new ArgumentException("Unknown type", "snmpVariable");
            }
        }
    }
}
