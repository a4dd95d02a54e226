using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Runs the MCOs of one McoDeviceRequest on its device: submits a ClientRequest with the MCOs to the
    /// EapDeviceManager, waits for it to complete and keeps the device's MCO response for the request id.
    /// </summary>
    public class McoDeviceRequestHandler : IMcoDeviceRequestHandler
    {
        private const string SnapDetailsKey = "SnapDetails";
        private static readonly IEapLogger Log = EapLog.McoTranslationLog;

        private readonly McoDeviceRequest mcoDeviceRequest;
        private readonly ConcurrentDictionary<Guid, McoDeviceResponse> responses = new ConcurrentDictionary<Guid, McoDeviceResponse>();

        public McoDeviceRequestHandler(McoDeviceRequest mcoDeviceRequest)
        {
            this.mcoDeviceRequest = mcoDeviceRequest;
        }

        public event EventHandler<McoDeviceRequestCompletedEventArgs> McoDeviceRequestCompleted;

        public IResponse GetResponse()
        {
            GetResponseAsync(CancellationToken.None).GetAwaiter().GetResult();
            return GetRequestedMcoDeviceResponse(mcoDeviceRequest.Id);
        }

        public async Task GetResponseAsync(CancellationToken cancellationToken)
        {
            var mcos = new Collection<Mco>(mcoDeviceRequest.Mcos.Select(m => new Mco(m)).ToList());
            McoDeviceResponse response = null;
            try
            {
                var request = new ClientRequest
                {
                    EvaluateMcoConstraint = mcoDeviceRequest.EvaluateMcoConstraint,
                    Options = mcoDeviceRequest.Options == null ? new RequestOptions() : new RequestOptions(mcoDeviceRequest.Options),
                    Mcos = mcos,
                    RequestOperationType = mcoDeviceRequest.RequestOperationType
                };

                var deviceAccess = CreateDeviceAccess(mcoDeviceRequest.DeviceInformation, mcoDeviceRequest.UseLedmDiscovery);
                deviceAccess.PcConnectedAccess = mcoDeviceRequest.PcConnectedAccess;
                deviceAccess.Cookie = mcoDeviceRequest.CorrelationData;
                deviceAccess.UniqueLogId = mcoDeviceRequest.UniqueLogId;
                if (deviceAccess.IsPcConnected)
                {
                    request.Options.EnablePrePing = false;
                }

                request.AddDevice(deviceAccess);
                Log.Debug("src=McoDeviceRequestHandler, method=GetResponseAsync, device address=" + deviceAccess.Address + ", items=" + string.Join(",", mcos.Select(m => m.Name)));

                var completed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                EventHandler<ClientRequestCompletedEventArgs> onCompleted = (sender, e) =>
                {
                    if (e.RequestId == request.RequestId)
                    {
                        completed.TrySetResult(true);
                    }
                };

                EapDeviceManager.Instance.ClientRequestCompleted += onCompleted;
                try
                {
                    EapDeviceManager.Instance.SubmitRequest(request);
                    using (cancellationToken.Register(() => EapDeviceManager.Instance.CancelRequest(request.RequestId)))
                    {
                        await completed.Task.ConfigureAwait(false);
                    }
                }
                finally
                {
                    EapDeviceManager.Instance.ClientRequestCompleted -= onCompleted;
                }

                ClientResponse clientResponse = EapDeviceManager.Instance.GetRequestedClientData(request.RequestId);
                response = clientResponse?.DeviceResponses?.FirstOrDefault()?.mcoDeviceResponse;
            }
            catch (Exception ex)
            {
                Log.Error("src=McoDeviceRequestHandler, method=GetResponseAsync, exceptionType=" + ex.GetType().Name + ", exceptionMessage=" + ex.Message);
            }

            responses[mcoDeviceRequest.Id] = response ?? McoDeviceResponse.CreateExceptionMcoDeviceResponseResponse(mcos);
            McoDeviceRequestCompleted?.Invoke(this, new McoDeviceRequestCompletedEventArgs(mcoDeviceRequest.Id));
        }

        public McoDeviceResponse GetRequestedMcoDeviceResponse(Guid mcoDeviceRequestId)
        {
            McoDeviceResponse response;
            responses.TryGetValue(mcoDeviceRequestId, out response);
            return response;
        }

        /// <summary>
        /// Marks the device responses of the MCOs whose value validation snapped to an allowed value: a
        /// successful response gets the reason Snapped and the validation's snap details.
        /// </summary>
        public static void ProcessSnappedResponses(McoDeviceResponse mcoDeviceResponse, McoValidationResponse validationResponse)
        {
            if (mcoDeviceResponse?.McoResponses == null || validationResponse?.McoResponses == null)
            {
                return;
            }

            foreach (var validated in validationResponse.McoResponses.Where(v => v.Value?.ResultDetails?[SnapDetailsKey] != null))
            {
                var deviceResult = mcoDeviceResponse.McoResponses.FirstOrDefault(r => r.Key.Name == validated.Key.Name).Value;
                if (deviceResult != null && deviceResult.ResultCode == McoResultCode.Success)
                {
                    deviceResult.ResultReason = McoResultReason.Snapped;
                    deviceResult.ResultDetails[SnapDetailsKey] = validated.Value.ResultDetails[SnapDetailsKey];
                }
            }
        }

        private static DeviceAccess CreateDeviceAccess(DeviceInformation device, bool useLedmDiscovery)
        {
            if (string.IsNullOrWhiteSpace(device.ModelName) || string.IsNullOrWhiteSpace(device.SerialNumber))
            {
                return new DeviceAccess(device.DeviceAddress, device.DeviceCredentials, useLedmDiscovery, null);
            }

            return new DeviceAccess(device.DeviceAddress, device.DeviceCredentials, useLedmDiscovery, Identity.Create(device.ModelName, device.SerialNumber));
        }
    }
}
