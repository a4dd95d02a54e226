// Stand-in for Katana's OwinHttpListener: a System.Net.HttpListener server that hands each request
// to the app's middleware and writes the buffered response back. maxAccepts accept loops run at
// once and hand each request on without waiting for it (a held request, such as a SignalR long poll,
// keeps no loop), at most maxRequests requests are processed at once, and a request that finds more
// than the queue limit already waiting is answered 503.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Owin.Host.HttpListener
{
    public sealed class OwinHttpListener : IDisposable
    {
        private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        private Func<IOwinContext, Task> app;
        private int maxAccepts = 5 * Environment.ProcessorCount;
        private int maxRequests = int.MaxValue;
        private long queueLimit = long.MaxValue;
        private long waiting;
        private SemaphoreSlim requestSlots;

        public void GetRequestProcessingLimits(out int maxAccepts, out int maxRequests)
        {
            maxAccepts = this.maxAccepts;
            maxRequests = this.maxRequests;
        }

        public void SetRequestProcessingLimits(int maxAccepts, int maxRequests)
        {
            this.maxAccepts = maxAccepts;
            this.maxRequests = maxRequests;
        }

        public void SetRequestQueueLimit(long limit)
        {
            queueLimit = limit;
        }

        internal void Start(IEnumerable<string> urls, Func<IOwinContext, Task> app)
        {
            this.app = app;
            foreach (var url in urls)
            {
                listener.Prefixes.Add(url.EndsWith("/", StringComparison.Ordinal) ? url : url + "/");
            }
            requestSlots = new SemaphoreSlim(maxRequests);
            listener.Start();
            for (var i = 0; i < maxAccepts; i++)
            {
                Task.Run(AcceptLoop);
            }
        }

        private async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                System.Net.HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Process(context);
            }
        }

        private async Task Process(System.Net.HttpListenerContext listenerContext)
        {
            var response = listenerContext.Response;
            try
            {
                if (Interlocked.Increment(ref waiting) > queueLimit)
                {
                    Interlocked.Decrement(ref waiting);
                    response.StatusCode = 503;
                    response.Close();
                    return;
                }
                await requestSlots.WaitAsync().ConfigureAwait(false);
                Interlocked.Decrement(ref waiting);
                try
                {
                    var context = new OwinContext(ReadRequest(listenerContext.Request));
                    try
                    {
                        await app(context).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.TraceError(e.ToString());
                        context = new OwinContext(context.Request);
                        context.Response.StatusCode = 500;
                    }
                    WriteResponse(context, response);
                }
                finally
                {
                    requestSlots.Release();
                }
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        private static OwinRequest ReadRequest(System.Net.HttpListenerRequest request)
        {
            var result = new OwinRequest
            {
                Method = request.HttpMethod,
                Uri = request.Url,
                Path = Uri.UnescapeDataString(request.Url.AbsolutePath),
                Body = request.InputStream,
                RemoteIpAddress = request.RemoteEndPoint?.Address.ToString()
            };
            foreach (var name in request.Headers.AllKeys)
            {
                result.Headers[name] = request.Headers.GetValues(name);
            }
            return result;
        }

        private static void WriteResponse(IOwinContext context, System.Net.HttpListenerResponse response)
        {
            response.StatusCode = context.Response.StatusCode;
            if (context.Response.ReasonPhrase != null)
            {
                response.StatusDescription = context.Response.ReasonPhrase;
            }
            if (context.Response.ContentType != null)
            {
                response.ContentType = context.Response.ContentType;
            }
            foreach (var header in context.Response.Headers)
            {
                if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header.Key.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentType = string.Join(", ", header.Value);
                    continue;
                }
                foreach (var value in header.Value)
                {
                    response.AppendHeader(header.Key, value);
                }
            }
            var body = context.Response.Body;
            response.ContentLength64 = body.Length;
            if (body.Length > 0 && context.Request.Method != "HEAD")
            {
                body.Position = 0;
                body.CopyTo(response.OutputStream);
            }
            response.Close();
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }
    }
}
