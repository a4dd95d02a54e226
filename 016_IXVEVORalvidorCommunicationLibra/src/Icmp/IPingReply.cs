/*
 * Exposes only the reply status, which IcmpClient compares against IPStatus.Success.
 */
using System.Net.NetworkInformation;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal interface IPingReply
    {
        IPStatus Status
        {
            get;
        }
    }
}
