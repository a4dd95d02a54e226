/*
 * Factory that IcmpClient calls once per Ping to get a fresh IPing.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal interface IPingProvider
    {
        IPing CreatePing();
    }
}
