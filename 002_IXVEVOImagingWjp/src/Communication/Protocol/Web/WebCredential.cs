using System;
using System.Net;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Web
{
	[Serializable]
	public class WebCredential : Credential
	{
		private string networkuser;
		private string networkpass;

		/// <summary>
		/// Default constructor
		/// </summary>
		public WebCredential() : base() { }

		/// <summary>
		/// overloaded constructor for web credentials
		/// </summary>
		public WebCredential(string username, string passwd)
		{
			this.networkuser = username;
			this.networkpass = passwd;
		}

		/// <summary>
		/// getter setter for WebUsername
		/// </summary>
		/// 
		public string WebUsername
		{
			get { return this.networkuser; }
			set { this.networkuser = value; }
		}

		/// <summary>
		/// getter setter for WebPassword
		/// </summary>
		/// 
		public string Password
		{
			get { return this.networkpass; }
			set { this.networkpass = value; }
		}

		/// <summary>
		/// getter setter for WebCredential
		/// </summary>
		/// 
		public NetworkCredential NetworkCredential
		{
			// Returns a new NetworkCredential on every read; changes made to that object are not
			// stored back.
			get { return new NetworkCredential(this.networkuser, this.networkpass); }
			// A null value throws, because its members are read directly.
			set { this.networkuser = value.UserName; this.networkpass = value.Password; }
		}

		/// <summary>
		/// Overriding equals 
		/// </summary>
		/// 
		public override bool Equals(object obj)
		{
			WebCredential wr = obj as WebCredential;
			if (wr != null)
			{
				// Compare each of the two member of the class
				if (wr.networkuser == (this.networkuser) && wr.networkpass == (this.networkpass))
				{
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// OVerridign GetHashcode()
		/// </summary>
		/// 
		public override int GetHashCode()
		{
			// Null is treated as empty so hashing never throws; equal credentials always give the
			// same hash.
			return (networkuser ?? string.Empty).GetHashCode() & (networkpass ?? string.Empty).GetHashCode();
		}
	}
}
