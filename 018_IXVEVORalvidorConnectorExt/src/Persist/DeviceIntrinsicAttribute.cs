namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	/// <summary>
	/// Data object for device intrinsic attribute
	/// </summary>
	public class DeviceIntrinsicAttribute
	{
		/// <summary>
		/// Parameterless constructor kept so the record can be built by a serializer before its
		/// properties are set.
		/// </summary>
		public DeviceIntrinsicAttribute()
		{
		}

		/// <summary>
		/// Both values are stored as given, with no null or empty check.
		/// </summary>
		public DeviceIntrinsicAttribute(string modelName, string intrinsicId)
		{
			ModelName = modelName;
			IntrinsicId = intrinsicId;
		}

		/// <summary>
		/// The device model name
		/// </summary>
		public string ModelName { get; set; }

		/// <summary>
		/// The ID of the device intrinsic
		/// </summary>
		public string IntrinsicId { get; set; }
	}
}
