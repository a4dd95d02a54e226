/*
 * XML REST access for pipeline steps. Values are read and written at a URL, selected through
 * XmlSelectionParams and passed along with get and set ticket strings. Raw calls return the HTTP
 * response as a string or as bytes, and a device's cached values can be written back.
 */
using System.Net.Http;
using EapNetworkLib;

namespace MelteRo.Pipes
{
    internal interface INetworkManagerXmlRest
    {
        string GetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams,
                               HttpRequestOptions options, string getTicket);

        void SetXmlRestValue(IPipeline pipeline, string url, XmlSelectionParams selParams,
                             HttpRequestOptions options, string getTicket, string setTicket,
                             string value);

        /// <summary>
        /// Unlike SetXmlRestValue, which returns nothing, this method hands the XmlRestResponse
        /// back to the caller.
        /// </summary>
        XmlRestResponse SetXmlRestValueNow(IPipeline pipeline, string url,
                             XmlSelectionParams selParams, HttpRequestOptions options,
                             string getTicket, string setTicket, string value);
		EapHttpResponseMessage<string> GetRawData(IPipeline pipeline, string url);

        EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, string setTicket);
		XmlRestResponse XmlRestWriteBackCache(DeviceAddress device);
        /// <summary>
        /// This overload takes an explicit timeOut and sends multipart form content instead of a
        /// string ticket.
        /// </summary>
        EapHttpResponseMessage<string> SetRawData(IPipeline pipeline, string url, int timeOut, MultipartFormDataContent setTicket);

        /// <summary>
        /// Same as GetRawData, but the body is returned as a byte array instead of a string.
        /// </summary>
        EapHttpResponseMessage<byte[]> GetRawDataByte(IPipeline pipeline, string url);
    }
}
