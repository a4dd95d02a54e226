/*
 * Exception for DNS operations that also records whether DNS was enabled when it was raised, so
 * callers can tell a disabled service from a failed lookup.
 */
using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Dns
{
	public class DnsException : CommunicationException
	{
		private bool dnsEnabled = true;

		public bool DnsEnabled
		{
			get
			{
				return this.dnsEnabled;
			}
			set
			{
				this.dnsEnabled = value;
			}
		}

		public DnsException(bool dnsEnabled)
		{
			this.dnsEnabled = dnsEnabled;
		}

		public DnsException(bool dnsEnabled, string message) : base(message)
		{
			this.dnsEnabled = dnsEnabled;
		}

		public DnsException(bool dnsEnabled, string message, Exception e) : base(message, e)
		{
			this.dnsEnabled = dnsEnabled;
		}
	}
}
