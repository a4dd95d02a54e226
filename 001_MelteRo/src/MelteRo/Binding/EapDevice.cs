using System;
using System.Xml.XPath;

namespace MelteRo.Binding
{
	/// <summary>
	/// Class description for EapDevice object. 
	/// </summary>
	public class EapDevice
	{
		/// <summary>
		/// A reference device model: an id plus the class specification it provides.
		/// </summary>
		private string id;
		private DeviceClassSpecification devClassSpec;
		public bool IdExactMatch { get; set; } = true;		
		/// <summary>
		/// The parameterless constructor leaves the spec null, so Supports and DeviceType throw
		/// until DeviceClassSpec is set.
		/// </summary>
		public EapDevice()
		{
		}
		public EapDevice(DeviceType devType, string iden)
		{
			this.devClassSpec = new DeviceClassSpecification(devType);
			this.id = iden;
		}
		
		/// <summary>
		/// Supported when the types match and every attribute the spec requires is present. A spec
		/// with no attributes is met by type alone.
		/// </summary>
		public bool Supports(DeviceClassSpecification spec)
		{
			bool ret = true;
			if (this.devClassSpec.DeviceType != spec.DeviceType)
			{
				ret = false;
			}
			else
			{
				foreach (string s in spec.SupportedAttributes)
				{
					if (!this.devClassSpec.SupportedAttributes.Contains(s))
					{
						{
							ret = false;
							break;
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Gets or sets the id (i.e. model).
		/// </summary>
		/// <value>The id.</value>
		public string Id { get { return id; } set { id = value; } }

		/// <summary>
		/// Gets or sets the type of the dev.
		/// </summary>
		/// <value>The type of the dev.</value>
		public DeviceType DeviceType { get { return this.devClassSpec.DeviceType; } set { this.devClassSpec.DeviceType = value; } }

		
		/// <summary>
		/// Gets or sets the device class spec.
		/// </summary>
		/// <value>The device class spec.</value>
		public DeviceClassSpecification DeviceClassSpec { get { return this.devClassSpec; } set { this.devClassSpec = value; } }

	}
}
