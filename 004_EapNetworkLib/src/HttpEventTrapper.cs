using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Linq;

namespace EapNetworkLib
{
    /// <summary>
    /// Singleton that receives events as HTTP requests through HttpListener. Every request is
    /// answered with 202 Accepted.
    /// </summary>
    public class HttpEventTrapper : EventTrapper
    {

        HttpListener listener;

        private static readonly HttpEventTrapper singletonInstance = new HttpEventTrapper();

        public static HttpEventTrapper Instance
        {
            get { return singletonInstance; }
        }
        private HttpEventTrapper()
        {
            listener = new HttpListener();
        }

        /// <summary>
        /// The finalizer calls the private Unregister, which stops the listener and signals
        /// shutdown.
        /// </summary>
        ~HttpEventTrapper()
        {
            Dispose(false);
            Unregister();
        }

        /// <summary>
        /// The callback only logs. Completion is detected through the async wait handle in
        /// GetEventInfo instead.
        /// </summary>
        private void ListenerCallback(IAsyncResult result)
        {
            // from the docs -- this is a way to signal the workerthread waiting on  
            //  the wait handle.  But shouldn't use it, because we don't want the main
            //  thread to be blocked by work thread, infinitely waiting for end get context.
            Log.Debug("HttpEventSink: Listener callback for asynchronous version");
        }
        public override EventInfo GetEventInfo()
        {
            var retVal = new EventInfo();

            Log.Debug("HttpEventSink: GetEventInfo - blocking on waiting for HTTP request");
            var result = listener.BeginGetContext(ListenerCallback, listener);
            // The request's wait handle is pushed on top of the trigger stack, so WaitAny checks
            // the shutdown trigger and every other trigger alongside it; it is popped after the wait.
            triggers.Push(result.AsyncWaitHandle);
            var handles = triggers.Cast<WaitHandle>().ToArray();

            var index = WaitHandle.WaitAny(handles);
            triggers.Pop();
            if (handles[index] == (object)shutdownTrigger)
            {
                Log.Debug("HttpEventSink: Shutdown request received");
                return null;
            }

            // Any index other than the shutdown trigger is taken as the request having completed.
            var context = listener.EndGetContext(result);
            try
            {
                retVal.Source = context.Request.RemoteEndPoint.Address;
                using (var inputs = new StreamReader(context.Request.InputStream))
                {
                    retVal.List.Add(ContentKey, inputs.ReadToEnd());
                }

                context.Response.StatusCode = (int)HttpStatusCode.Accepted;
                context.Response.StatusDescription = Enum.GetName(typeof(HttpStatusCode), HttpStatusCode.Accepted);
            }
            finally
            {
                // The response is always closed, even when reading the body throws, so the device
                // always gets a reply.
                context.Response?.OutputStream?.Close();
            }
            Log.DebugFormat("HttpEventSink: Acknowldeged event message from {0}", retVal.Source);
            Log.DebugFormat("HttpEventSink: Received request: {0}", retVal.List[ContentKey]);
            Log.DebugFormat("HttpEventSink: GetEventInfo - exiting");
            return retVal;
        }

        /// <summary>
        /// Adds the prefix and starts the listener before registering, so the listener is running
        /// when the work loop starts.
        /// </summary>
        public void Register(IPAddress host, EventNotify notify, string prefix)
        {
            Log.DebugFormat("HttpEventSink: Register {0} with {1}", host, prefix);
            listener.Prefixes.Add(prefix);
            listener.Start();
            Register(host, notify);
            Log.DebugFormat("HttpEventSink: Registeration complete");
        }

        /// <summary>
        /// Signals shutdown before stopping the listener so that a blocked GetEventInfo returns
        /// null.
        /// </summary>
        private void Unregister()
        {
            shutdownTrigger.Set();
            listener.Stop();
            listener.Prefixes.Clear();
            listener.Close();
            base.Unregister();
        }


    }
}
