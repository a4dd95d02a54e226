/*
 * String constants for the cloud connection code: config item names for the web services setting
 * and the claim postcard, the enabled and disabled values, result words, the registered device
 * state, and the reasons a cloud connect attempt can fail.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.CloudConnect
{
    public static class CloudConnectConstants
    {
        public const string HPWebServicesItem = "HPWebServices";
        public const string HPWebServicesEnabled = "Enabled";
        public const string HPWebServicesDisabled = "Disabled";

        public const string PostcardItem = "ClaimPostcard";

        /// <summary>
        /// Result words for an attempt: failed, canceled or success.
        /// </summary>
        public const string FailedResult = "Failed";
        public const string CanceledResult = "Canceled";
        public const string SuccessResult = "Success";

        // these device states indicate that IXVEVO Web Services are registered
        public const string StateRegistered = "registered"; // Printer

        /// <summary>
        /// Failure reason codes; each value is the constant's name without the FailureReason
        /// prefix.
        /// </summary>
        public const string FailureReasonNonNetworkConnectedDevice = "NonNetworkConnectedDevice";
        public const string FailureReasonDeviceResolutionFailure = "DeviceResolutionFailure";
        public const string FailureReasonUndeterminedHPWebServicesState = "UndeterminedHPWebServicesState";
        public const string FailureReasonUnexpectedResponseState = "UnexpectedResponseState";
        public const string FailureReasonDeviceReturnedEmptyPostcard = "DeviceReturnedEmptyPostcard";
        public const string FailureReasonDeviceIdNotFoundInDeviceCache = "DeviceIdNotFoundInDeviceCache";
        public const string FailureReasonHPWebServicesEnableError = "HPWebServicesEnableError";
        public const string FailureReasonHPWebServicesEnableTimeout = "HPWebServicesEnableTimeout";
    }
}
