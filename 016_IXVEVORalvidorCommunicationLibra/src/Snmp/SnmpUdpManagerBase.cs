using System;
using System.Globalization;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.CommunicationLibrary.Utility;
using NetToolWorks.Snmp;
using NetToolWorks.Snmp.Management;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    /// <summary>
    /// Defines an SNMP Udp manager.
    /// </summary>
    internal abstract class SnmpUdpManagerBase : ISnmpUdpManager, IDisposable
    {
        /// <summary>
        ///  The tracer object to use. 
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SnmpUdpManagerBase));

        /// <summary>
        /// The request id to use.
        /// </summary>
        protected int RequestId = 1;

        /// <summary>
        /// Gets the request ID.
        /// </summary>
        /// <value> The request ID.</value>
        public int RequestID
        {
            get
            {
                // Each read advances the counter, so reading the property twice uses up two IDs.
                // The increment is not atomic, so concurrent requests may share an ID, and the
                // counter wraps to negative after int.MaxValue.
                return RequestId++;
            }
        }

        /// <summary>
        /// Gets the given oid asynchronously.
        /// </summary>
        /// <param name="device">The device to do the get against.</param>
        /// <param name="oid">The oid to get.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>Returns a <see cref="Task"/> for awaiting.</returns>
        public async Task<SnmpVariableCollection> GetAsync(DeviceAddress device, string oid, int timeout)
        {
            GetPdu getRequest = new GetPdu();
            getRequest.RequestID = RequestID;
            // A get request carries Null-valued variables; only the OID matters in the outgoing
            // PDU.
            getRequest.Variables.Add(new SnmpNullVariable(oid));

            return await GetSnmpVariableCollectionAsync(device, getRequest, timeout);
        }

        /// <summary>
        /// Gets the given oids asynchronously.
        /// </summary>
        /// <param name="device">The device to do the get against.</param>
        /// <param name="oids">The oids to get.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>Returns a <see cref="Task"/> for awaiting.</returns>
        public async Task<SnmpVariableCollection> GetAsync(DeviceAddress device, string[] oids, int timeout)
        {
            GetPdu getRequest = new GetPdu();
            getRequest.RequestID = RequestID;

            // A null array throws here; an empty array sends a PDU with no variables.
            foreach (string oid in oids)
            {
                getRequest.Variables.Add(new SnmpNullVariable(oid));
            }

            return await GetSnmpVariableCollectionAsync(device, getRequest, timeout);
        }

        /// <summary>
        /// Gets the given oid's next oid asynchronously.
        /// </summary>
        /// <param name="device">The device to do the get against.</param>
        /// <param name="oid">The oid to get.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>Returns a <see cref="Task"/> for awaiting.</returns>
        public async Task<SnmpVariableCollection> GetNextAsync(DeviceAddress device, string oid, int timeout)
        {
            // Create GetNextPdu
            GetNextPdu pdu = new GetNextPdu();
            pdu.RequestID = RequestID;
            pdu.Variables.Add(new SnmpNullVariable(oid));

            return await GetSnmpVariableCollectionAsync(device, pdu, timeout);
        }

        /// <summary>
        /// Gets a SnmpVariableCollection for the given device and PDU asynchronously.
        /// </summary>
        /// <param name="device">The device to do the get against.</param>
        /// <param name="pdu">The pdu for the request.</param>
        /// <param name="timeout">The timeout in milliseconds.</param>
        /// <returns>An awaitable task.</returns>
        protected abstract Task<SnmpVariableCollection> GetSnmpVariableCollectionAsync(DeviceAddress device, CommonPduBase pdu, int timeout);

        /// <summary>
        /// Dispose of the UdpManager.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Executes a SNMP request and awaits the results.
        /// </summary>
        /// <param name="deviceHost">The target host to send the request to.</param>
        /// <param name="request">The request to send to the host.</param>
        /// <param name="udpClient">The Udp client to use for communication.</param>
        /// <param name="timeout">The timeout for the request.</param>
        /// <returns>An response wrapped in an awaitable task.</returns>
        public static async Task<byte[]> ExecuteSnmpRequestAsync(string deviceHost, byte[] request, IUdpClient udpClient, int timeout)
        {
            UdpReceiveResult received = new UdpReceiveResult();
            using (CancellationTokenSource tokenSource = new CancellationTokenSource())
            {
                CancellationToken token = tokenSource.Token;

                // Start task for sending and receiving a packet asynchronously
                    Task sendReceiveTask = Task.Run(async () =>
                    {
                        // Send packet
                        await udpClient.SendAsync(request, request.Length, deviceHost);

                        // Get response
                        UdpReceiveResult result = await udpClient.ReceiveAsync();
                        // The result is written back to a captured local, which is read only after
                        // this task is known to have finished first.
                        received = result;
                    }, token);

                // Create time-out task
                Task timeoutTask = Task.Delay(timeout, token);

                // Wait until one of the tasks finish
                if (await Task.WhenAny(sendReceiveTask, timeoutTask) != sendReceiveTask)
                {
                    // Request has timed-out so send a cancellation and throw an exception
                    tokenSource.Cancel();
                    // Retries are not performed here; one timeout ends the request.
                    throw new DeviceTimeoutException();
                }

                // Cancel task to avoid any memory leaks
                tokenSource.Cancel();

                // Propagate any send or receive failure to the caller
                await sendReceiveTask;
            }

            // Return result
            return received.Buffer;
        }

        /// <summary>
        /// Validates the PDU.
        /// </summary>
        /// <param name="pdu">The PDU.</param>
        /// <param name="snmp">The snmp variable.</param>
        /// <exception cref="SnmpManagementException"> throw an error if the PDU has an error status.</exception>
        protected static void ValidatePdu(CommonPduBase pdu, SnmpProtocolBase snmp)
        {
            // Only the status is checked; a v2c response that contains per-variable exception
            // values such as noSuchObject still passes.
            if (pdu.ErrorStatus != NetToolWorks.Snmp.SnmpErrorStatus.NoError)
            {
                throw new SnmpManagementException(
                  string.Format("{0} error at index {1}", pdu.ErrorStatus, pdu.ErrorIndex.ToString(CultureInfo.InvariantCulture)), snmp);
            }
        }
    }
}
