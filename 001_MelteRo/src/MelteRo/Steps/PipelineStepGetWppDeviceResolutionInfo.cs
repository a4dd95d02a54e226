/*
 * Fetches a WPP device's resolution information over HTTP and returns the response body text as
 * the step result. Execute checks that Pipeline.Access.Address is a WPP address, turns it into a
 * host address and builds an absolute http URI ending in /resolutionInformation. It then sends a
 * blocking GET that asks for JSON. Each failure path goes through SetStepFailure, which logs,
 * records a result detail and marks the pipeline Failed with a reason.
 */
using System;
using System.Net.Http;
using McoTranslation.Message;
using EapNetworkLib;
using System.Net.Http.Headers;

namespace MelteRo.Steps
{
    /// <summary>
    /// Makes an HTTP(S) GET request for the "resolutionInformation" resource of a WPP Device & returns
    /// the string as it was retrieved.
    /// </summary>
    class PipelineStepGetWppDeviceResolutionInfo : PipelineStep
    {
        internal HttpMessageHandler HttpMessageHandler { get; set; }
        private static readonly HttpClient RealHttpClient = new HttpClient();

        /// <summary>
        /// When a handler is set, each read of this property builds a new client around it;
        /// otherwise every instance shares the one static client.
        /// </summary>
        internal HttpClient HttpClient
        {
            get
            {
                if (HttpMessageHandler == null)
                    return RealHttpClient;
                else
                    return new HttpClient(HttpMessageHandler);
            }
        }

        /// <summary>
        /// Contents are expected to be set in the Access.Address field of my <see cref="Pipeline"/> object:
        /// the device proxy (presumably localhost) & port number, as well as the Device's ID/UUID.
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            stepResult = null;

            if (!DeviceAddress.IsWppDevice(Pipeline.Access.Address))
                return SetStepFailure("The passed device address is not a wpp device address.  Expected localhost.port.deviceid. Actual address=" + Pipeline.Access.Address,
                                      McoTranslation.Message.McoResultReason.InvalidInput);

            string address = "http://" + DeviceAddress.ConvertAddressToWppDeviceAddress(Pipeline.Access.Address) + "/resolutionInformation";

            Uri uri;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri))
                return SetStepFailure("'url' parameter could not be parsed as a URI.  Actual address=" + address, McoTranslation.Message.McoResultReason.InvalidInput);

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Blocks on the task; exceptions from sending the request are not caught in this
            // method.
            HttpResponseMessage response = HttpClient.SendAsync(request).Result;
            if (response.IsSuccessStatusCode && response.Content != null)
            {
                stepResult = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                // The false from SetStepFailure is not returned here; stepResult stays null, so
                // the return below yields false.
                SetStepFailure("GetWppDeviceResolutionInfo.Execute encountered an HTTP error with HTTP status code=" + response.StatusCode + " requesting resolution information for " + Pipeline.Access.Address,
                    McoTranslation.Message.McoResultReason.NetworkError);
            }


            // True only when a response body was read.
            return stepResult != null;
        }

        private bool SetStepFailure(string message, McoResultReason resultReason)
        {
            string logMessage = string.Format("  PipelineStep #{0} RawHttpGet: {1}", Pipeline.ExecuteNextOrderNumber, message);
            Log.ErrorFormat(logMessage);
            AddResultDetails(logMessage);
            Pipeline.Result = McoResultCode.Failed;
            Pipeline.ResultReason = resultReason;

            return false;

        }
    }
}
