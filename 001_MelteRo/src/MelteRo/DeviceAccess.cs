using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Sockets;
using EapNetworkLib;

namespace MelteRo
{
	/// <summary>
	/// Bundles access parameters for a device for discovering a device,
	/// making service calls on a device or pinging a device. Supports two
	/// forms of access: IP address based access, single address LEDMMP
	/// access.
	/// 
	/// LEDMMP single address access used for a PC that was connected to
	/// the printer over USB.
	/// </summary>
	public class DeviceAccess
	{
		private DeviceCredentials deviceCreds;
		private PCConnectedAccess pcConnectedAccess;
		private Identity deviceIdentity;

		/// <summary>
		/// Bundles access parameters for a device for discovering a device,
		/// making service calls on a device or pinging a device.
		/// Supports two forms of access: IP address based access, single 
		/// address LEDMMP access.
		/// 
		/// LEDMMP single address access used for a PC that was connected to
		/// the printer over USB.
		/// </summary>
		/// <param name="address">Device's IPv4/IPv6 address. ie: 192.168.1.25
		/// or fe80::885c:c7e:f740:1c87.</param>
		/// <param name="credentials">The credentials to access the device.
		/// Null is allowed only for boot sensitive commands or for
		/// PC connected single address device access.</param>
		/// <param name="ledmDiscovery">if <see langword="true"/>: use LEDM
		/// service discovery for the device. This is needed if not location
		/// or device type is provided.</param>
		/// <param name="identity">The product's identity (i.e. location,
		/// name, and type). If known, may be tested to avoid talking to the
		/// wrong physical device.</param>
		/// <exception cref="EapException">Thrown if the information passed
		/// in is not valid.</exception>
		public DeviceAccess(string address, DeviceCredentials credentials,
			bool ledmDiscovery = false, Identity identity = null)
		{
			// A null address is rejected with EapException, so Address is never null and
			// GetHashCode can call Address.GetHashCode safely.
			if(address == null) { throw new EapException("address is null!"); }
			// The address is trimmed once here, so Address, AddressFamily and ParseAsIpAddress all
			// see the same text. Surrounding whitespace also plays no part in Equals or
			// GetHashCode.
			Address = address.Trim();
			Credentials = credentials;
			Identity = identity;
			UseLedmDiscovery = ledmDiscovery;
		}

		/// <summary>
		/// Bundles access parameters for a device for discovering a device,
		/// making service calls on a device or pinging a device. Supports two
		/// forms of access: IP address based access, single address LEDMMP
		/// access.
		/// 
		/// LEDMMP single address access used for a PC that was connected to
		/// the printer over USB.
		/// </summary>
		/// <param name="address">Device's IPv4/IPv6 address. ie: 192.168.1.25
		/// or fe80::885c:c7e:f740:1c87.</param>
		/// <param name="credentials">The credentials to access the device.
		/// Null is allowed only for boot sensitive commands or for
		/// PC connected single address device access.</param>
		/// <param name="cookie">An object to associate with this device access
		/// such as an <see cref="Eap.Address"/> object.</param>
		/// <param name="ledmDiscovery">if <see langword="true"/>: use LEDM
		/// service discovery for the device. This is needed if not location
		/// or device type is provided.</param>
		/// <param name="identity">The product's identity (i.e. location,
		/// name, and type). If known, may be tested to avoid talking to the
		/// wrong physical device.</param>
		/// <exception cref="EapException">Thrown if the information passed
		/// in is not valid.</exception>
		public DeviceAccess(string address, DeviceCredentials credentials, 
			object cookie, bool ledmDiscovery = false, Identity identity = null)
			: this(address, credentials, ledmDiscovery, identity)
		{
			// The cookie is not used in Equals, GetHashCode or ToString, so two accesses that
			// differ only in cookie count as equal.
			Cookie = cookie;
		}

		/// <summary>
		/// Determines the type of address.
		/// </summary>
		public AddressFamily AddressFamily
		{
			get
			{
				var addressFamily = AddressFamily.Unknown;
				// CheckHostName sorts the text only by its form. A DNS name or a USB device name
				// such as a PC-connected address gives Unknown rather than an error.
				var type = Uri.CheckHostName(Address);
				if(type == UriHostNameType.IPv4)
				{ addressFamily = AddressFamily.InterNetwork; }
				else if(type == UriHostNameType.IPv6)
				{ addressFamily = AddressFamily.InterNetworkV6; }
				return addressFamily;
			}
		}

		/// <summary>
		/// Parses the address string as an IP address.
		/// </summary>
		/// <returns><see cref="IPAddress"/> object.</returns>
		/// <exception cref="EapException">Thrown if the address can't be parsed.</exception>
		public IPAddress ParseAsIpAddress()
		{
			// This throws instead of returning null, so callers should first check IsPcConnected
			// or AddressFamily when the address may be a USB device name.
			if(!IPAddress.TryParse(Address, out var ipAddress))
			{
				throw new EapException("Failed to parse address string as IP address.");
			}
			return ipAddress;
		}

		/// <summary>
		/// The device's IPv4 or IPv6 address as a string
		/// ie: 192.168.1.25 or ie: fe80::885c:c7e:f740:1c87
		/// </summary>
		public string Address { get; }

