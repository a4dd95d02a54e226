/*
 * Collects everything produced for one device request: per-config-item responses keyed by item id,
 * authentication outcomes, result, status, reason and timing. The static factories build terminal
 * responses: one marks an existing request's response canceled, the other creates a fresh response
 * for an unknown failure.
 */
using MelteRo.Binding;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace MelteRo
{
	public class DeviceResponse
	{
		private DeviceInstance deviceModel;
		private DeviceId deviceIdentity;
		private NameValueCollection details;

		public McoDeviceResponse mcoDeviceResponse { get; set; }

		public Dictionary<string, ConfigItemResponse> ConfigItemResponses { get; } = new Dictionary<string, ConfigItemResponse>();

		public DeviceAuthenticationResponse AuthenticationResponses { get; } = new DeviceAuthenticationResponse();

		/// <summary>
		/// A new response starts as InProcess until processing or one of the factories below sets a
		/// final code.
		/// </summary>
		public DeviceResultCode Result { get; internal set; } = DeviceResultCode.InProcess;
		public DeviceRequestStatus Status { get; internal set; }

		public DeviceResultReason Reason { get; internal set; }

		public ResolvedDeviceInformation ResolvedDeviceInformation { get; internal set; } = new ResolvedDeviceInformation();
		internal bool DsmpTimeoutFailure = false;

		public NameValueCollection Details
		{
			get
			{
				if (details == null)
				{
					details = new NameValueCollection();
				}

				return details;
			}
		}

		public DeviceRequest DeviceRequest { get; private set; }

		public DeviceId DeviceId
		{
			get
			{
				// Nothing is cached when unset, so each read returns a new empty DeviceId; changes
				// made to that instance are not kept.
				return deviceIdentity ?? new DeviceId();
			}
			set
			{
				deviceIdentity = value;
			}
		}

		public DeviceInstance ModelId
		{
			get
			{
				return deviceModel ?? new DeviceInstance();
			}
			set
			{
				deviceModel = value;
			}
		}

		public TimeSpan ElapsedTime { get; set; }

		public DeviceResponse(DeviceRequest request)
		{
			this.DeviceRequest = request;
		}

		public void Add(ConfigItemResponse ciResponse)
		{
			// Dictionary.Add throws ArgumentException if a response for the same ConfigItemId was
			// already added.
			ConfigItemResponses.Add(ciResponse.ConfigItemId, ciResponse);
		}

		/// <summary>
		/// Every requested item ends up canceled. An existing entry for an id is overwritten rather
		/// than added, so items that already finished are also reported as canceled. A null
		/// ConfigItems list leaves the item responses untouched.
		/// </summary>
		internal static void CreateCanceledDeviceResponse(ref DeviceRequest deviceRequest, ClientRequest clientRequest)
		{
			deviceRequest.DeviceResponse.Result = DeviceResultCode.Canceled;
			deviceRequest.DeviceResponse.Reason = DeviceResultReason.None;
			deviceRequest.DeviceResponse.Status = DeviceRequestStatus.Complete;
			if (clientRequest.ConfigItems != null)
			{
				foreach (ConfigItem configItem in clientRequest.ConfigItems)
				{
					if (!deviceRequest.DeviceResponse.ConfigItemResponses.ContainsKey(configItem.ConfigItemId))
					{
						deviceRequest.DeviceResponse.ConfigItemResponses.Add(configItem.ConfigItemId, ConfigItemResponse.CreateCanceledConfigItemResponse(configItem));
					}
					else
					{
						deviceRequest.DeviceResponse.ConfigItemResponses[configItem.ConfigItemId] = ConfigItemResponse.CreateCanceledConfigItemResponse(configItem);
					}
				}
			}
		}

		/// <summary>
		/// Builds a separate DeviceRequest only to own the new response. Unlike the cancel path,
		/// Add throws if ConfigItems lists the same id twice.
		/// </summary>
		internal static DeviceResponse CreateGeneralErrorDeviceResponse(DeviceAccess device, ClientRequest clientRequest)
		{
			DeviceRequest dr = new DeviceRequest(device, clientRequest);
			DeviceResponse deviceResponse = new DeviceResponse(dr)
			{
				Result = DeviceResultCode.UnknownException,
				Reason = DeviceResultReason.None,
				Status = DeviceRequestStatus.Complete
			};

			if (clientRequest.ConfigItems != null)
			{
				foreach (ConfigItem configItem in clientRequest.ConfigItems)
				{
					deviceResponse.ConfigItemResponses.Add(configItem.ConfigItemId, ConfigItemResponse.CreateGeneralErrorConfigItemResponse(configItem));
				}
			}

			return deviceResponse;
		}
	}
}
