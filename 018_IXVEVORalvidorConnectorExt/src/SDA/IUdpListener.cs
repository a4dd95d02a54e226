using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA
{
    /// <summary>
    /// Listens on UDP for device announcements; PerformDispose releases the client and token.
    /// </summary>
    public interface IUdpListener
    {
        /// <summary>
        /// Listens to the port for incoming ping
        /// </summary>
        Task Listen();

        /// <summary>
        /// Disposes the udp client and cancelation token
        /// </summary>
        void PerformDispose();

        /// <summary>
        /// Starts the listener
        /// </summary>
        bool StartListener();

        /// <summary>
        /// Stops the listener
        /// </summary>
        void StopListener();
    }
}
