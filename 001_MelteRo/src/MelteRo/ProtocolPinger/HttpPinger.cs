using System;
using System.Net;
using System.Net.Http;
using EapNetworkLib;

namespace MelteRo.ProtocolPinger
{
    class HttpPinger : IProtocolPinger
    {
        public bool Ping(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            // A new client is made and disposed on every ping, with a 10 second limit, and the
            // call blocks on the result.
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromSeconds(10);
                try
                {
                    HttpResponseMessage response = httpClient.GetAsync($"http://{address}").GetAwaiter().GetResult();
                    // Even 404 or 500 returns true, because any status other than the three
                    // gateway or proxy ones proves a server answered.
                    return null != response ? AddressRespondedAtAll(response.StatusCode) : false;
                }
                catch (HttpRequestException e)
                {
                    if (AddressRespondedAtAll(e))
                    {
                        return true;
                    }
                    TraceWarning(address, e);
                    return false;
                }
                catch (Exception e)
                {
                    TraceWarning(address, e);
                    return false;
                }
            }
        }

        private static bool AddressRespondedAtAll(HttpStatusCode statusCode)
        {
            switch (statusCode)
            {
                case HttpStatusCode.BadGateway:
                case HttpStatusCode.GatewayTimeout:
                case HttpStatusCode.ProxyAuthenticationRequired:
                    return false;
            }
            return true;
        }

        private static bool AddressRespondedAtAll(HttpRequestException e)
        {
            WebException webException = e.InnerException as WebException;

            if (null == webException)
            {
                // Without an inner WebException the failure is treated as no answer.
                return false;
            }
            // A protocol error means an HTTP response came back, so its status code decides the
            // result the same way as for a normal response.
            if (webException.Status == WebExceptionStatus.ProtocolError)
            {
                HttpWebResponse webResponse = (HttpWebResponse)webException.Response;
                return null != webResponse ? AddressRespondedAtAll(webResponse.StatusCode) : false;
            }
            // Any other WebException status counts as an answer; only these five states mean the
            // host did not respond.
            return (webException.Status != WebExceptionStatus.Timeout
                    && webException.Status != WebExceptionStatus.NameResolutionFailure
                    && webException.Status != WebExceptionStatus.ProxyNameResolutionFailure
                    && webException.Status != WebExceptionStatus.ConnectFailure
                    && webException.Status != WebExceptionStatus.UnknownError);
        }

        private static void TraceWarning(string address, Exception e)
        {
            EapLog.MelteRoraryLog.Warn("src=Pinger method=TryHttpPing address=" + address + " exception=" + e.GetType() + " exceptionMessage" + e.Message);
        }
    }
}
