/*
 * Persisted device record: an IP address, a result string, nullable insert and update times, and
 * an integer key.
 */
using System;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	public class DSDeviceListDevice
	{
		public string IPAddress
		{
			get; set;
		}

		public string Result
		{
			get; set;
		}

		public DateTime? InsertTime
		{
			get; set;
		}

		public DateTime? UpdateTime
		{
			get; set;
		}

		public int Id
		{
			get; set;
		}
	}
}
