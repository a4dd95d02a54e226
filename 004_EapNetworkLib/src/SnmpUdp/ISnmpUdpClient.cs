/*
 * Declares a raw byte request to a host that returns the reply bytes.
 */
namespace EapNetworkLib.SnmpUdp
{
    internal interface ISnmpUdpClient
    {
        byte[] Request(string hostOrIP, byte[] data, int timeout = 6000, int totalAttempts = 3, int attemptDelay = 200);
    }
}
