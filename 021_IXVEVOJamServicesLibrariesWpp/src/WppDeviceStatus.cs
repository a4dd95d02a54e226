using Newtonsoft.Json;

namespace IXVEVO.JamServices.Libraries.Wpp
{
	/// <summary>
	/// Status as reported by the service; keys follow the JSON property names. Times stay as
	/// strings, unparsed.
	/// </summary>
	class WppDeviceStatus
	{
		/// <summary>
		/// Device version
		/// </summary>
		[JsonProperty("version")]
		public string Version { get; set; }

		/// <summary>
		/// Device connection state
		/// </summary>
		[JsonProperty("connection_state")]
		public WppDeviceConnectionState ConnectionState { get; set; }

		/// <summary>
		/// Device printer state
		/// </summary>
		[JsonProperty("printer_state")]
		public string PrinterState { get; set; }

		/// <summary>
		/// Device scan state
		/// </summary>
		[JsonProperty("scan_state")]
		public string ScanState { get; set; }

		/// <summary>
		/// Device last seen time
		/// </summary>
		[JsonProperty("last_seen_time")]
		public string LastSeenTime { get; set; }

		/// <summary>
		/// Device is factory reset indicator
		/// </summary>
		[JsonProperty("is_factory_reset")]
		public bool? IsFactoryReset { get; set; }

		/// <summary>
		/// Device factory reset time
		/// </summary>
		[JsonProperty("factory_reset_time")]
		public string FactoryResetTime { get; set; }

		/// <summary>
		/// Device is web service disabled indicator
		/// </summary>
		[JsonProperty("is_web_service_disabled")]
		public bool? IsWebServiceDisabled { get; set; }

		/// <summary>
		/// Device web service disabled time
		/// </summary>
		[JsonProperty("web_service_disabled_time")]
		public string WebServiceDisabledTime { get; set; }
	}
}
