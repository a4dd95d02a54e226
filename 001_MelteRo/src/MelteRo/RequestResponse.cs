/*
 * Holds one client request and the responses gathered for it. ClientRequest collects config items
 * by ID and a list of device accesses, and owns a ClientResponse created with it. Device responses
 * are stored by device request ID behind a lock, so several workers can add or remove them at
 * once. An XML trace of the devices is built only when pipeline debug logging was on when the
 * response was created.
 */
using MelteRo.Binding;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace MelteRo
{
	public class ClientRequest
	{
		private readonly Guid uniqueId;
		/// <summary>
		/// Keyed by item ID, so each ID appears only once; AddConfigItem replaces an earlier item
		/// that has the same ID.
		/// </summary>
		private readonly Dictionary<string, ConfigItem> configItems = new Dictionary<string, ConfigItem>();
		private readonly List<DeviceAccess> devices = new List<DeviceAccess>();
		private RequestOptions options = new RequestOptions();
		private ClientResponse clientResponse = new ClientResponse();
		private bool cancelFlag;
		public McoTranslation.Message.McoDevicesRequest McoDevicesRequestInstance;
		public bool useOptimizedStrategy;

		public RequestOperationType RequestOperationType { get; set; }
		public bool EvaluateMcoConstraint { get; set; }

        public ClientRequest()
		{
			this.uniqueId = Guid.NewGuid();
		}

		public void AddConfigItem(ConfigItem item)
		{
			if (configItems.ContainsKey(item.ConfigItemId))
			{
				configItems.Remove(item.ConfigItemId);
			}
			configItems.Add(item.ConfigItemId, item);
		}

		public void AddDevice(DeviceAccess access)
		{
			devices.Add(access);
		}

		/// <summary>
		/// Each read copies the current items into a new list, so later additions do not show up in
		/// a collection already returned.
		/// </summary>
		public ReadOnlyCollection<ConfigItem> ConfigItems
		{
			get
			{
				var ret = new List<ConfigItem>();
				foreach (var item in configItems)
				{
					ret.Add(item.Value);
				}
				return new ReadOnlyCollection<ConfigItem>(ret);
			}
		}

		public Collection<Mco> Mcos { get; set; }

		public ReadOnlyCollection<DeviceAccess> Devices
		{
			// Wraps the live list without copying it, so devices added later are visible through a
			// collection already returned.
			get { return new ReadOnlyCollection<DeviceAccess>(devices); }
		}

		public Guid RequestId
		{
			get
			{
				return uniqueId;
			}
		}

        internal string UniqueLogId { get; set; }

		public RequestOptions Options
		{
			get { return options; }
			set { options = value; }
		}

		internal ClientResponse ClientResponse
		{
			get { return clientResponse; }
		}


		internal bool IsCanceled { get { return cancelFlag; } }
		internal void Cancel()
		{
			cancelFlag = true;
		}

		internal void RemoveDeviceRequest(Guid deviceRequestId)
		{
			clientResponse.RemoveDeviceRequest(deviceRequestId);
		}

		internal ConfigItem FindConfigItemById(string configItemId)
		{
			if (configItems.ContainsKey(configItemId))
			{
				return configItems[configItemId];
			}

			// Not found.
			return null;
		}
	}

	public class ClientResponse
	{
		/// <summary>
		/// Null when debug logging is off; every use below goes through null-conditional access, so
		/// the XML calls then do nothing.
		/// </summary>
		readonly XDocument xmlOutput;
		readonly Object deviceResponsesLock = new Object();
		readonly Dictionary<Guid, DeviceResponse> deviceResponses = new Dictionary<Guid, DeviceResponse>();

		public ClientResponse()
		{
			if (EapLog.PipelineLog.IsDebugEnabled)
			{
				this.xmlOutput = new XDocument();
				var elem = new XElement("Devices");
				xmlOutput.Add(elem);
			}
		}

		internal void AddDeviceResponse(DeviceResponse deviceResponse)
		{
			lock (deviceResponsesLock)
			{
				// Dictionary.Add throws if a response with the same request ID is already stored.
				deviceResponses.Add(deviceResponse.DeviceRequest.RequestId, deviceResponse);
			}
		}

		internal void RemoveDeviceRequest(Guid deviceRequestId)
		{
			lock (deviceResponsesLock)
			{
				deviceResponses.Remove(deviceRequestId);
			}
		}

		public ReadOnlyCollection<DeviceResponse> DeviceResponses
		{
			get
			{
				lock (deviceResponsesLock)
				{
					var ret = new List<DeviceResponse>();
					foreach (var item in deviceResponses)
					{
						ret.Add(item.Value);
					}
					return new ReadOnlyCollection<DeviceResponse>(ret);
				}
			}
		}

		/// <summary>
		/// The new element is returned even when there is no document, so callers can fill it in
		/// either way; it just isn't saved.
		/// </summary>
		internal XElement AddDeviceToXmlOutputDoc()
		{
			var newXmlDevice = new XElement("Device");

			xmlOutput?.Root?.Add(newXmlDevice);

			return newXmlDevice;
		}

		public void SaveXml(string filename)
		{
			xmlOutput?.Save(EapLog.LoggingDirectory + filename);
		}

		/// <summary>
		/// Gives every device in the request a general-error response; a null request, or one with
		/// no devices, gives an empty response.
		/// </summary>
		internal static ClientResponse CreateGeneralErrorClientResponse(ClientRequest clientRequest)
		{
			var generalErrorClientResponse = new ClientResponse();
			if (clientRequest?.Devices != null)
			{
				foreach (var device in clientRequest.Devices)
				{
					generalErrorClientResponse.AddDeviceResponse(DeviceResponse.CreateGeneralErrorDeviceResponse(device, clientRequest));
				}
			}

			return generalErrorClientResponse;
		}

	}
}
