/*
 * Parses a Win32_PnPEntity WMI object into a device name, device ID, port name and port type. The
 * constructor picks the kind from the prefix of the DeviceID. Parallel and USB IDs carry the port
 * name inside the ID string, while DOT4 IDs need a registry read through StdRegProv in GetPort.
 * Entries of any other kind throw, which PnPCollection relies on to filter them out.
 */
using System;
using System.Management;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect;

namespace IXVEVO.Imaging.Wjp.Moab.Resolver.Methods
{
	public class WmiPnpEntity
	{
		private String deviceName;
		private String deviceId;
		private String portName;
		private PortType portType;

		public String DeviceName
		{
			get
			{
				return deviceName;
			}
		}

		public String DeviceId
		{
			get
			{
				return deviceId;
			}
		}

		public String PortName
		{
			get
			{
				return portName;
			}
		}

		public PortType PortType
		{
			get
			{
				return portType;
			}
		}

		public WmiPnpEntity ( Computer computer, ManagementBaseObject o, ManagementScope scope )
		{
			// Objects of any other WMI class raise NotAnEntity.
			if ( (String)o["CreationClassName"] != "Win32_PnPEntity" )
			{
				throw new NotAnEntity();
			}

			// A null DeviceID makes StartsWith below throw, and the catch-all in PnPCollection
			// absorbs that.
			String id = (string)o["DeviceID"];
			deviceName = (string)o["Name"];

			// Example: "LPTENUM\M\a&b&c&LPT1.0" gives deviceId "M" and port "LPT1"; a fourth "&"
			// field without a dot throws WrongKindOfEntity. IDs with fewer backslash or "&" fields
			// return without error and leave PortName null.
			if ( id.StartsWith("LPTENUM") )
			{
				String[] parts = id.Split(new Char[] { '\\' } );
				if ( parts.Length > 2 )
				{
					deviceId = parts[1];
					String[] idParts = parts[2].Split(new Char[] {'&'} );
					if ( idParts.Length > 3 )
					{
						String[] portParts = idParts[3].Split(new Char[] { '.' } );
						if ( portParts.Length > 1 )
						{
							portName = portParts[0];
							portType = PortType.LPT;
							return;
						}
						else
						{
							throw new WrongKindOfEntity();
						}
					}
				}
			}
			else if ( id.StartsWith("USBPRINT") )
			{
				String[] parts = id.Split(new Char[] { '\\' } );
				if ( parts.Length > 2 )
				{
					deviceId = parts[1];
					String[] idParts = parts[2].Split(new Char[] {'&'} );
					if ( idParts.Length > 3 )
					{
						// The whole fourth "&" field is the port name, e.g.
						// "USBPRINT\M\a&b&c&USB001" gives "USB001".
						portName = idParts[3];
						portType = PortType.USB;
						return;
					}
				}
			}
			else if ( id.StartsWith ( "DOT4PRT" ) )
			{
				// The port name comes from the registry and is read before the ID is split.
				portName = GetPort(computer, id, scope);
				portType = PortType.DOT4;
				String[] parts = id.Split(new Char[] { '\\' } );
				if ( parts.Length > 2 )
				{
					deviceId = parts[1];
				}
			}
			else
			{
				throw new WrongKindOfEntity();
			}
		}

		/// <summary>
		/// Opens root\default with the computer's stored credentials only when no scope was passed.
		/// It then calls StdRegProv.GetStringValue for the PortName value under the device's Enum
		/// key and returns sValue, or null when no result object comes back.
		/// </summary>
		private String GetPort(Computer computer, String id, ManagementScope scope)
		{
			if ( scope == null )
			{
				ConnectionOptions opts = new ConnectionOptions();
				opts.Username = computer.Username;
				opts.Password = computer.Password;
				scope = new ManagementScope(@"\\" + computer.Name + @"\root\default", opts);
				scope.Connect();
			}

			ManagementBaseObject answer = null;
			using ( ManagementClass reg = new ManagementClass(scope, new ManagementPath(@"\\" + computer.Name + @"\root\default:StdRegProv"), null) )
			{
				String methodName = "GetStringValue";
				ManagementBaseObject inParams = reg.GetMethodParameters(methodName);
				inParams["hDefKey"] = 0x80000002;
				inParams["sSubKeyName"] = @"SYSTEM\CurrentControlSet\Enum\" + id + @"\Device Parameters";
				inParams["sValueName"] = "PortName";
				answer = reg.InvokeMethod(methodName, inParams, null);
			}

			if ( answer != null )
			{
				return (String)answer["sValue"];
			}
			else
			{
				return null;
			}
		}
	}
}
