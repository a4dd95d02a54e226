/*
 * Converts Remote EWS traffic in both directions. A SignalR request becomes an HttpRequestMessage,
 * with a flag for WPP devices, and an HttpResponseMessage becomes a serializable response tagged
 * with a correlation id and a device id.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Common.DependencyInjection;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public interface IRemoteEwsSerializableTypeConverter
    { 
        HttpRequestMessage ToHttpRequestMessage(RemoteEwsSignalRRequest request, bool isWppDevice);

        /// <summary>
        /// Converts objects into a serializable Remote EWS response.
        /// </summary>
        RemoteEwsSerializableResponse ToRemoteEwsSerializableResponse(HttpResponseMessage httpResponse, string correlationId, long deviceId);
    }
}
