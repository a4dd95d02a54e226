/*
 * Web access for pipeline steps. It reads and writes values by URL with cookies, form parameters
 * and request options, or through a WebSettingChain or a multipart file upload. It also posts raw
 * form bodies and writes back cached web values for a pipeline or a device address.
 */
using System.Net;
using EapNetworkLib;
namespace MelteRo.Pipes
{
    internal interface INetworkManagerWeb
    {
        string GetWebValue(IPipeline pipeline, string url, Cookie cookie, WebFormParams formParams, HttpRequestOptions options);
        string GetWebValue(IPipeline pipeline, WebSettingChain settingChain);
        string PostHttpForm(DeviceAccess access, string url, string formBody, object setOperation);
        void SetWebValue(IPipeline pipeline, string url, WebFormParams formParams, HttpRequestOptions options, string value);
        void SetWebValue(IPipeline pipeline, WebSettingChain settingChain);
        void SetWebValue(IPipeline pipeline, WebSettingMultiPartFileUpload settingChain);
        void WebWriteBackCache(IPipeline pipeline);
        void WebWriteBackCache(DeviceAddress device);
    }

}
