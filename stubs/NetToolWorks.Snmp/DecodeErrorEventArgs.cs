// Stand-in for NetToolWorks.Snmp: describes data a manager received and could not decode.
using System;
using System.Net;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Data received that is not a decodable SNMP message.
    /// </summary>
    public class DecodeErrorEventArgs : EventArgs
    {
        private readonly Exception exception;

        public DecodeErrorEventArgs(byte[] data, IPEndPoint localEndPoint, Exception exception)
        {
            this.Data = data;
            this.LocalEndPoint = localEndPoint;
            this.exception = exception;
        }

        public byte[] Data { get; }

        public IPEndPoint LocalEndPoint { get; }

        public Exception GetException()
        {
            return this.exception;
        }
    }
}
