// Stand-in for SignalR's long polling transport and message bus, for one network connection: the hub messages
// sent to it wait until a poll takes them; a poll is held until one comes, a newer poll of the connection comes or
// the hold time runs out. While no poll is under way for GlobalHost.Configuration.DisconnectTimeout, the
// connection is disconnected (OnDisconnected(false)).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Transports
{
    internal sealed class LongPollingConnection
    {
        private readonly object sync = new object();
        private readonly List<JToken> messages = new List<JToken>();
        private readonly Timer disconnectTimer;
        private TaskCompletionSource<bool> waiting = new TaskCompletionSource<bool>();
        private long messageId;
        private int polls;
        private bool closed;

        public LongPollingConnection(string id, IList<Type> hubTypes, NameValueCollection queryString)
        {
            Id = id;
            HubTypes = hubTypes;
            QueryString = queryString;
            disconnectTimer = new Timer(state =>
            {
                try
                {
                    HubConnections.Disconnect(this, false);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceError(e.ToString());
                }
            }, null, GlobalHost.Configuration.DisconnectTimeout, Timeout.InfiniteTimeSpan);
        }

        public string Id { get; }

        public IList<Type> HubTypes { get; }

        /// <summary>The query string the connection was opened with.</summary>
        public NameValueCollection QueryString { get; }

        public void Send(JToken message)
        {
            lock (sync)
            {
                messages.Add(message);
                messageId++;
                waiting.TrySetResult(true);
            }
        }

        /// <summary>The messages sent since the last poll, as a persistent response {"C","M"}.</summary>
        public async Task<JObject> Poll(TimeSpan hold)
        {
            Task ready;
            lock (sync)
            {
                polls++;
                disconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                waiting.TrySetResult(false);
                waiting = new TaskCompletionSource<bool>();
                ready = messages.Count > 0 || closed ? Task.FromResult(true) : waiting.Task;
            }
            await Task.WhenAny(ready, Task.Delay(hold)).ConfigureAwait(false);
            lock (sync)
            {
                var response = new JObject { ["C"] = messageId.ToString(), ["M"] = new JArray(messages) };
                messages.Clear();
                if (--polls == 0 && !closed)
                {
                    disconnectTimer.Change(GlobalHost.Configuration.DisconnectTimeout, Timeout.InfiniteTimeSpan);
                }
                return response;
            }
        }

        /// <summary>Ends a poll under way and the disconnect timer.</summary>
        public void Close()
        {
            lock (sync)
            {
                closed = true;
                disconnectTimer.Dispose();
                waiting.TrySetResult(false);
            }
        }
    }
}
