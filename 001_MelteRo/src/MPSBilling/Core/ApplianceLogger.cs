/*
 * Writes debug log lines tagged with a class's short name.
 */
using System;
using System.Diagnostics;
using EapNetworkLib.EapLog;

namespace MPSBilling.Core
{
	public class ApplianceLogger
	{
		private readonly string className;

		public const string DateFormatTimeMinAmPm = "M/d/yy hh:mm tt";

		public ApplianceLogger(Type classType)
		{
			String fullname = classType.FullName;
			// With no dot, LastIndexOf gives -1, so the whole name is kept;
			// "MPSBilling.Core.DocumentHelper" becomes "DocumentHelper".
			int subStrIndex = fullname.LastIndexOf('.') + 1;
			String className = fullname.Substring(subStrIndex, fullname.Length - subStrIndex);
			this.className = className;
		}

		public void Log(String message)
		{
			EapMPSBillingLog.Debug ("src=" + this.className + " message=" + message);
		}

		public void Log(Exception throwable)
		{
			Log(throwable.ToString());
		}
	}
}
