/*
 * Returns the protocol pinger to use for a device address.
 */
namespace MelteRo.ProtocolPinger
{
    internal interface IProtocolPingerFactory
    {
        IProtocolPinger GetProtocolPinger(string address);
    }
}
