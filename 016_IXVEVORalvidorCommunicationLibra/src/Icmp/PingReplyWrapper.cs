/*
 * Adapts PingReply to IPingReply. Reading Status on a wrapper built around null throws
 * InvalidOperationException instead of returning a status.
 */
using System;
using System.Net.NetworkInformation;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Icmp
{
    internal class PingReplyWrapper : IPingReply
    {
        readonly PingReply reply;
        public PingReplyWrapper(PingReply pingReply)
        {
            reply = pingReply;
        }
        public IPStatus Status
        {
            get
            {
                if (reply != null)
                {
                    return reply.Status;
                }
                throw new InvalidOperationException();
            }
        }
    }
}
