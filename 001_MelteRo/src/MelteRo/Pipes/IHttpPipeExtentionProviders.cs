/*
 * Defines the kinds of HTTP operation and three internal interfaces, each of which takes a
 * pipeline to read or write device values. One handles Dsmp values, Dss control checks and cache
 * write-back; one returns a printer id; and one gets, sets and frames JSON REST values.
 */
using EapNetworkLib;
using System.Net.Http;

namespace MelteRo.Pipes
{
    /// <summary>
    /// Members take the default values 0 to 7 in declaration order, so inserting one before the end
    /// renumbers every member after it.
    /// </summary>
    public enum HttpOperationType
    {
        HttpHead,
        HttpGet,
        HttpPost,
        HttpPut,
        HttpPatch,
        HttpDelete,
        HttpOptions,
        SpecialWsTransferPut
    }

    internal interface INetworkManagerDsmp
    {
        string GetDsmpValue(IPipeline pipeline);
        bool IsControlledByDss(IPipeline pipeline);

        void SetDsmpValue(IPipeline pipeline, DsmpRequestOptions options, string value);

        void DsmpWriteBackCache(DeviceAddress device);
    }

    internal interface INetworkManagerIpp
    {
        string GetPrinterId(IPipeline pipeline);
    }

    internal interface INetworkManagerJsonRest
    {
        string GetJsonRestValue(IPipeline pipeline, string url, JsonSelectionParams selParams, HttpRequestOptions options, string getTicket);
        void SetJsonRestValue(IPipeline pipeline, string url, JsonSelectionParams selParams, HttpRequestOptions options, string getTicket, string setTicket, string value);
        /// <summary>
        /// JToken is named in full because the file imports no Newtonsoft namespace.
        /// </summary>
        object FramePayloadForPut(Newtonsoft.Json.Linq.JToken ticket, string value, string jpath, int pathIndex);
    }
}
