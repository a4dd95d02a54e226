using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EapNetworkLib.SnmpUdp
{
    /// <summary>
    /// Provides a UDP client for sending and receiving SNMP (Simple Network Management Protocol) messages.
    /// </summary>
    internal class SnmpUdpClient : ISnmpUdpClient
    {
        /// <summary>
        /// Upper bound of one minute on any single receive wait, whatever the base timeout and
        /// multiplier.
        /// </summary>
        private const int MaxUdpTimeout = 60000;

        /// <summary>
        /// Sends an SNMP request to the specified host and returns the response.
        /// </summary>
        /// <param name="hostOrIP">The IP address or hostname of the host to send the request to.</param>
        /// <param name="data">The SNMP request data to send.</param>
        /// <param name="timeout">The timeout in milliseconds to wait for a response.</param>
        /// <param name="totalAttempts">The total number of attempts to send the request.</param>
        /// <param name="attemptDelay">The delay in milliseconds between attempts to send the request.</param>
        /// <returns>The SNMP response data if successful, or <c>null</c> if the request fails.</returns>
        /// <exception cref="SocketException">Thrown if the request times out or encounters a socket error.</exception>
        public byte[] Request(string hostOrIP, byte[] data, int timeout, int totalAttempts, int attemptDelay)
        {
            // Stays null if totalAttempts is zero or less, or if a short send breaks the loop.
            byte[] rawResponse = null;
            // The wrapper connects to the host on the agent port (161), so sends need no endpoint and the
            // socket is disposed after all attempts.
            using (UdpClientWrapper udpClient = new UdpClientWrapper(hostOrIP))
            {
                for (int attempt = 1; attempt <= totalAttempts; attempt++)
                {
                    // The wait grows per attempt: with timeout 2000 the attempts wait 2000, 4000,
                    // 6000, then 6000 ms for every later attempt.
                    int udpClientTimeout = CalculateUdpTimeout(timeout, attempt);
                    try
                    {
                        int numBytesSent = udpClient.Send(data, data.Length);
                        // A partial send is logged and not retried; the method then returns null
                        // instead of throwing.
                        if (numBytesSent != data.Length)
                        {
                            EapLog.EapNetworkLibLog.Error($"src=SnmpUdpClient, method=Request, address={hostOrIP}, message=Error sending full packet.");
                            break;
                        }

                        IPEndPoint incomingEndPoint = new IPEndPoint(IPAddress.Any, 0);
                        // The receive timeout is set before each receive because it changes per
                        // attempt.
                        udpClient.Timeout = udpClientTimeout;
                        rawResponse = udpClient.Receive(ref incomingEndPoint);
                        EapLog.EapNetworkLibLog.Verbose($"src=SnmpUdpClient, method=Request, " +
                                    $"message=Request to host {hostOrIP} received response from address:{incomingEndPoint.Address}");
                        if (rawResponse != null)
                        {
                            break;
                        }
                    }
                    catch (SocketException exception)
                    {
                        // Only a timeout on a non-final attempt is retried, after sleeping
                        // attemptDelay; a timeout on the last attempt and every other socket error
                        // propagate to the caller.
                        if (exception.SocketErrorCode == SocketError.TimedOut && attempt < totalAttempts)
                        {
                            EapLog.EapNetworkLibLog.Debug($"message=Snmp request attempt {attempt} out of totalAttempts {totalAttempts} timed out in {udpClientTimeout}ms.");
                            Thread.Sleep(attemptDelay);
                        }
                        else if (exception.SocketErrorCode == SocketError.TimedOut)
                        {
                            EapLog.EapNetworkLibLog.Debug($"message=Snmp request attempt {attempt} out of totalAttempts {totalAttempts} timed out in {udpClientTimeout}ms.");
                            throw;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                return rawResponse;
            }
        }

        /// <summary>
        /// Calculates the receive timeout for an attempt; later attempts wait up to three times longer.
        /// </summary>
        /// <param name="timeout">The base timeout in milliseconds.</param>
        /// <param name="attempt">The attempt number, starting at 1.</param>
        /// <returns>The timeout in milliseconds for the attempt.</returns>
        private static int CalculateUdpTimeout(int timeout, int attempt)
        {
            // Attempt numbers below 1 are treated as 1 and above 3 as 3, so the multiplier stays
            // within 1 to 3.
            int multiplier = Math.Min(Math.Max(attempt, 1), 3);
            return GetBoundTimeout(timeout, multiplier);
        }

        private static int GetBoundTimeout(int timeout, int multiplier)
        {
            // timeout times multiplier is int arithmetic; a very large base timeout can overflow
            // before the cap applies.
            return Math.Min(timeout * multiplier, MaxUdpTimeout);
        }
    }

    /// <summary>
    ///  A wrapper class for UdpClient to support UDP communication.
    /// </summary>
    internal sealed class UdpClientWrapper : IDisposable
    {
        private readonly UdpClient internalClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="UdpClientWrapper"/> class.
        /// </summary>
        /// <param name="hostOrIP">The host or IP address to connect to.</param>
        public UdpClientWrapper(string hostOrIP)
        {
            // This constructor resolves the host and connects the socket, so a bad host name fails
            // here before any attempt.
            this.internalClient = new UdpClient(hostOrIP, AgentPort);
        }

        /// <summary>
        /// The agents' UDP port: 161, or the SNMP_PORT environment variable when it is set (as the WPP settings are
        /// taken from the environment), so a run can point at an agent on another port.
        /// </summary>
        private static int AgentPort
        {
            get
            {
                return int.TryParse(Environment.GetEnvironmentVariable("SNMP_PORT"), out int port) ? port : 161;
            }
        }

        /// <summary>
        /// Sends a datagram to the specified remote endpoint.
        /// </summary>
        /// <param name="data">The data to send.</param>
        /// <param name="length">The length of the data.</param>
        /// <returns>The number of bytes sent.</returns>
        public int Send(byte[] data, int length)
        {
            // Blocking is forced on each call so the send and the receive timeout behave
            // synchronously.
            this.internalClient.Client.Blocking = true;
            return this.internalClient.Send(data, length);
        }

        /// <summary>
        /// Receives a datagram from a remote host.
        /// </summary>
        /// <param name="remoteEndPoint">The remote endpoint from where to receive the datagram.</param>
        /// <returns>The received datagram.</returns>
        public byte[] Receive(ref IPEndPoint remoteEndPoint)
        {
            this.internalClient.Client.Blocking = true;
            return this.internalClient.Receive(ref remoteEndPoint);
        }

        /// <summary>
        /// Gets or sets the receive timeout period for the underlying UDP client socket.
        /// </summary>
        public int Timeout
        {
            get
            {
                // 500 is reported only when there is no underlying socket; it is never applied to
                // a socket.
                int timeout = 500;
                if (internalClient?.Client != null)
                {
                    timeout = this.internalClient.Client.ReceiveTimeout;
                }

                return timeout;
            }

            set
            {
                if (internalClient?.Client != null)
                {
                    this.internalClient.Client.ReceiveTimeout = value;
                }
            }
        }

        /// <summary>
        /// Disposes the underlying UdpClient instance.
        /// </summary>
        public void Dispose()
        {
            this.internalClient?.Dispose();
        }
    }
}
