// Stands in for the management server of the console client, as a WCF BasicHttp host on
// 127.0.0.1 (NordaVoClientService and NordaVoFileTransferService). It answers only from what it
// was sent and given:
// - every heartbeat is kept (registration key, user, the NordaVoClientCookie it carried); the
//   command XML a test or a person gave (GiveCommands) goes out with the next heartbeat, once;
// - the version list given (GiveVersions, <NordavoVersions><NordavoVersion>...) goes out with
//   every heartbeat, in the same XML as the commands, until another is given;
// - command statuses, info/error notices and uploaded files are kept;
// - registration (RegisterClient, RegisterClientInstance, JAMRegisterClient) is recorded and
//   refused: the stand-in grants no registration;
// - the task configuration is the one given (GiveTaskConfig), or an empty one;
// - its duplex host (StartDuplex) serves the hub MgtSMCHub at /signalr: the client connected with an
//   instance id is kept, and so is what it sends (FromClient); SendMessage(instanceId, text) pushes
//   SendMessage(text) to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Linq;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
using Microsoft.AspNet.SignalR;
using Microsoft.Owin.Hosting;
using Owin;

namespace ManagementServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ManagementServer : IClientServiceContract, IFileTransferServiceContract, IDisposable
    {
        public const string ContractNamespace = "http://IXVEVO.NordaVo/ManagementConsole";

        public const string RefusalMessage = "Registration refused: this management server grants no registration.";

        private readonly object sync = new object();
        private readonly Queue<string> commands = new Queue<string>();
        private ServiceHost host;
        private IDisposable duplexHost;
        private TaskConfig taskConfig = new TaskConfig();
        private string versions = string.Empty;

        public ManagementServer(int port)
        {
            Port = port == 0 ? FreePort() : port;
            BaseAddress = "http://127.0.0.1:" + Port + "/";
            Heartbeats = new List<string[]>();
            CommandStatuses = new List<string[]>();
            Notifications = new List<string>();
            Registrations = new List<string>();
            Uploads = new List<string>();
            DuplexConnections = new ConcurrentDictionary<string, string>();
            DuplexMessages = new List<string[]>();
        }

        public event Action<string> Received;

        public int Port { get; private set; }

        public string BaseAddress { get; private set; }

        /// <summary>Each heartbeat: registration key, user id, NordaVoClientCookie header.</summary>
        public List<string[]> Heartbeats { get; private set; }

        /// <summary>Each status: command XML, results, user id.</summary>
        public List<string[]> CommandStatuses { get; private set; }

        public List<string> Notifications { get; private set; }

        /// <summary>The keys registration was asked for (all refused).</summary>
        public List<string> Registrations { get; private set; }

        /// <summary>Each upload: file name and the length received.</summary>
        public List<string> Uploads { get; private set; }

        /// <summary>The base address of the duplex host (the client's DuplexUrl; SignalR serves /signalr below it).</summary>
        public string DuplexAddress { get; private set; }

        /// <summary>The duplex connections open now: instance id, connection id.</summary>
        public ConcurrentDictionary<string, string> DuplexConnections { get; private set; }

        /// <summary>Each FromClient call: instance id, message.</summary>
        public List<string[]> DuplexMessages { get; private set; }

        public void Start()
        {
            host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IClientServiceContract), new BasicHttpBinding { MaxReceivedMessageSize = 4194304 }, BaseAddress + "NordaVoClientService");
            host.AddServiceEndpoint(typeof(IFileTransferServiceContract), new BasicHttpBinding { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = 67108864 }, BaseAddress + "NordaVoFileTransferService");
            host.Open();
        }

        /// <summary>Serves the hub MgtSMCHub on the port given (0: a free one), one duplex host per process.</summary>
        public void StartDuplex(int port)
        {
            MgtSMCHub.Server = this;
            DuplexAddress = "http://127.0.0.1:" + (port == 0 ? FreePort() : port) + "/";
            var options = new StartOptions();
            options.Urls.Add(DuplexAddress);
            duplexHost = WebApp.Start(options, app => app.MapSignalR());
        }

        /// <summary>Pushes SendMessage(text) to the client connected with the instance id; false when none is.</summary>
        public bool SendMessage(string instanceId, string text)
        {
            string connectionId;
            if (!DuplexConnections.TryGetValue(instanceId, out connectionId))
            {
                return false;
            }

            GlobalHost.ConnectionManager.GetHubContext<MgtSMCHub>().Clients.Client(connectionId).SendMessage(text);
            Tell("SendMessage to " + instanceId);
            return true;
        }

        public void Dispose()
        {
            duplexHost?.Dispose();
            if (host != null)
            {
                try
                {
                    host.Close(TimeSpan.FromSeconds(5));
                }
                catch (Exception)
                {
                    host.Abort();
                }

                host = null;
            }
        }

        /// <summary>Command XML (&lt;NordaVoCommandQueue&gt;&lt;Commands&gt;&lt;Command .../&gt;) handed out with the next heartbeat.</summary>
        public void GiveCommands(string commandXml)
        {
            lock (sync)
            {
                commands.Enqueue(commandXml);
            }
        }

        /// <summary>The version list (&lt;NordavoVersions&gt;&lt;NordavoVersion&gt;...) announced with every heartbeat from now on.</summary>
        public void GiveVersions(string versionXml)
        {
            lock (sync)
            {
                versions = versionXml ?? string.Empty;
            }
        }

        public void GiveTaskConfig(TaskConfig config)
        {
            lock (sync)
            {
                taskConfig = config;
            }
        }

        public HeartbeatResponse Heartbeat(HeartbeatRequest request)
        {
            string commandXml = string.Empty;
            lock (sync)
            {
                Heartbeats.Add(new[] { request.registrationKey, request.userid, Cookie() });
                if (commands.Count > 0)
                {
                    commandXml = commands.Dequeue();
                }

                if (versions.Length > 0)
                {
                    commandXml = new XElement("HeartbeatResponse", commandXml.Length > 0 ? XElement.Parse(commandXml) : null, XElement.Parse(versions)).ToString(SaveOptions.DisableFormatting);
                }
            }

            Tell("Heartbeat from " + request.userid + (commandXml.Length > 0 ? ", commands sent" : string.Empty));
            return new HeartbeatResponse(0, commandXml, request.heartBeatStatus);
        }

        public TaskConfig GetTaskConfig(string registrationKey, ClientHostServer clientHostServerInstance, JAMConfigNodeInfo[] jamconfigInfo, DiscoveryConfigInfo discoveryconfigInfo)
        {
            Tell("GetTaskConfig");
            lock (sync)
            {
                return taskConfig;
            }
        }

        public RegistrationStatus RegisterClient(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid)
        {
            return Refuse(registrationKey);
        }

        public RegistrationStatus RegisterClientInstance(ClientRegistrationInfo clientRegistrationInfo, string userid)
        {
            return Refuse(clientRegistrationInfo == null ? string.Empty : clientRegistrationInfo.RegistrationKey);
        }

        public bool JAMRegisterClient(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID)
        {
            Refuse(jamregistrationKey);
            return false;
        }

        public void NotifyInfoOrError(TaskInfoContract taskInfoContract, string userid)
        {
            lock (sync)
            {
                Notifications.Add(taskInfoContract == null ? string.Empty : taskInfoContract.Message);
            }

            Tell("NotifyInfoOrError");
        }

        public void UpdateCommandStatus(string commandXML, string commandResults, string userid)
        {
            lock (sync)
            {
                CommandStatuses.Add(new[] { commandXML, commandResults, userid });
            }

            Tell("UpdateCommandStatus " + commandXML);
        }

        public string GetJAMRegistrationKeyforClient(int customerId)
        {
            Tell("GetJAMRegistrationKeyforClient");
            return string.Empty;
        }

        public UploadFileResponse UploadFile(RemoteFileInfo request)
        {
            long length = 0;
            using (Stream stream = request.FileByteStream)
            {
                byte[] buffer = new byte[8192];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    length += read;
                }
            }

            lock (sync)
            {
                Uploads.Add(request.FileName + ":" + length);
            }

            Tell("UploadFile " + request.FileName);
            return new UploadFileResponse();
        }

        internal void DuplexConnected(string instanceId, string connectionId)
        {
            DuplexConnections[instanceId ?? string.Empty] = connectionId;
            Tell("Duplex connection from " + instanceId);
        }

        internal void DuplexDisconnected(string connectionId)
        {
            string instanceId = DuplexConnections.FirstOrDefault(c => c.Value == connectionId).Key;
            if (instanceId != null && DuplexConnections.TryRemove(instanceId, out connectionId))
            {
                Tell("Duplex connection of " + instanceId + " closed");
            }
        }

        internal void FromClient(string instanceId, string message)
        {
            lock (sync)
            {
                DuplexMessages.Add(new[] { instanceId, message });
            }

            Tell("FromClient " + instanceId + ": " + message);
        }

        private RegistrationStatus Refuse(string registrationKey)
        {
            lock (sync)
            {
                Registrations.Add(registrationKey ?? string.Empty);
            }

            Tell("Registration refused for key '" + registrationKey + "'");
            return new RegistrationStatus { IsRegistered = false, Message = RefusalMessage };
        }

        private static string Cookie()
        {
            object property;
            if (OperationContext.Current != null && OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property))
            {
                return ((HttpRequestMessageProperty)property).Headers[HttpResponseHeader.SetCookie] ?? string.Empty;
            }

            return string.Empty;
        }

        private void Tell(string what)
        {
            Received?.Invoke(what);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
