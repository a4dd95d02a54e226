using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using System.Diagnostics.CodeAnalysis;
using IXVEVO.Ralvidor.Connector.Ext.Discovery;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.DeviceComm;
using IXVEVO.Ralvidor.Connector.Ext.Web;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceAnnouncementListener
{
    /// <summary>
    /// Listens for device announcements, replies to each one, and starts discovery for devices not
    /// yet cached. Listening follows the EnableDeviceAnnouncement setting.
    /// </summary>
    public class DeviceListenerModule : IConnectorModule, IDisposable, IEventListener
    {
        private readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceListenerModule", typeof(DeviceListenerModule));

        private readonly IDiscoveryManager discovery;
        private readonly ITcpListener listener;
        private readonly IDeviceCache cache;
        private readonly IPacketReader reader;
        private readonly ICloudProxyData cloudProxyData;
        public bool IsListening { get; set; }
        public DeviceListenerModule(IDiscoveryManager discovery, IDeviceCache cache, ITcpListener listener, IPacketReader reader, ICloudProxyData cloudProxyData)
        {
            Guard.ArgumentNotNull(discovery, nameof(discovery));
            this.discovery = discovery;
            Guard.ArgumentNotNull(listener, nameof(listener));
            this.listener = listener;
            Guard.ArgumentNotNull(cache, nameof(cache));
            this.cache = cache;
            Guard.ArgumentNotNull(reader, nameof(reader));
            this.reader = reader;
            Guard.ArgumentNotNull(cloudProxyData, nameof(cloudProxyData));
            this.cloudProxyData = cloudProxyData;
            this.IsListening = false;
        }

        public ConnectorModuleStatus Status { get; set; }

        #region Initialization and registration

        public Task StartAsync()
        {
            try
            {
                this.Status = ConnectorModuleStatus.Initializing;
                this.IsListening = false;
                // Only changes to the EnableDeviceAnnouncement config item reach OnEvent.
                EventFilter filter = EventFilter.Equals("name", "EnableDeviceAnnouncement");
                ConnectorContext.EventRouter.SubscribeEvent(this, typeof(ConfigItemChangedEvent), filter);
                if (this.cloudProxyData.EnableDeviceAnnouncement)
                {
                    if (this.listener != null)
                    {
                        // StartListening loops until the module stops, so the returned task
                        // completes only when listening ends. The continuation drops any result.
                        return StartListening()
                        .ContinueWith(t =>
                        {
                            return;
                        });
                    }
                }
                return Task.FromResult(0);
            }
            catch (Exception ex)
            {
                Tracer.InfoMsg($"devicelistener Exception occurred in start : " + ex);
                throw;
            }

        }

        /// <summary>
        /// Handles config changes from the event bus to enable and disable device listening
        /// </summary>
        /// <param name="ralvidorEvent"></param>
        /// <returns></returns>

        public async void OnEvent(RalvidorEvent ralvidorEvent)
        {
            Guard.ArgumentNotNull(ralvidorEvent, nameof(ralvidorEvent));
            this.Tracer.InfoMsg("Connector.OnEvent called");

            ConfigItemChangedEvent configItemChangedEvent = ralvidorEvent as ConfigItemChangedEvent;
            
            // if the config is changed to disable device announcement then stop the listener
            // otherwise restart the listener
            if (configItemChangedEvent?.Value == "False")
            {
                if (this.listener != null)
                {
                    this.IsListening = false;
                    this.listener.StopListener();
                }
            }
            else if (this.listener != null)
            {
                // The listener is stopped before it is restarted, so Start is never called on one
                // already running; a pending accept ends with ObjectDisposedException.
                this.listener.StopListener();
                await this.StartListening();
            }

        }
        private async Task StartListening()
        {
            try
            {
                // Set before the loop starts, so OnEvent's false value or Stop/Dispose changing
                // Status is what ends the loop.
                this.IsListening = true;
                this.listener.Start();
                this.Tracer.InfoMsg("Device listener started listening");
                this.Status = ConnectorModuleStatus.Running;

                // Connections are handled one at a time: the next accept waits until the current
                // client's work finishes.
                while (this.Status != ConnectorModuleStatus.Off && this.Status != ConnectorModuleStatus.Shutdown && this.IsListening == true)
                {
                    await this.Listen();
                }

            }
            catch (Exception ex)
            {
                this.Tracer.InfoMsg($"devicelistener Exception occurred in startlistening : " + ex);
            }
        }

        /// <summary>
        /// Listen for a connection, creating a new thread to do the work and handling cleanup in the new task.
        /// </summary>
        /// <returns></returns>
        public async Task Listen()
        {
            // a variable to hold the client IP to be logged by the exception handlers
            // if the exception occurs before the client IP can be determined, then the 
            // message is handled without discerning the IP of the client
            // gets instantiated here because it won't be in scope for an exception handler later
            IPAddress addressToLog = null;
            try
            {
                if (this.listener != null && this.IsListening == true)
                {
                    // get a client
                    using (var client = await this.listener.AcceptTcpClientAsync())
                    {
                        addressToLog = this.reader.GetClientIP(client);
                        // The setting is checked per connection. When it is off, the client is
                        // accepted and then closed without a reply.
                        if (this.cloudProxyData.EnableDeviceAnnouncement)
                        {
                            // Awaited inside the using block, so the client is disposed only after
                            // Work has written the response.
                            await DoWork(client);
                        }
                    }
                }
            }
            // this occurs when the listener is stopped, as the StopListener() function calls Close() on the
            // TcpListener, which throws this exception
            catch (ObjectDisposedException)
            {
                Tracer.InfoMsg("No longer awaiting client");
            }
            // this occurs on attempted mutual authentication - i.e. when the client expects the server to respond
            // with a certificate for authentication
            catch (AuthenticationException)
            {
                if (addressToLog != null)
                {
                    Tracer.InfoMsg($"Authentication exception on IP {addressToLog}: Mutual Authentication is not yet supported - ensure that Mutual Authentication is not selected on device");
                }
                else
                {
                    Tracer.InfoMsg($"Authentication exception: Mutual Authentication is not yet supported - ensure that Mutual Authentication is not selected on device");
                }
            }
            // this occurs on incomplete packets sent or interrupted connections
            catch (IOException)
            {
                if (addressToLog != null)
                {
                    Tracer.InfoMsg($"Error communicating with IP {addressToLog} - client recieved may not be a valid device packet");
                }
                else
                {
                    Tracer.InfoMsg($"A communication error occurred - may have recieved a client that is not a valid device packet");
                }
            }
            catch (SocketException socketException)
            {
                if (addressToLog != null)
                {
                    Tracer.InfoMsg($"address={addressToLog}, msg=Communcation failure accepting TCP connection, detail={socketException.Message}");
                    // Returns early only to skip the second log line; both paths end the same way.
                    return;
                }
                Tracer.InfoMsg($"msg=Communcation failure accepting TCP connection, detail=" + socketException.Message);
            }
            catch (Exception ex)
            {
                if (addressToLog != null)
                {
                    Tracer.InfoMsg("devicelistener Exception occurred on IP " + addressToLog + " : " + ex);
                }
                else
                {
                    Tracer.InfoMsg("devicelistener Exception occurred : " + ex);
                }
            }
        }

        /// <summary>
        /// Start the task to complete the work upon recieving a valid connection
        /// </summary>
        /// <returns>A task that does the recieving, processing, and writing and closing the response connection</returns>
        private Task DoWork(TcpClient client)
        {
            return  Task.Run(() =>
            {
                this.Work(client);
            });
        }

        /// <summary>
        /// Encompasses the logic to process a recieved device packet and write the response
        /// </summary>
        private void Work(TcpClient client)
        {
            SslStream stream;

            // The reader supplies the SSL stream, and the same stream must carry the reply written
            // at the end.
            DevicePacket packet = this.reader.ReadPacket(client, out stream);

            string deviceInfo = GetDeviceInfo(packet);

            // Invalid packets are still answered, with a negative response, so the device is not
            // left waiting.
            if (packet.ValidPacket)
            {
                Tracer.DebugMsg($"src=DeviceAnnouncement, {deviceInfo}, msg=Received valid packet.");
                // Parse throws FormatException if a packet is marked valid but its address text is
                // malformed. That exception goes up to Listen's general handler, and no response
                // is written.
                IPAddress ip = IPAddress.Parse(packet.IpAddress);

                // Only start discovery if it doesn't already exist
                if (!AlreadyExists(packet, ip))
                {
                    StartDeviceDiscovery(ip);
                }
            }
            else
            {
                Tracer.InfoMsg($"src=DeviceAnnouncement, {deviceInfo}, msg=Received invalid packet.");
            }

            this.reader.WriteResponse(stream, packet.ValidPacket);
        }

        /// <summary>
        /// Creates a string for logging the device info
        /// </summary>
        private static string GetDeviceInfo(DevicePacket packet)
        {
            // Shows null fields as "{null}" so the log line keeps a fixed layout.
            string addr = $"address={packet.IpAddress ?? "{null}"}";
            string model = $"model={packet.ProductName ?? "{null}"}";
            string serial = $"serial_number={packet.DeviceSerialNumber ?? "{null}"}";
            return $"{addr}, {model}, {serial}";
        }

        [ExcludeFromCodeCoverage]
        private void StartDeviceDiscovery(IPAddress ip)
        {

            DiscoverySettingsValidator.ValidateDiscoveryType(DiscoveryType.Specified);

            // initialize request
            DiscoveryRequest request = discovery.InitializeLocalDiscoveryRequest();

            // set up the IPRange the device that can be used to start discovery
            List<IPAddressRange> ranges = new List<IPAddressRange>();
            // A single-address range: start and end are both the announced IP.
            var range = new IPAddressRange();
            range.StartAddress = ip.ToString();
            range.EndAddress = ip.ToString();
            ranges.Add(range);

            // Validate and set ipranges in request

            request.Ranges = DiscoverySettingsValidator.ValidateIPRanges(ranges);

            // start discovery
            discovery.Start(request);
            Tracer.InfoMsg ("Discovery started on the following device ip: " + ip);
        }

        /// <summary>
        /// Prevents discovery runs if discovery has already been run on the device
        /// </summary>
        /// <returns></returns>
        private bool AlreadyExists(DevicePacket packet, IPAddress ip)
        {
            var devices = this.cache.GetDevices();

            foreach (var device in devices)
            {
                if (device.Addressing != null && device.DeviceIdentity != null)
                {
                    if (device.Addressing.IPAddress != null || device.Addressing.IPv6Address != null)
                    {
                        if (device.DeviceIdentity.ModelName != null && device.DeviceIdentity.SerialNumber != null)
                        {
                            // Compares text, so different spellings of the same IPv6 address are
                            // not treated as equal.
                            bool ipv4MatchResult = device.Addressing.IPAddress != null && device.Addressing.IPAddress.Equals(ip.ToString());
                            bool ipv6MatchResult = device.Addressing.IPv6Address != null && device.Addressing.IPv6Address.Equals(ip.ToString());

                            if ((ipv4MatchResult || ipv6MatchResult) &&
                                CommunicationHelper.CompareModelNames(device.DeviceIdentity.ModelName, device.MakeAndModelName, packet.ProductName) &&
                                device.DeviceIdentity.SerialNumber.Equals(packet.DeviceSerialNumber, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region Shutdown

        /// <summary>
        /// Stop the module, listening is stopped
        /// </summary>
        public void Stop()
        {
            Guard.ArgumentNotNull(discovery, nameof(discovery));
            // Discovery is stopped before the listener, so a connection still in flight cannot
            // start a new discovery afterwards.
            discovery.StopAllDiscoveriesForever();
            Guard.ArgumentNotNull(listener, nameof(listener));
            listener.StopListener();
            this.Status = ConnectorModuleStatus.Shutdown;
            Tracer.InfoMsg("Device Listener stopping");
        }


        /// <summary>
        /// Shut down the module
        /// </summary>
        public void Dispose()
        {
            // Set before cleanup so a running StartListening loop ends after its current accept.
            this.Status = ConnectorModuleStatus.Off;

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            this.listener?.StopListener();
            this.discovery?.Dispose();
        }

        #endregion
    }
}
