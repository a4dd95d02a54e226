using System;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    /// <summary>
    /// Creates connections for streaming image data; SendBufferSize gives the chunk size callers
    /// should use with SendChunkAsync.
    /// </summary>
    public interface IPrinterStreamFactory
    {
        int SendBufferSize { get; }

        /// <summary>
        /// Each call returns a new disposable connection, and the caller owns it.
        /// </summary>
        IPrinterNetworkConnection OpenNetworkConnection();
    }

    /// <summary>
    /// Represents a network connection for sending rfu image data to the printer
    /// </summary>
    public interface IPrinterNetworkConnection : IDisposable
    {
        /// <summary>
        /// Open the dispatch connection
        /// </summary>
        bool Open();

        /// <summary>
        /// Close and cleanup resources for the dispatch connection
        /// </summary>
        void Close();

        /// <summary>
        /// Process the send of each buffer of data to printer
        /// </summary>
        Task<int> SendChunkAsync(byte[] imageBuffer, int bufferSize);
    }
}
