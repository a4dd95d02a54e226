/*
 * Sends JSON requests to the address in the proxy data's JamServicesUri over one lazily built
 * HttpClient. Before every call it attaches Basic credentials derived from the connector's GUID
 * and authorization key. The post, patch and delete methods turn any thrown exception into a
 * locally built 500 response, while the get method turns failures and non-success statuses into
 * the type's default value. Disposing releases the shared client, and a later access to Client
 * builds and configures a new one.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class JamServicesClient : IJamServicesClient, IDisposable
    {
        private HttpClient client;
        public HttpClient Client
        {
            get
            {
                // The field is assigned before ConfigureClient runs, so the Client access inside
                // ConfigureClient returns this instance instead of re-entering this branch and
                // creating another.
                if (client == null)
                {
                    client = new HttpClient();
                    this.ConfigureClient();
                }

                return client;
            }

            // A client supplied by a derived class gets its base address overwritten from the
            // proxy data, just like a lazily created one.
            protected set
            {
                client = value;
                this.ConfigureClient();
            }
        }

        private readonly ICloudProxyData proxyData;

        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(MethodInfo.GetCurrentMethod().DeclaringType);

        public JamServicesClient(ICloudProxyData proxyData)
        {
            this.proxyData = proxyData;
        }

        public async Task<HttpResponseMessage> PostJsonAsync<T>(string subpath, T content)
        {
            try
            {
                // Credentials are recomputed from the proxy data on every request and written to
                // the shared default headers, so each call carries whatever key the proxy data
                // holds at that moment.
                this.SetAuth();
                tracer.InfoMsg("PostJsonAsync base uri={0}, path={1}", this.Client.BaseAddress.ToString(), subpath);
                return await this.Client.PostAsJsonAsync<T>(subpath, content);
            }
            catch (Exception e)
            {
                // Non-success statuses from the server are returned unchanged above; only
                // exceptions reach here and become a synthetic 500, so callers must check the
                // status either way.
                tracer.ErrorMsg("PostJsonAsync caught unexpected exception for base uri={0}, path={1}, message={2}", e, this.Client.BaseAddress, subpath, e.Message);
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }

        public async Task<HttpResponseMessage> PatchAsync(string subpath, string content)
        {
            try
            {
                this.SetAuth();
                UriBuilder builder = new UriBuilder(this.Client.BaseAddress)
                {
                    Path = subpath
                };
                tracer.InfoMsg("PatchAsync base uri={0}, path={1}", this.Client.BaseAddress.ToString(), subpath);
                HttpRequestMessage httpRequestMessage = new HttpRequestMessage
                {
                    Content = new StringContent(content, Encoding.UTF8, "application/json"),
                    RequestUri = builder.Uri,
                    Method = new HttpMethod("PATCH"),
                };
                return await this.Client.SendAsync(httpRequestMessage);
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("PatchAsync caught unexpected exception for base uri={0}, path={1}, message={2}", e, this.Client.BaseAddress, subpath, e.Message);
                return new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
        }

        public async Task<T> GetAsync<T>(string subpath)
        {
            try
            {
                this.SetAuth();
                HttpResponseMessage response = await this.Client.GetAsync(subpath);
                // A failure status yields default(T), the same value a JSON null body gives, so
                // callers cannot tell the two apart from the return value alone.
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(result);
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("GetAsync caught unexpected exception", e);
                return default(T);
            }
        }

        public async Task<HttpResponseMessage> DeleteAsync(string subpath)
        {
            try
            {
                this.SetAuth();
                HttpResponseMessage response = await this.Client.DeleteAsync(subpath);
                // A null response falls through to the same synthetic 500 used for exceptions.
                if (response != null)
                {
                    return response;
                }
            }
            catch (Exception e)
            {
                tracer.ErrorMsg("DeleteAsync caught unexpected exception", e);
            }
            return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }

        private void ConfigureClient()
        {
            String uri = this.proxyData.JamServicesUri;
            // Throws when the URI is null or empty, and the exception propagates out of the Client
            // access that triggered configuration.
            if (String.IsNullOrEmpty(uri))
            {
                tracer.ErrorMsg("Did not find base address for JamServicesUri={0}", uri);
                throw new ArgumentException("JamServicesUrl was not found");
            }

            this.Client.BaseAddress = new Uri(uri);
        }

        private void SetAuth()
        {
            if (this.proxyData.AuthorizationKey != null)
            {
                string authSchemeStr = AuthenticationSchemes.Basic.ToString();
                // The credential is the GUID, a colon and the Base64 form of the key, all
                // Base64-encoded again, so the key ends up encoded twice and the GUID once.
                String base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.proxyData.ConnectorGuid.ToString() + ":" + Convert.ToBase64String(proxyData.AuthorizationKey)));
                this.Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(authSchemeStr, base64String);
            }
            else
            {
                // Clearing the header when no key is present keeps a credential set by an earlier
                // call from being sent.
                this.Client.DefaultRequestHeaders.Authorization = null;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing && client != null)
            {
                client.Dispose();
                // Nulling the field lets a later Client access build a fresh client rather than
                // hand back the disposed one.
                client = null;
            }
        }
    }
}
