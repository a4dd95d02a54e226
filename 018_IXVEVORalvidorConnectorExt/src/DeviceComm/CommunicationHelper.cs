using System;
using System.Globalization;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Connector.Ext.Persist;
using IXVEVO.Ralvidor.Common.Plugins;
using System.Threading;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Wraps the EAP device manager and provides static helpers for device requests.
    /// </summary>
    public class CommunicationHelper : ICommunicationHelper
    {
        private readonly IEapDeviceManager _eapDeviceManager;

        public CommunicationHelper(IEapDeviceManager eapDeviceManager)
        {
            _eapDeviceManager = eapDeviceManager;
        }

        /// <summary>
        /// dsDevice is not used. Only the request and the OCV status are passed on to the manager.
        /// </summary>
        public async System.Threading.Tasks.Task<InternalDeviceResponse> EapSubmitAsync(DeviceRequest request, DSDevice dsDevice, OcvStatus ocvStatus, CancellationToken cancelToken, bool performDeviceVerification)
        {
            var innerRequest = new InternalDeviceRequest
            {
                DeviceRequest = request,
                OcvStatus = ocvStatus
            };

            var innerResponse = await _eapDeviceManager.SubmitAsync(innerRequest, performDeviceVerification, cancelToken);

            return innerResponse;
        }

        /// <summary>
        /// Returns "none" whenever any link in the chain is missing. Ids are formatted with the
        /// invariant culture so the same id always gives the same text.
        /// </summary>
        public static string GetDeviceId(DeviceRequest request)
        {
            var deviceId = "none";
            if (request != null && request.DeviceIdentifier != null && request.DeviceIdentifier.DeviceIdentity != null && request.DeviceIdentifier.DeviceIdentity.DeviceId.HasValue)
            {
                deviceId = request.DeviceIdentifier.DeviceIdentity.DeviceId.Value.ToString(CultureInfo.InvariantCulture);
            }
            return deviceId;
        }

        /// <summary>
        /// Addressing only counts as empty when all three fields are null. Empty strings count as
        /// present.
        /// </summary>
        public static bool HasEmptyAddressing(DeviceIdentifier deviceIdentifier)
        {
            if (deviceIdentifier == null ||
                deviceIdentifier.Addressing == null ||
                (deviceIdentifier.Addressing.HostName == null &&
                 deviceIdentifier.Addressing.IPv6Address == null &&
                 deviceIdentifier.Addressing.IPAddress == null))
            {
                return true;
            }
            return false;
        }

        public static bool HasDeviceId(DeviceIdentifier deviceIdentifier)
        {
            // The null check on the nullable DeviceId already implies HasValue, so the inner test
            // always agrees with it.
            if (deviceIdentifier?.DeviceIdentity?.DeviceId != null)
            {
                if (deviceIdentifier.DeviceIdentity.DeviceId.HasValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Compares the model name reported by OCV against the stored model name and the stored make-and-model name.
        /// </summary>
        public static bool CompareModelNames(string dbModelName, string dbMakeAndModelName, string modelName)
        {
            // Matches if the OCV name equals either stored name, ignoring case under the current
            // culture. A null stored name never matches, and a null modelName matches neither.
            if (dbModelName?.Equals(modelName, StringComparison.CurrentCultureIgnoreCase) == true)
                return true;

            return dbMakeAndModelName?.Equals(modelName, StringComparison.CurrentCultureIgnoreCase) == true;
        }

    }
}
