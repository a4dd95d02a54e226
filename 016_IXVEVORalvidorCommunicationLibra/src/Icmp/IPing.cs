/*
 * Disposable sender of one echo request; IcmpClient gets it from IPingProvider and disposes it
 * after each Send.
 */
using System;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal interface IPing : IDisposable
    {
        IPingReply Send(string hostNameOrAddress, int timeout);
    }
}
