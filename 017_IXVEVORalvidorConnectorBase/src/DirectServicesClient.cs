/*
 * Fetches JSON from a direct-services endpoint by appending a subpath to the base URI held in the
 * cloud proxy data and deserialising a successful response body into T. Each instance owns one
 * HttpClient, which it releases on Dispose.
 */
using IXVEVO.Ralvidor.Common.Diagnostic;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class DirectServicesClient : IDirectServicesClient, IDisposable
    {
        private readonly ICloudProxyData cloudProxyData;

        protected HttpClient HttpClient { get; set; }
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(DirectServicesClient));

        public DirectServicesClient(ICloudProxyData cloudProxyData)
        {
            HttpClient = new HttpClient();
            this.cloudProxyData = cloudProxyData;
        }

        #region IDirectServicesClient implementation

        /// <summary>
        /// The base URI is read on every call, so later changes to cloudProxyData apply. It is
        /// joined by plain concatenation, so the separator must come from one side. A non-success
        /// status or any exception is logged and returns default(T), the same result as a null
        /// body.
        /// </summary>
        public async Task<T> GetAsync<T>(string subpath)
        {
            var path = "";
            try
            {
                path = cloudProxyData.DirectServicesUri + subpath;
                var uri = new Uri(path);
                var result = await HttpClient.GetAsync(uri);
                if (result.IsSuccessStatusCode)
                {
                    var responsestr = await result.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(responsestr);
                }
                else
                {
                    tracer.InfoMsg("GetAsync failed to get data. {0}", null, path);
                }
            }
            catch (Exception exc)
            {
                tracer.ErrorMsg("GetAsync caught unexpected exception, {0}", exc, path);
            }
            return default(T);
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            // Clearing the reference makes a second Dispose a no-op; a GetAsync call after
            // disposal fails inside its try block and returns default(T).
            if(isDisposing && HttpClient != null)
            {
                HttpClient.Dispose();
                HttpClient = null;
            }
        }
        #endregion
    }
}
