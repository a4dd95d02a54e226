/*
 * Turns requested configuration items into responses filled straight from a cached device
 * instance, so those items need no live read. For each request whose ID matches one of eight known
 * names, it builds a successful response tagged as coming from the device instance cache, copies
 * the matching cached string into it, and stores it in the device response under the request's ID.
 * Each item filled this way also adds its resolved-info name to the returned list, which tells the
 * caller which values were answered from the cache. Requests with unknown IDs, or whose cached
 * value is null or empty, leave both the response and the list untouched.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using MelteRo.Binding;
// ReSharper disable InconsistentNaming

namespace MelteRo
{
	public class ConfigItemRequestOptimizer : IConfigItemRequestOptimizer
	{
		/// <summary>
		/// Writes into deviceResponse.ConfigItemResponses as a side effect and returns the names of
		/// the items it filled; an empty request sequence gives an empty list. If a request ID
		/// appears twice, the name is added twice but the stored response is overwritten by the
		/// later one.
		/// </summary>
		public IList<string> OptimizeFromDeviceInstance(DeviceInstance deviceInstance, IEnumerable<ConfigItemRequest> configItemRequests, DeviceResponse deviceResponse)
		{
			var optimizedAccess = new List<string>();

			foreach (var cfRequest in configItemRequests)
			{
				// IDs match case-sensitively; any other ID falls out of the switch and is skipped.
				switch (cfRequest.ConfigItemId)
				{
					case "DeviceModel":
						var cfDeviceModel = SetBasicConfigItem(cfRequest);
						cfDeviceModel.Value = deviceInstance.DeviceModelRaw;
						// 'continue' moves to the next request before anything is recorded, so an
						// empty cached value produces neither a list entry nor a response.
						if (string.IsNullOrEmpty((string)cfDeviceModel.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.DeviceModel.ToString());
						// Storing by indexer replaces any response already held under this ID
						// instead of throwing.
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = cfDeviceModel;
						break;
					case "MCID":
						var configItem = SetBasicConfigItem(cfRequest);
						configItem.Value = deviceInstance.Mcid;
						if (string.IsNullOrEmpty((string)configItem.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.MCID.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = configItem;
						break;
					case "SerialNumber":
						var cfSerialNumber = SetBasicConfigItem(cfRequest);
						cfSerialNumber.Value = deviceInstance.SerialNumber;
						if (string.IsNullOrEmpty((string)cfSerialNumber.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.SerialNumber.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = cfSerialNumber;
						break;
					case "MacAddress":
						var macAddress = SetBasicConfigItem(cfRequest);
						macAddress.Value = deviceInstance.MacAddress;
						if (string.IsNullOrEmpty((string)macAddress.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.MacAddress.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = macAddress;
						break;
					case "NetworkModelNumber":
						var networkModel = SetBasicConfigItem(cfRequest);
						networkModel.Value = deviceInstance.NetworkModel;
						if (string.IsNullOrEmpty((string)networkModel.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.NetworkModelNumber.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = networkModel;
						break;
					case "NetworkFirmwareVersion":
						var networkFirmwareVersion = SetBasicConfigItem(cfRequest);
						networkFirmwareVersion.Value = deviceInstance.NetworkFirmwareVersion;
						if (string.IsNullOrEmpty((string)networkFirmwareVersion.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.NetworkFirmwareVersion.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = networkFirmwareVersion;
						break;
					case "DeviceFirmwareVersion":
						var deviceFirmwareVersionCfi = SetBasicConfigItem(cfRequest);
						deviceFirmwareVersionCfi.Value = deviceInstance.DeviceFirmwareVersion;
						if (string.IsNullOrEmpty((string)deviceFirmwareVersionCfi.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.DeviceFirmwareVersion.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = deviceFirmwareVersionCfi;
						break;
					case "SnmpVersionSupport":
						var snmpVersionSupport = SetBasicConfigItem(cfRequest);
						snmpVersionSupport.Value = deviceInstance.SnmpVersionSupport;
						if (string.IsNullOrEmpty((string)snmpVersionSupport.Value)) { continue; }
						optimizedAccess.Add(ResolvedDeviceInstanceInfo.SnmpVersionSupport.ToString());
						deviceResponse.ConfigItemResponses[cfRequest.ConfigItemId] = snmpVersionSupport;
						break;
				}
			}

			return optimizedAccess;
		}

		/// <summary>
		/// All cache-filled items share this setup: success code, no reason, and a ValueSource
		/// detail of "DeviceInstanceCache" that marks where the value came from. The caller sets
		/// Value afterward.
		/// </summary>
		private static ConfigItemResponse SetBasicConfigItem(ConfigItemRequest cfRequest)
		{
			return new ConfigItemResponse(cfRequest)
			{
				Result = McoTranslation.Message.McoResultCode.Success,
				ResultReason = McoTranslation.Message.McoResultReason.None,
				ResultDetails = new NameValueCollection {{"ValueSource", "DeviceInstanceCache" }}
			};
		}
	}
}
