/*
 * Turns typed calls into JSON requests over an IHttpCaller and turns the response text back into
 * objects. Each public method picks a verb and serializes any body through ConvertContent, then
 * hands off to the private CallAsync. CallAsync adds actions that set the JSON Accept and
 * Content-Type headers and picks which IHttpCaller overload to use. ExtractResult deserializes
 * ResponseString with the same serializer settings used for request bodies. Deserialization
 * failures are returned inside the result, not thrown.
 */
namespace IXVEVO.Ralvidor.Common.HttpClient.Clients
{
    using Credentials;
    using Exceptions;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;

    public class JsonHttpClient : IHttpClient, ICredHttpClient<ICredentials>
    {
        private const string applicationJson = "application/json";

        /// <summary>
        /// Used to deserialize responses; the formatter below shares this same instance for request
        /// bodies.
        /// </summary>
        private readonly JsonSerializerSettings serializerSettings;
        private readonly JsonMediaTypeFormatter jsonFormatter;
        private readonly IHttpCaller baseClient;

        public JsonHttpClient(
            IHttpCaller internalClient,
            JsonSerializerSettings serializerSettings)
        {
            if (internalClient == null)
            {
                throw new ArgumentNullException("internalClient");
            }

            if (serializerSettings == null)
            {
                throw new ArgumentNullException("serializerSettings");
            }

            this.baseClient = internalClient;
            this.serializerSettings = serializerSettings;
            this.jsonFormatter = new JsonMediaTypeFormatter { SerializerSettings = serializerSettings };
        }

        public Task<DeserializedHttpResult<TResult>> GetAsync<TResult>(
            Destination destination,
            CancellationToken cancellationToken)
        {
            // With useCredentials false, the caller's overload without credentials is used, so
            // BaseHttpClient applies its own default credentials.
            return this.CallAsync<TResult>(HttpMethod.Get, destination, null, null, false, cancellationToken);
        }

        public Task<DeserializedHttpResult<TResult>> GetAsync<TResult>(
            Destination destination,
            ICredentials credentials,
            CancellationToken cancellationToken)
        {
            // With useCredentials true, the credentials given here replace the caller's defaults
            // even when they are null, and null then means no authentication at all.
            return this.CallAsync<TResult>(HttpMethod.Get, destination, credentials, null, true, cancellationToken);
        }

        public async Task<DeserializedHttpResult<TResult>> PutAsync<TResult>(
            Destination destination,
            object content,
            CancellationToken cancellationToken)
        {
            // The body is disposed only after the awaited call finishes, because the await sits
            // inside the using block.
            using (HttpContent wrappedContent = this.ConvertContent(content))
            {
                return await this.CallAsync<TResult>(HttpMethod.Put, destination, null, wrappedContent, false, cancellationToken);
            }
        }

        public async Task<DeserializedHttpResult<TResult>> PutAsync<TResult>(
            Destination destination,
            ICredentials credentials,
            object content,
            CancellationToken cancellationToken)
        {
            using (HttpContent wrappedContent = this.ConvertContent(content))
            {
                return await this.CallAsync<TResult>(HttpMethod.Put, destination, credentials, wrappedContent, true, cancellationToken);
            }
        }

        public async Task<DeserializedHttpResult<TResult>> PostAsync<TResult>(
            Destination destination,
            object content,
            CancellationToken cancellationToken)
        {
            using (HttpContent wrappedContent = this.ConvertContent(content))
            {
                return await this.CallAsync<TResult>(HttpMethod.Post, destination, null, wrappedContent, false, cancellationToken);
            }
        }

        public async Task<DeserializedHttpResult<TResult>> PostAsync<TResult>(
            Destination destination,
            ICredentials credentials,
            object content,
            CancellationToken cancellationToken)
        {
            using (HttpContent wrappedContent = this.ConvertContent(content))
            {
                return await this.CallAsync<TResult>(HttpMethod.Post, destination, credentials, wrappedContent, true, cancellationToken);
            }
        }

        public Task<DeserializedHttpResult<TResult>> DeleteAsync<TResult>(
            Destination destination, 
            CancellationToken cancellationToken)
        {
            return this.CallAsync<TResult>(HttpMethod.Delete, destination, null, null, false, cancellationToken);
        }

        public Task<DeserializedHttpResult<TResult>> DeleteAsync<TResult>(
                Destination destination,
                ICredentials credentials,
                CancellationToken cancellationToken)
        {
            return this.CallAsync<TResult>(HttpMethod.Delete, destination, credentials, null, true, cancellationToken);
        }

        private async Task<DeserializedHttpResult<TResult>> CallAsync<TResult>(
            HttpMethod method,
            Destination destination,
            ICredentials credentials,
            HttpContent content,
            bool useCredentials,
            CancellationToken cancellationToken)
        {
            // The JSON Accept value is added to every request by a request action, which runs
            // after the caller's header actions, so it is appended to any Accept values those
            // actions set.
            var addMods = new List<Action<HttpRequestMessage>>()
                {
                    r => 
                    { 
                        r.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(applicationJson));
                    }
                };

            if (content != null)
            {
                // Replaces the content type that ObjectContent set with a bare application/json.
                // It is added only when a body exists because it writes to r.Content.
                addMods.Add(r =>
                        {
                            r.Content.Headers.ContentType = new MediaTypeHeaderValue(applicationJson);
                        });
            }

            // WebException will be stored in HttpResult object.
            var result = useCredentials
                    ? await this.baseClient.CallAsync(method, destination, credentials, content, cancellationToken, addMods.ToArray())
                    : await this.baseClient.CallAsync(method, destination, content, cancellationToken, addMods.ToArray());
            // Deserialization runs even when the call itself failed.
            return this.ExtractResult<TResult>(result);
        }

        /// <summary> Converts the content to json content.</summary>
        /// <param name="content">The content.</param>
        /// <returns>Wrapped in an HttpContent.</returns>
        private HttpContent ConvertContent(object content)
        {
            // Content that is already an HttpContent is refused, so every body goes through the
            // JSON formatter.
            if (content is HttpContent)
            {
                throw new ArgumentException("Content should not already be prepared for sending.", "content");
            }

            // A null body is declared as type object so ObjectContent still gets a type; otherwise
            // the object's runtime type is declared.
            return new ObjectContent(content == null ? typeof(object) : content.GetType(), content, jsonFormatter, applicationJson);
        }

        /// <summary>
        /// Deserialize the JSON content into the expected type. Wrap any error that occurs.
        /// </summary>
        private DeserializedHttpResult<TResult> ExtractResult<TResult>(HttpResult httpResult)
        {
            try
            {
                // Null or empty response text gives default(TResult) without parsing, e.g. null
                // for a class or 0 for int.
                TResult responseContent = string.IsNullOrEmpty(httpResult.ResponseString)
                        ? default(TResult) : JsonConvert.DeserializeObject<TResult>(httpResult.ResponseString, this.serializerSettings);
                return new DeserializedHttpResult<TResult>(responseContent, httpResult);
            }
            catch (Exception ex)
            {
                // A parse error becomes the result's exception, and the raw HttpResult is kept
                // alongside it.
                return new DeserializedHttpResult<TResult>(ex, httpResult);
            }
        }
    }
}
