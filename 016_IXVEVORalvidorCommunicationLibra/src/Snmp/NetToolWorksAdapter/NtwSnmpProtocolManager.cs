using System.Net.Sockets;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.NetToolWorksAdapter
{
    internal abstract class NtwSnmpProtocolManager
    {
        /// <summary>
        /// A null exception counts as not host-not-found.
        /// </summary>
        protected static bool ExceptionResolvesToHostNotFound(SocketException exception)
        {
            if (exception == null)
            {
                return false;
            }

            // Both codes are treated as a host that cannot be resolved.
            return exception.SocketErrorCode == SocketError.NoData || exception.SocketErrorCode == SocketError.HostNotFound;
        }
    }
}
