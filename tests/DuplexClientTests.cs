using System;
using System.IO;
using System.Reflection;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.DuplexClient;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.Practices.Prism.Events;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using Notifications = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// 028's duplex channel. It connects only for a registered instance and has no server here: the
    /// client's hub connection is made the way it is made before connecting, and a server call
    /// arrives on its hub proxy as the connection hands it over.
    /// </summary>
    public class DuplexClientTests : IDisposable
    {
        private const string RegistryPath = @"SOFTWARE\NORDAVOSCRATCHTESTS";

        public DuplexClientTests()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath + @"\CLIENT"))
            {
                key.SetValue("Registered", "N");
                key.SetValue("InstanceID", "instance-1");
                key.SetValue("Proxy", string.Empty);
            }
        }

        public void Dispose()
        {
            TestRegistry.DeleteKey(RegistryPath);
        }

        [Fact]
        public void ServerMessageOnTheHubIsPublishedAsHPMessage()
        {
            DuplexClient client = DuplexClient.DuplexClientInstance;
            Assert.Null(Connection(client));

            string received = null;
            Action<StringValuePayload> handler = payload => received = payload.StringValue;
            Notifications.NotificationManagerInstance.Subscribe(handler, ThreadOption.PublisherThread, true, payload => payload.StringPayloadEnum == StringValuePayloadEnum.HPMessage);
            try
            {
                HandOver(client, "<Command Name=\"HEARTBEAT\"/>");
                Assert.Equal("instanceid=instance-1", Connection(client).QueryString);
                Assert.Equal("<Command Name=\"HEARTBEAT\"/>", received);
            }
            finally
            {
                Notifications.NotificationManagerInstance.Unsubscribe(handler);
            }
        }

        /// <summary>The client's hub connection, or null while it has none.</summary>
        internal static HubConnection Connection(DuplexClient client)
        {
            return (HubConnection)typeof(DuplexClient).GetField("hubConnection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client);
        }

        /// <summary>
        /// A server call of SendMessage, handed over by the hub's proxy (the one the client subscribed on) of the
        /// client's connection, which is made first the way it is made before connecting when the client has none.
        /// </summary>
        internal static void HandOver(DuplexClient client, string message)
        {
            if (Connection(client) == null)
            {
                typeof(DuplexClient).GetMethod("CreateConnection", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, null);
            }

            ((HubProxy)Connection(client).CreateHubProxy("MgtSMCHub")).InvokeEvent("SendMessage", new JToken[] { message });
        }
    }
}
