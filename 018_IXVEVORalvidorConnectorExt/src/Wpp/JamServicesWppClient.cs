namespace IXVEVO.Ralvidor.Connector.Ext.Wpp
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base;

    using Newtonsoft.Json;

    /// <summary>
    /// Jam Services Web Proxy Print interface.
    /// </summary>
    public class JamServicesWppClient : IJamServicesWppClient
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(
            "JamServicesWppClient", typeof(JamServicesWppClient));

        /// <summary>
        /// The jam services client.
        /// </summary>
        private readonly IJamServicesClient jamServicesClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="JamServicesWppClient"/> class.
        /// </summary>
        /// <param name="jamServicesClient">
        /// The jam services client.
        /// </param>
        public JamServicesWppClient(IJamServicesClient jamServicesClient)
        {
            this.jamServicesClient = jamServicesClient;
        }

        /// <summary>
        /// The patch wpp devices async.
        /// </summary>
        /// <param name="uuid">
        /// The uuid.
        /// </param>
        /// <param name="cloudIdRequest">
        /// The cloud id request.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task<WppResponse> PatchWppDevicesAsync(Guid uuid, CloudIdRequest cloudIdRequest)
        {
            var requestBody = JsonConvert.SerializeObject(cloudIdRequest);
            var result = await this.PatchWppDevicesAsync(uuid, requestBody);
            return result;
        }

        /// <summary>
        /// The patch wpp devices async.
        /// </summary>
        /// <param name="uuid">
        /// The uuid.
        /// </param>
        /// <param name="cloudId">
        /// The cloud id.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task<WppResponse> PatchWppDevicesAsync(Guid uuid, string cloudId)
        {
            try
            {
                var endPoint = "InternalAPI/v3/Uuid/" + uuid;

                var response = await this.jamServicesClient.PatchAsync(endPoint, cloudId);


                if (response.IsSuccessStatusCode)
                {
                    string jamRespPayload = null;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var resp = await response.Content.ReadAsStringAsync();
                        jamRespPayload = resp;
                    }

                    return new WppResponse(response.StatusCode, jamRespPayload);
                }

                return new WppResponse(response.StatusCode, null);
            }
            catch (Exception ex)
            {
#pragma warning disable S3457 // This is the cloud, no need for localization.
                Tracer.ErrorMsg("JamServicesWppClient PatchWppDevicesAsync Error occurred msg={0}", ex, ex.Message);
#pragma warning restore S3457
            }

            return new WppResponse(HttpStatusCode.InternalServerError, null);
        }
    }
}
