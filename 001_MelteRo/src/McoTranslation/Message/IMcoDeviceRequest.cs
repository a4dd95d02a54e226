/*
 * A single device request carries the device address, identity, credentials, request options and
 * MC info, plus the handler that serves it. It declares the same device properties as IDeviceInfo
 * without extending that interface. It also declares IRequestAsync's three methods without
 * extending it. The response is fetched through either GetResponseAsync overload and read with
 * GetRequestedMcoDeviceResponse.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MelteRo;
using McoTranslation.RequestHandler;

namespace McoTranslation.Message
{
    public interface IMcoDeviceRequest
    {
        string CorrelationData { get; set; }
        DeviceInformation DeviceInformation { get; }
        bool EvaluateMcoConstraint { get; set; }
        RequestOptions Options { get; set; }
        MCInfo MCInfo { get; }
        /// <summary>
        /// This Guid is the key that IMcoDeviceRequestHandler.GetRequestedMcoDeviceResponse takes
        /// to find this request's response.
        /// </summary>
        Guid Id { get; set; }
        string UniqueLogId { get; set; }
        bool UseLedmDiscovery { get; set; }
        string DeviceAddress { get; set; }
        DeviceCredentials DeviceCredentials { get; set; }
        RequestOperationType RequestOperationType { get; set; }
        string ModelName { get; set; }
        string SerialNumber { get; set; }
        string MacAddress { get; set; }
        PCConnectedAccess PcConnectedAccess { get; set; }
        McoDeviceResponse GetRequestedMcoDeviceResponse();
        IMcoDeviceRequestHandler DeviceRequestHandler { get; set; }
        Task GetResponseAsync(CancellationToken cancellationToken);
        Task GetResponseAsync();
    }
}
