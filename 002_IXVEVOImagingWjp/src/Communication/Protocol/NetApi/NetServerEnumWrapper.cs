/*
 * Lists the computers that the Windows NetServerEnum call reports, filtered by an optional domain
 * and a server type mask, and returns them as ServerInfo101 objects. The constructor fixes the
 * domain and the native mask, using GetSv101Type to translate the public ServerType value.
 * GetServers then calls NetServerEnum at info level 101, walks the returned native buffer record
 * by record, copies each SERVER_INFO_101 into a managed ServerInfo101 and frees the buffer with
 * NetApiBufferFree. ServerInfo101 is the public result type, with the native unsigned fields
 * widened to long.
 */
using System;
using System.Runtime.InteropServices;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi
{
	internal class NetServerEnumWrapper
	{
		/// <summary>
		/// Null after construction when an empty string was given, so NetServerEnum receives the
		/// same domain argument for null and empty input.
		/// </summary>
		private string domain;
		/// <summary>
		/// Mask passed as the serverType argument; the constructor always replaces this all-bits
		/// initial value.
		/// </summary>
		private NativeMethods.SV_101_TYPES serverType = NativeMethods.SV_101_TYPES.SV_TYPE_ALL;
		private ITracer tracer = InstrumentationFactory.CreateTracer(typeof(NetServerEnumWrapper));

		/// <summary>
		/// P/Invoke declarations for netapi32.dll; their shapes must match the native signatures
		/// exactly, or marshalling reads the wrong memory.
		/// </summary>
		internal static class NativeMethods
		{
			/// <summary>
			/// Sequential layout in this field order mirrors the native record, which GetServers
			/// steps through by Marshal.SizeOf: four 32-bit integers and two pointers give 24 bytes
			/// in a 32-bit process and 40 in a 64-bit one, where each pointer is padded to an
			/// 8-byte boundary.
			/// </summary>
			[StructLayout(LayoutKind.Sequential)]
			internal struct SERVER_INFO_101
			{
				[MarshalAs(UnmanagedType.U4)]
				public UInt32 sv101_platform_id;
				[MarshalAs(UnmanagedType.LPWStr)]
				public string sv101_name;
				[MarshalAs(UnmanagedType.U4)]
				public UInt32 sv101_version_major;
				[MarshalAs(UnmanagedType.U4)]
				public UInt32 sv101_version_minor;
				[MarshalAs(UnmanagedType.U4)]
				public UInt32 sv101_type;
				[MarshalAs(UnmanagedType.LPWStr)]
				public string sv101_comment;
			};

			/// <summary>
			/// The enum is uint so that 0x80000000 and the all-ones SV_TYPE_ALL fit;
			/// SV_TYPE_XENIX_SERVER and SV_TYPE_SERVER_UNIX share one value.
			/// </summary>
			internal enum SV_101_TYPES : uint
			{
				SV_TYPE_WORKSTATION = 0x00000001,
				SV_TYPE_SERVER = 0x00000002,
				SV_TYPE_SQLSERVER = 0x00000004,
				SV_TYPE_DOMAIN_CTRL = 0x00000008,
				SV_TYPE_DOMAIN_BAKCTRL = 0x00000010,
				SV_TYPE_TIME_SOURCE = 0x00000020,
				SV_TYPE_AFP = 0x00000040,
				SV_TYPE_NOVELL = 0x00000080,
				SV_TYPE_DOMAIN_MEMBER = 0x00000100,
				SV_TYPE_PRINTQ_SERVER = 0x00000200,
				SV_TYPE_DIALIN_SERVER = 0x00000400,
				SV_TYPE_XENIX_SERVER = 0x00000800,
				SV_TYPE_SERVER_UNIX = 0x00000800,
				SV_TYPE_NT = 0x00001000,
				SV_TYPE_WFW = 0x00002000,
				SV_TYPE_SERVER_MFPN = 0x00004000,
				SV_TYPE_SERVER_NT = 0x00008000,
				SV_TYPE_POTENTIAL_BROWSER = 0x00010000,
				SV_TYPE_BACKUP_BROWSER = 0x00020000,
				SV_TYPE_MASTER_BROWSER = 0x00040000,
				SV_TYPE_DOMAIN_MASTER = 0x00080000,
				SV_TYPE_SERVER_OSF = 0x00100000,
				SV_TYPE_SERVER_VMS = 0x00200000,
				SV_TYPE_WINDOWS = 0x00400000,
				SV_TYPE_DFS = 0x00800000,
				SV_TYPE_CLUSTER_NT = 0x01000000,
				SV_TYPE_TERMINALSERVER = 0x02000000,
				SV_TYPE_CLUSTER_VS_NT = 0x04000000,
				SV_TYPE_DCE = 0x10000000,
				SV_TYPE_ALTERNATE_XPORT = 0x20000000,
				SV_TYPE_LOCAL_LIST_ONLY = 0x40000000,
				SV_TYPE_DOMAIN_ENUM = 0x80000000,
				SV_TYPE_ALL = 0xFFFFFFFF
			};

			/// <summary>
			/// The call allocates the result buffer itself and hands it back through bufPtr; the
			/// caller owns it and must release it with NetApiBufferFree.
			/// </summary>
			[DllImportAttribute("netapi32.dll")]
			internal static extern int NetServerEnum([MarshalAs(UnmanagedType.LPWStr)] string serverName,
				int level,
				out IntPtr bufPtr,
				int prefMaxLen,
				ref int entriesRead,
				ref int totalEntries,
				SV_101_TYPES serverType,
				[MarshalAs(UnmanagedType.LPWStr)] string domain,
				IntPtr resumeHandle);

			[DllImportAttribute("netapi32.dll")]
			internal static extern int NetApiBufferFree(IntPtr buffer);

		};

		public NetServerEnumWrapper(string domain, ServerType serverType)
		{
			// An empty domain is turned into null; a null domain stays null.
			if (domain != null && domain.Equals(String.Empty))
			{
				domain = null;
			}

			this.domain = domain;

			// ServerType values without a case in GetSv101Type pass their bits through unchanged.
			this.serverType = GetSv101Type(serverType);
		}



		public ServerInfo101[] GetServers()
		{
			const uint ERROR_SUCCESS = 0;
			const uint ERROR_MORE_DATA = 234;
			const int SERVER_INFO_LEVEL = 101;

			int entriesRead = 0;
			int totalEntries = 0;
			ServerInfo101[] si101 = null;

			// Repeats while fewer entries were read than reported in total, and stops as soon as a
			// call reads none or reports more data, because a repeated call starts from the beginning.
			do
			{
				IntPtr pNetServerInfo = new IntPtr();

				// Passes null as server name, -1 as preferred length so the call allocates as much
				// as it needs, and IntPtr.Zero as resume handle so no earlier position is resumed.
				int retVal = NativeMethods.NetServerEnum(null,
					SERVER_INFO_LEVEL,
					out pNetServerInfo,
					-1, // MAX_PREFERRED_LEN,
					ref entriesRead,
					ref totalEntries,
					serverType, domain,
					IntPtr.Zero);

				// Entries are read whenever any were returned, even with a return code other than
				// success or more data; any other code with none read is only traced.
				if (retVal == ERROR_SUCCESS || retVal == ERROR_MORE_DATA || entriesRead > 0)
				{
					// Int64 arithmetic keeps the running address correct for both 32-bit and
					// 64-bit pointers.
					Int64 bufOffset = pNetServerInfo.ToInt64();
					NativeMethods.SERVER_INFO_101 svrInfo101 = new NativeMethods.SERVER_INFO_101();
					ServerInfo101 srvInfo = null;

					for (int count = 0; count < entriesRead; count++)
					{
						// Each record starts one struct size after the previous, so with three
						// entries in a 64-bit process they sit at offsets 0, 40 and 80.
						svrInfo101 = (NativeMethods.SERVER_INFO_101)Marshal.PtrToStructure(new IntPtr(bufOffset), typeof(NativeMethods.SERVER_INFO_101));
						bufOffset = bufOffset + Marshal.SizeOf(svrInfo101);

						srvInfo = new ServerInfo101(svrInfo101.sv101_platform_id,
							svrInfo101.sv101_name,
							svrInfo101.sv101_version_major,
							svrInfo101.sv101_version_minor,
							svrInfo101.sv101_type,
							svrInfo101.sv101_comment
							);

						// The array is sized to totalEntries rather than entriesRead, so on full
						// success it holds every reported server; it stays null, and is returned
						// as null, when nothing is read.
						if (si101 == null)
						{
							si101 = new ServerInfo101[totalEntries];
						}

						// Indexes restart at 0 on every pass of the loop, so a repeated call
						// overwrites earlier slots instead of appending.
						si101[count] = srvInfo;
					}
				}
				else
				{
					tracer.Error("GetServers() - No servers found in network, ret = " + retVal);
				}
				// Released on both branches, only after every record has been read out of the
				// buffer.
				NativeMethods.NetApiBufferFree(pNetServerInfo);

				// With more data pending the array is cut to what was read and the loop ends: for
				// 50 reported and 30 read, the 50-slot array shrinks to 30.
				if (retVal == ERROR_MORE_DATA)
				{
					tracer.Error("GetServers() - Only " + entriesRead + " of " + totalEntries + " servers read");
					Array.Resize(ref si101, entriesRead);
					break;
				}
			} while (entriesRead < totalEntries && entriesRead != 0);

			return si101;
		}

		/// <summary>
		/// One-to-one mapping by name; a combination of flags, which has no case, keeps its bits.
		/// </summary>
		private NativeMethods.SV_101_TYPES GetSv101Type(ServerType st)
		{
			NativeMethods.SV_101_TYPES svt = NativeMethods.SV_101_TYPES.SV_TYPE_ALL;

			switch (st)
			{
				case ServerType.SV_TYPE_ALL:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_ALL;
					break;
				case ServerType.SV_TYPE_WORKSTATION:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_WORKSTATION;
					break;
				case ServerType.SV_TYPE_SERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SERVER;
					break;
				case ServerType.SV_TYPE_SQLSERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SQLSERVER;
					break;
				case ServerType.SV_TYPE_DOMAIN_CTRL:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_CTRL;
					break;
				case ServerType.SV_TYPE_DOMAIN_BAKCTRL:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_BAKCTRL;
					break;
				case ServerType.SV_TYPE_TIME_SOURCE:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_TIME_SOURCE;
					break;
				case ServerType.SV_TYPE_AFP:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_AFP;
					break;
				case ServerType.SV_TYPE_NOVELL:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_NOVELL;
					break;
				case ServerType.SV_TYPE_DOMAIN_MEMBER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_MEMBER;
					break;
				case ServerType.SV_TYPE_PRINTQ_SERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_PRINTQ_SERVER;
					break;
				case ServerType.SV_TYPE_DIALIN_SERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DIALIN_SERVER;
					break;
				case ServerType.SV_TYPE_XENIX_SERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_XENIX_SERVER;
					break;
				case ServerType.SV_TYPE_NT:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_NT;
					break;
				case ServerType.SV_TYPE_WFW:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_WFW;
					break;
				case ServerType.SV_TYPE_SERVER_MFPN:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SERVER_MFPN;
					break;
				case ServerType.SV_TYPE_SERVER_NT:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SERVER_NT;
					break;
				case ServerType.SV_TYPE_POTENTIAL_BROWSER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_POTENTIAL_BROWSER;
					break;
				case ServerType.SV_TYPE_BACKUP_BROWSER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_BACKUP_BROWSER;
					break;
				case ServerType.SV_TYPE_MASTER_BROWSER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_MASTER_BROWSER;
					break;
				case ServerType.SV_TYPE_DOMAIN_MASTER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_MASTER;
					break;
				case ServerType.SV_TYPE_SERVER_OSF:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SERVER_OSF;
					break;
				case ServerType.SV_TYPE_SERVER_VMS:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_SERVER_VMS;
					break;
				case ServerType.SV_TYPE_WINDOWS:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_WINDOWS;
					break;
				case ServerType.SV_TYPE_DFS:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DFS;
					break;
				case ServerType.SV_TYPE_CLUSTER_NT:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_CLUSTER_NT;
					break;
				case ServerType.SV_TYPE_TERMINALSERVER:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_TERMINALSERVER;
					break;
				case ServerType.SV_TYPE_CLUSTER_VS_NT:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_CLUSTER_VS_NT;
					break;
				case ServerType.SV_TYPE_DCE:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DCE;
					break;
				case ServerType.SV_TYPE_ALTERNATE_XPORT:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_ALTERNATE_XPORT;
					break;
				case ServerType.SV_TYPE_LOCAL_LIST_ONLY:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_LOCAL_LIST_ONLY;
					break;
				case ServerType.SV_TYPE_DOMAIN_ENUM:
					svt = NativeMethods.SV_101_TYPES.SV_TYPE_DOMAIN_ENUM;
					break;
				default:
					// Flags OR'ed together keep the same bits in the native mask.
					svt = (NativeMethods.SV_101_TYPES)st;
					break;
			}

			return svt;
		}
	}


	/// <summary>
	/// Communication exception for network API failures, exposing only the base constructors.
	/// </summary>
	public class NetApiException : CommunicationException
	{
		public NetApiException() : base() { }
		public NetApiException(string message) : base(message) { }
		public NetApiException(string message, Exception e) : base(message, e) { }
	}

	/// <summary>
	/// Managed copy of one SERVER_INFO_101 record; the unsigned native fields are widened to long,
	/// so a type of 0x80000000 reads as 2147483648 rather than a negative number.
	/// </summary>
	public class ServerInfo101
	{
		private long sv101PlatformId;
		private string sv101Name;
		private long sv101VersionMajor;
		private long sv101VersionMinor;
		private long sv101Type;
		private string sv101Comment;

		public long Sv101PlatformId
		{
			get
			{
				return sv101PlatformId;
			}
			set
			{
				sv101PlatformId = value;
			}
		}

		public string Sv101Name
		{
			get
			{
				return sv101Name;
			}
			set
			{
				sv101Name = value;
			}
		}

		public long Sv101VersionMajor
		{
			get
			{
				return sv101VersionMajor;
			}
			set
			{
				sv101VersionMajor = value;
			}
		}

		public long Sv101VersionMinor
		{
			get
			{
				return sv101VersionMinor;
			}
			set
			{
				sv101VersionMinor = value;
			}
		}

		public long Sv101Type
		{
			get
			{
				return sv101Type;
			}
			set
			{
				sv101Type = value;
			}
		}

		public string Sv101Comment
		{
			get
			{
				return sv101Comment;
			}
			set
			{
				sv101Comment = value;
			}
		}



		public ServerInfo101(long platformId,
			string name,
			long versionMajor,
			long versionMinor,
			long type,
			string comment)
		{
			sv101PlatformId = platformId;
			sv101Name = name;
			sv101VersionMajor = versionMajor;
			sv101VersionMinor = versionMinor;
			sv101Type = type;
			sv101Comment = comment;
		}


		/// <summary>
		/// A null name or comment prints as empty text, and each field ends with a newline.
		/// </summary>
		public override string ToString()
		{
			return ("ServerInfo101: "
				+ "Platform ID: " + this.sv101PlatformId + "\n"
				+ "Name: " + (this.sv101Name == null ? "" : this.sv101Name) + "\n"
				+ "Major Version: " + this.sv101VersionMajor + "\n"
				+ "Minor Version: " + this.sv101VersionMinor + "\n"
				+ "Server Type: " + this.sv101Type + "\n"
				+ "Comments: " + (this.sv101Comment == null ? "" : this.sv101Comment) + "\n"
				);
		}

		/// <summary>
		/// Overwrites all six fields of this instance from the given one, comment included.
		/// </summary>
		public void Copy(ServerInfo101 si101)
		{
			this.sv101PlatformId = si101.sv101PlatformId;
			this.sv101Name = si101.Sv101Name;
			this.sv101VersionMajor = si101.Sv101VersionMajor;
			this.sv101VersionMinor = si101.Sv101VersionMinor;
			this.sv101Type = si101.Sv101Type;
			this.sv101Comment = si101.Sv101Comment;
		}

		/// <summary>
		/// Compares platform, name, both versions and type but not the comment, so records
		/// differing only in comment are equal; it overloads rather than overrides object.Equals,
		/// so collections calling object.Equals do not use it.
		/// </summary>
		public bool Equals(ServerInfo101 si101)
		{
			bool res = false;

			if (this.sv101PlatformId.Equals(si101.Sv101PlatformId)
				&& this.sv101Name.Equals(si101.Sv101Name)
				&& this.sv101VersionMajor.Equals(si101.Sv101VersionMajor)
				&& this.sv101VersionMinor.Equals(si101.Sv101VersionMinor)
				&& this.sv101Type.Equals(si101.Sv101Type))
			{
				res = true;
			}

			return res;
		}
	}
}
