using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{

    public static class TokenRequestTypeExtensions
    {
        public static string ToLower(this TokenRequestType value)
        {
            // Gives the lowercase enum name used as the request "kind", for example a value named
            // Device becomes "device".
            return value.ToString().ToLowerInvariant();
        }
    }

    public class DeviceTokenClient : IDeviceTokenClient
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("DeviceTokenClient", typeof(DeviceTokenClient));
        private readonly IJamServicesClient jamServicesClient;

        public DeviceTokenClient( IJamServicesClient jamServicesClient)
        {
            this.jamServicesClient = jamServicesClient;
        }

        /// <summary>
        /// Never throws. Any failure is returned as a response with InternalServerError and a null
        /// token.
        /// </summary>
        public async Task<DeviceTokenResponse> GetOAuthTokenAsync( string cloudId, TokenRequestType tokenRequestType )
        {
            string json = null;
            string statusCode = null;
            try
            {
                var tokenRequest = new TokenRequest() { CloudID = cloudId, Kind = tokenRequestType.ToLower() };

                HttpResponseMessage response = await jamServicesClient.PostJsonAsync("/internalapi/v1/token", tokenRequest);

                statusCode = response.StatusCode.ToString();

                TokenResponse tkd = null;

                if( response.IsSuccessStatusCode )
                {
                    json = await response.Content.ReadAsStringAsync();
                    // A success body that deserializes to null makes the next line throw, so the
                    // result becomes the InternalServerError response from the catch.
                    tkd = JsonConvert.DeserializeObject<TokenResponse>(json);
                    return new DeviceTokenResponse( response.StatusCode, tkd.AccessToken, tkd.Kind );
                }
                else if (response.StatusCode == HttpStatusCode.ServiceUnavailable && response.Content != null)
                {
                    json = await response.Content.ReadAsStringAsync();
                    Tracer.InfoMsg("Service Unavailable CloudId={0} Json={1}", null, cloudId, json);
                    WppDevicesStatusResponse wppDeviceStatus = JsonConvert.DeserializeObject<WppDevicesStatusResponse>(json);
                           
                    return new DeviceTokenResponse(response.StatusCode, null, null, wppDeviceStatus.LastSeenTime, wppDeviceStatus.ConnectionState);
                }
                else
                    Tracer.InfoMsg("Failed to get token CloudId={0} StatusCode={1}", null, cloudId, statusCode);

                 // no oauth token received.
                return new DeviceTokenResponse( response.StatusCode, null, null );
            }
            catch (Exception ex)
            {
                Tracer.ErrorMsg("DeviceTokenClient GetOAuthTokenAsync Error occurred CloudId={0} TokenRequestType={1} StatusCode={2} Json={3} msg={4}", ex,
                    cloudId, tokenRequestType.ToString(), statusCode ?? "null", json ?? "null", ex.Message );
                return new DeviceTokenResponse( HttpStatusCode.InternalServerError, null, null );
            }
         
        }
    }

    public class TokenRequest
    {
        /// <summary>
        /// JsonRequired makes deserialization fail when cloudID is absent; it has no effect when
        /// this object is only serialized.
        /// </summary>
        [JsonProperty("cloudID")]
        [JsonRequired]
        public string CloudID { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }
    }

    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }
    }

    public class DeviceTokenResponse
    {
        public DeviceTokenResponse(HttpStatusCode status, string token, string kind, DateTime deviceLastSeen, WppDeviceConnectionState deviceConnectionState)
        {
            Status = status;
            Token = token;
            Kind = kind;
            DeviceLastSeen = deviceLastSeen;
            DeviceConnectionState = deviceConnectionState;
        }

        public DeviceTokenResponse(HttpStatusCode status, string token, string kind, DateTime deviceLastSeen)
        {
            Status = status;
            Token = token;
            Kind = kind;
            DeviceLastSeen = deviceLastSeen;
        }

        public DeviceTokenResponse(HttpStatusCode status, string token, string kind)
        {
            Status = status;
            Token = token;
            Kind = kind;
        }

        public HttpStatusCode Status { get; private set; }
        public string Token { get; private set; }
        public string Kind { get; private set; }

        /// <summary>
        /// Only the four- and five-argument constructors set this, so it is null when a token or
        /// failure response is built with three arguments.
        /// </summary>
        public DateTime? DeviceLastSeen { get; private set; }
        public WppDeviceConnectionState DeviceConnectionState { get; private set; }
    }
}
