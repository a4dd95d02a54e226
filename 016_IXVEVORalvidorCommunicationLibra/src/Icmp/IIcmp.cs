/*
 * Reachability check: Ping reports whether the host answered within timeout milliseconds.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    public interface IIcmp
    {
        bool Ping(string host, int timeout);
    }
}
