using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Management;
using System.Net.Sockets;
using IXVEVO.Imaging.Wjp.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Library
{
	/// <summary>
	/// Header for IPTools
	/// </summary>
	public class IPTools{
		
		private string hostName;
		private IPAddress ipAddress;
		private IPAddress subnetMask;
		private IPAddress lowerRange;
		private IPAddress upperRange;

	
		/// <summary>
		/// Standard Constructor, constructs an IPTools object, with info set for the local host.
		/// </summary>
		public IPTools (){
			
			// Fields are filled once at construction. If no matching adapter is found, the range
			// fields stay null.
			GetIpInfo();
		}

		#region Get Methods
		/// <summary>
		/// Get method for HostName
		/// </summary>
		public string HostName{
			get{
				return hostName;
			}
		}
		
		/// <summary>
		/// Get method for IPAddress
		/// </summary>
		public IPAddress IPAddress{
			get{
				return ipAddress;
			}
		}

		/// <summary>
		/// Get method for SubnetMask
		/// </summary>
		public IPAddress SubnetMask{
			get{
				return subnetMask;
			}
		}

		/// <summary>
		/// Get method for LowerIPRange
		/// </summary>
		public IPAddress LowerIPRange{
			get{
				return lowerRange;
			}
		}

		/// <summary>
		/// Get method for UpperIPRange
		/// </summary>
		public IPAddress UpperIPRange{
			get {
				return upperRange;
			}
		}


		/// <summary>
		/// Gets the host local IPaddress, if there are multiple address which
		/// is appropriate based on the IPV4AddressResolver return this one.
		/// </summary>
		public static IPAddress LocalIPV4Address
		{
			get
			{
                return IXVEVO.Imaging.Wjp.Core.Framework.IPV4AddressResolver.GetLocalIPv4Address();
			}
		}

        /// <summary>
        /// Gets the host local IPaddress, if there are multiple address which
        /// is appropriate based on the IPV6AddressResolver return this one.
        /// </summary>
        public static IPAddress LocalIPV6Address
        {
            get
            {
                return global::Core.IPV6AddressResolver.GetLocalIPv6Address();
            }
        }

        #endregion
		#region Methods for Determining Ip Ranges
		/// <summary>
		/// Method that finds the lowest address in a range given the subnet mask and ip address.
		/// </summary>
		/// <param name="addr"> ipaddress</param>
		/// <param name="smask"> subnet mask </param>
		public IPAddress FindLowerIPRange(IPAddress addr, IPAddress smask){
			byte[] ipaddr = addr.GetAddressBytes();
			byte[] submask = smask.GetAddressBytes();

			return new IPAddress(AndByteArray(ipaddr, submask));
		}


		/// <summary>
		/// Method that finds the highest address in a range given the subnet mask and ip address.
		/// </summary>
		/// <param name="addr"> ipaddress</param>
		/// <param name="smask"> subnet mask </param>
		public IPAddress  FindUpperIPRange(IPAddress addr, IPAddress smask){
			byte[] lowaddr;
			byte[] submask     = smask.GetAddressBytes();
			byte[] upperRange;

			lowaddr            = FindLowerIPRange(addr, smask).GetAddressBytes();

			upperRange         = new byte[lowaddr.Length];
			for ( int i = 0; i < submask.Length; i++){
				upperRange[i] = (byte)((byte)(byte.MaxValue - submask[i]) + lowaddr[i]);
			}
			return  new IPAddress(upperRange);
		}


		/// <summary>
		/// Method to "And" two byte [] together, mimics an "And" op on the ipaddress/subnet mask.
		/// </summary>
		/// <param name="op1"> first byte array to "And" together</param>
		/// <param name="op2"> second byte array to "And" together</param>
		private byte[] AndByteArray(byte[] op1, byte[] op2) {
			if (op1 == null) {
				throw (new ArgumentNullException("Operator1 cannot be null"));
			}
			
			if (op2 == null) {
				throw (new ArgumentNullException("Operator2 cannot be null"));
			}
			
			byte[] retVal;
			
			if ( op1.Length != op2.Length ){
				// Mixed lengths are handled only when the 16-byte operand holds an IPv4 address in
				// its last four bytes, as in an IPv4-mapped IPv6 address. The result is always 4
				// bytes.
				if (op1.Length == 4 && op2.Length == 16){
					retVal = new byte[4];
					
					for ( int i = 0; i < 4; i++ ){
						retVal[i] = (byte)(op1[i] & op2[12 + i]);  //offset by 12 if we are IPv4
					}
					
				}else if (op1.Length == 16 && op2.Length == 4){
					retVal = new byte[4];
					
					for ( int i = 0; i < 4; i++ ) {
						retVal[i] = (byte)(op1[12 + i] & op2[i]);  //offset by 12 if its IPv4
					}
				}else{
					throw (new ArgumentException("IPTools:  Byte arrays not the same size"));
				}
			}else{
				retVal = new byte[op1.Length];
				for ( int i = 0; i < op1.Length; i++ ){
					retVal[i] = (byte)(op1[i] & op2[i]);
				}
			}
			return retVal;
		}

		private void GetIpInfo( ) {
			hostName = Dns.GetHostName();
			NetworkInterface[] test = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface adapter in test){
				UnicastIPAddressInformationCollection col =  adapter.GetIPProperties().UnicastAddresses;
				if (col.Count!=0){
					for (int i = 0; i < col.Count; i++){
						UnicastIPAddressInformation item = col[i];
						if (((item.IPv4Mask != null) && (!item.IPv4Mask.Equals(IPAddress.Any))))
						{
							// The first adapter address that DNS also reports for the host name
							// wins. The DNS query repeats for every candidate address.
							IPAddress[] ipList = Dns.GetHostAddresses(hostName);
							foreach ( IPAddress address in ipList){
								if (item.Address.ToString()==address.ToString()){
									ipAddress        = item.Address;
									subnetMask       = item.IPv4Mask;
									lowerRange       = FindLowerIPRange(ipAddress, subnetMask);
									upperRange       = FindUpperIPRange(ipAddress, subnetMask);
									return;
								}
							}
						}
					}
				}
			}
			// Reached when nothing matched. ipAddress and subnetMask are left unset as well.
			lowerRange = null;
			upperRange = null;
			return;
		}
		#endregion
	}
}
