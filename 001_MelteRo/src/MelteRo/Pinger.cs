/*
 * Checks whether a device address is reachable when pinging is allowed, and logs each result. A
 * factory picks a protocol-specific pinger for the address; if it has none, the result is Failed.
 */
using EapNetworkLib;

namespace MelteRo
{
	internal class Pinger : IPing
	{
		static readonly IEapLogger PipelineLog = EapLog.PipelineLog;
		private readonly ProtocolPinger.IProtocolPingerFactory pingFactory;

	    /// <summary>
	    /// With no factory given, the default ProtocolPinger factory is used; a substitute can be
	    /// passed in.
	    /// </summary>
	    internal Pinger( ProtocolPinger.IProtocolPingerFactory internalPingFactory = null )
	    {
            pingFactory = internalPingFactory ?? new ProtocolPinger.ProtocolPingerFactory();
	    }

        public PingStatus GetPingStatus(string address, bool pingAllowed)
		{
			// The allowed flag is checked before the factory is asked for a pinger, so disabled
			// pings never touch the network.
			if (!pingAllowed)
			{
				PipelineLog.Debug("GetPingStatus: ping is disabled.");
				return PingStatus.Disabled;
			}

			var protocolPinger = pingFactory.GetProtocolPinger(address);
			if (protocolPinger != null)
			{
				if (protocolPinger.Ping(address))
				{
					PipelineLog.Debug("GetPingStatus: ping returned true.");
					return PingStatus.Success;
				}

				PipelineLog.Debug("GetPingStatus: ping returned false.");
				return PingStatus.Failed;
			}

			PipelineLog.Error("GetPingStatus: protocolPinger is null.");
			return PingStatus.Failed;
		}
	}
}