		/// <summary>
		/// For non boot sensitive commands that require being
		/// authenticated, the credentials to log in as.
		/// Must be provided for each <see cref="Device"/>
		/// command that requires credentials and the hostname
		/// or IP address in the credentials should match the 
		/// address in hostProxy argument.
		/// </summary>
		public DeviceCredentials Credentials
		{
			get { return deviceCreds; }
			// Every assignment, null included, is passed to the DeviceCredentials constructor and
			// stored as that new object, so the getter never hands back the caller's instance.
			private set { deviceCreds = new DeviceCredentials(value); }
		}

		/// <summary>
		/// if <see langword="true"/>: LEDM will be used to first
		/// discover and identify the device. This will provide
		/// the link required for an HTTP GET or PUT of the device's
		/// LEDM resources.
		/// </summary>
		public bool UseLedmDiscovery { get; set; }

		/// <summary>
		/// if <see langword="true"/> <see cref="DeviceManagement"/> will add 
		/// an "Authentication: Bearer &lt;access-token&gt;" header to
		/// LEDM request messages that require OAuth2 authentication.
		/// 
		/// if <see langword="false"/>: No "Authentication" header will be
		/// added to LEDM request messages. Presumably the caller using this
		/// <see cref="DeviceAccess"/> instance is planning to add it.
		/// 
		/// See LEDM acceptance requirements for calls that do not
		/// require a "Authentication" header.
		/// </summary>
		public bool ManageOAuth { get; set; }

		/// <summary>
		/// Value provided to associate with this <see cref="DeviceAccess"/>
		/// object.
		/// </summary>
		public object Cookie { get; set; }

		/// <summary>
		/// Used to log operations instead of an <see cref="Address"/>
		/// in log4net decorator class.
		/// 
		/// Application sets this. If not set <see cref="Address"/> is logged.
		/// </summary>
		public string UniqueLogId { get; set; }

		/// <summary>
		/// The expected name, location and type of the physical device.
		/// If provided may be used to verify the correct physical device.
		/// </summary>
		public Identity Identity
		{
			get { return deviceIdentity; }
			private set 
			{ 
				// A null identity is replaced by one built from two empty strings, so Identity is
				// never null after construction and Equals, GetHashCode and ToString can use it
				// without a null check.
				deviceIdentity = value ?? Identity.Create(string.Empty, string.Empty); 
			}
		}

		/// <summary>
		/// <see langword="true"/> if we are using LEDMMP to communicate
		/// to a device connected to this device via USB.
		/// </summary>
		public bool IsPcConnected
		{
			get { return PcConnectedAccess != null; }
		}

		/// <summary>
		/// If not null this device access object is a PC connected device.
		/// In this case the <see cref="Address"/> will never look like an
		/// IP address. Instead it will look like the name of the USB device.
		/// </summary>
		public PCConnectedAccess PcConnectedAccess
		{
			get { return pcConnectedAccess; }
			set 
			{
				// A null assignment is ignored, so once set, PC-connected access cannot be cleared
				// and IsPcConnected stays true for the life of the object.
				if(value == null) { return; }
				pcConnectedAccess = value;
				// An LEDM proxy turns on LEDM discovery. Clearing the proxy flag later does not
				// turn it off again, and UseLedmDiscovery stays settable on its own.
				if(pcConnectedAccess.IsLedmProxy)
				{ UseLedmDiscovery = true; }
			}
		}

		/// <summary>
		/// The result of the last device ping instance.
		/// </summary>
		public PingStatus PingStatus { get; set; }

		public override bool Equals(object obj)
		{
			var access = obj as DeviceAccess;
			return access != null &&
				   Address == access.Address &&
				   UseLedmDiscovery == access.UseLedmDiscovery &&
				   AddressFamily == access.AddressFamily &&
				   Credentials == access.Credentials &&
				   Identity == access.Identity &&
				   PcConnectedAccess == access.PcConnectedAccess;
		}

		public override int GetHashCode()
		{
			int hashCode = 5449;
			// Unchecked lets the multiply-and-add wrap on overflow instead of throwing. The result
			// is therefore any int, including negative values.
			unchecked
			{
			   hashCode = hashCode * 6337 + Address.GetHashCode();
				// IsPcConnected stands in for PcConnectedAccess here, so accesses that differ only
				// in which PCConnectedAccess they hold share a hash. That still keeps equal
				// objects hashing alike.
				hashCode = hashCode * 6337 + IsPcConnected.GetHashCode();
				hashCode = hashCode * 6337 + UseLedmDiscovery.GetHashCode();
				hashCode = hashCode * 6337 + AddressFamily.GetHashCode();
				hashCode =  hashCode * 6337 + Credentials.GetHashCode();
				hashCode = hashCode * 6337 + Identity.GetHashCode();

			return hashCode;
			}
		}

		public override string ToString()
		{
			// Credentials are left out, so that login details stay out of logs built from this
			// string.
			return "DeviceAccess: "
				 + $"Address={Address}"
				 + $", IsPcConnected={IsPcConnected}"
				 + $", UseLedmDiscovery={UseLedmDiscovery}"
				 + $", AddressFamily={AddressFamily}"
				 + $", Identity={Identity}"
				 + $", PcConnectedAccess={PcConnectedAccess}";
		}
	}
}
