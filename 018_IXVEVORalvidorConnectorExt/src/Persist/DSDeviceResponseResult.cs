/*
 * Pairs a device with its internal response and classifies the response's state string as failed
 * or canceled. Both extension methods follow a null-conditional chain, so a null result or any
 * missing link in the chain yields a null state.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	public class DSDeviceResponseResult
	{
		public DSDevice DSDevice
		{
			get;
			set;
		}
		public InternalDeviceResponse InternalDeviceResponse
		{
			get;
			set;
		}
		public DeviceResponse DeviceResponse
		{
			get
			{
				// Null when no internal response is set.
				return InternalDeviceResponse?.Response;
			}
		}
	}

	public static class DSDeviceResponseResultExtensions
	{
		public static bool IsFailedOrCanceledDeviceResponse(this DSDeviceResponseResult result)
		{
			string state = result?.InternalDeviceResponse?.Response?.State?.Result;
			DeviceResultStatus? resultStatus = state.TryParse<DeviceResultStatus>();
			// A state that yields no parsed status matches neither Error nor Canceled, so it
			// counts as not failed.
			if (resultStatus != DeviceResultStatus.Error && resultStatus != DeviceResultStatus.Canceled)
				return false;
			return true;
		}

		public static bool IsCanceledDeviceResponse(this DSDeviceResponseResult result)
		{
			string state = result?.InternalDeviceResponse?.Response?.State?.Result;
			DeviceResultStatus? resultStatus = state.TryParse<DeviceResultStatus>();
			return resultStatus == DeviceResultStatus.Canceled;
		}
	}
}
