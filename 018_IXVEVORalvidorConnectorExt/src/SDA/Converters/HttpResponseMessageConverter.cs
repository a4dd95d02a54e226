using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;
using IXVEVO.Ralvidor.Connector.Base.SDA.Models;
using System;
using System.Net;
using System.Net.Http;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    /// <summary>
    /// Turns an agent's answer to an SNMP relay into the HTTP answer of the snmp route.
    /// </summary>
    public static class HttpResponseMessageConverter
    {
        /// <summary>
        /// The device's SNMP answer is passed back as the agent got it, with the agent's status.
        /// </summary>
        public static HttpResponseMessage CreateSnmpResponse(SnmpHttpWorkResponse response)
        {
            var content = string.IsNullOrEmpty(response.Content) ? new byte[0] : Convert.FromBase64String(response.Content);
            return new HttpResponseMessage(response.StatusCode) { Content = new ByteArrayContent(content) };
        }

        /// <summary>
        /// Builds the SNMP answer to the request from the values the agent read through LEDM or PML,
        /// keeping the request's version, community and id.
        /// </summary>
        public static HttpResponseMessage CreateLedmPmlResponse(V1V2CRequestMessage request, WorkResponse response)
        {
            V1V2CResponseMessage message = V1V2CResponseMessageConverter.CreateResponseMessage(request.Version);
            message.Community = request.Community;
            message.MessageId = request.MessageId;
            message.Error = request.Error;

            var ledmResponse = response as LedmHttpWorkResponse;
            if (ledmResponse != null)
            {
                V1V2CResponseMessageConverter.CreateResponseData(message, ledmResponse.ValueCollection, request.Version);
            }
            else
            {
                V1V2CResponseMessageConverter.CreateResponseData(message, ((PmlWorkResponse)response).ValueCollection, request.Version);
            }

            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(message.ToBytes()) };
        }
    }
}
