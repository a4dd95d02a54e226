using System;
using System.Globalization;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;

namespace IXVEVO.Ralvidor.Connector.Ext.Snmp
{
	/// <summary>
	/// Turns SNMP get responses into variable bindings with culture-invariant text values.
	/// </summary>
	public static class VariableBindingConverter
	{
		/// <summary>
		/// Convert the SNMP response into a variable binding
		/// </summary>
		/// <param name="getResponse">The response from device</param>
		/// <returns>Variable binding</returns>
		public static VariableBinding ConvertToVariableBinding(SnmpGetResponse getResponse)
		{
			Guard.ArgumentNotNull(getResponse, "getResponse");
			Guard.ArgumentNotNull(getResponse.SnmpVariable, "getResponse.SnmpVariable");
			Guard.ArgumentNotNull(getResponse.ObjectIdentifierType, "getResponse.ObjectIdentifierType");

			var variableBinding = new VariableBinding
			{
				oid = getResponse.SnmpVariable.ObjectIdentifier,
				type = ConvertToVariableBindingType(getResponse.ObjectIdentifierType)
			};

			// Error and null types keep the type but leave the value unset.
			switch (getResponse.ObjectIdentifierType)
			{
				case SnmpOidType.NoSuchInstanceException:
				case SnmpOidType.NoSuchObjectException:
				case SnmpOidType.Null:
					return variableBinding;
				default:
					{
						var v = getResponse.SnmpVariable;
						var valueType = getResponse.ObjectIdentifierType;
						switch (valueType)
						{
							case SnmpOidType.Counter32:
								variableBinding.value = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
								break;
							case SnmpOidType.Counter64:
								variableBinding.value = ((ulong)v.Value).ToString(CultureInfo.InvariantCulture);
								break;
							case SnmpOidType.Integer:
								variableBinding.value = ((Int32)v.Value).ToString(CultureInfo.InvariantCulture);
								break;
							case SnmpOidType.ObjectIdentifier:
								variableBinding.value = (string)v.Value;
								break;
							case SnmpOidType.OctetString:
								{
									var value = (byte[])v.Value;
									// Raw bytes are sent as Base64, and a null byte array gives a
									// null value.
									variableBinding.value = value == null ? null : Convert.ToBase64String(value);
								}
								break;
							case SnmpOidType.Gauge32:
							case SnmpOidType.UnsignedInteger:
								variableBinding.value = ((uint)v.Value).ToString(CultureInfo.InvariantCulture);
								break;
							case SnmpOidType.TimeTicks:
								variableBinding.value = ((uint)v.Value).ToString(CultureInfo.InvariantCulture);
								break;
							// The address comes as its dotted text.
							case SnmpOidType.IPAddress:
								variableBinding.value = (string)v.Value;
								break;
							// Types with no case here get a null value
							// although their type is still mapped.
							default:
								variableBinding.value = null;
								break;
						}

						break;
					}
			}
			return variableBinding;
		}

		private static type ConvertToVariableBindingType(SnmpOidType oidType)
		{
			switch (oidType)
			{
				case SnmpOidType.Counter32:
					return type.Counter;
				case SnmpOidType.Counter64:
					return type.Counter64;
				case SnmpOidType.Integer:
					return type.Integer;
				case SnmpOidType.IPAddress:
					return type.IpAddressString;
				case SnmpOidType.NoSuchInstanceException:
					return type.NoSuchInstance;
				case SnmpOidType.NoSuchObjectException:
					return type.NoSuchObject;
				case SnmpOidType.Null:
					return type.Null;
				case SnmpOidType.ObjectIdentifier:
					return type.ObjectIdentifier;
				case SnmpOidType.OctetString:
					return type.OctetString;
				case SnmpOidType.Gauge32:
				case SnmpOidType.UnsignedInteger:
					return type.UnsignedInt32;
				case SnmpOidType.TimeTicks:
					return type.TimeTicks;
				default:
					// Any unmapped type is reported as Null.
					return type.Null;
			}
		}
	}
}
