/*
 * Picks a pinger for an address: addresses that DeviceAddress.IsWppDevice accepts get a WppPinger,
 * and every other address gets an IcmpPinger, a new one per call.
 */
using EapNetworkLib;

namespace MelteRo.ProtocolPinger
{
    class ProtocolPingerFactory : IProtocolPingerFactory
    {
        private static readonly IEapLogger PipelineLog = EapLog.PipelineLog;

        public IProtocolPinger GetProtocolPinger(string address)
        {
            if (DeviceAddress.IsWppDevice(address))
            {
                PipelineLog.Debug("GetProtocolPinger: returning WppPinger.");
                return new WppPinger();
            }

            PipelineLog.Debug("GetProtocolPinger: returning IcmpPinger.");
            return new IcmpPinger();
        }
    }
}
