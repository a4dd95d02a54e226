/*
 * Translates the MoreAppsEnabled MCO of a request for the DistributedEnterpriseLaserMfp family
 * into registration MCOs, then removes it from the request. A Get request only adds
 * RegistrationState for reading. Other operations set OptIn and RegistrationState from the
 * MoreAppsEnabled value, and when enabling they also set AllowedServicesSipService. Unlike the ink
 * processor, no CloudConfigurationSipService MCO is involved.
 */
using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using MelteRo;
using EapNetworkLib;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.MoreAppsEnabled
{
    /// <summary>
    /// Custom processor for More Apps Enabled MCO
    /// </summary>
    internal class MAMcoRequestProcessorForDL : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Constructor accepts McoDeviceRequest object
        /// </summary>
        /// <param name="mcoRequest">McoDevicerequest object to convert</param>
        /// <param name="operationType">Operation Type</param>
        public MAMcoRequestProcessorForDL(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType) { }

        /// <summary>
        /// Process MoreAppsEnabled MCO for DL device
        /// </summary>
        /// <param name="mcoName">MCO name</param>
        /// <returns>True if processed successfully</returns>
        public override bool Process(string mcoName)
        {
            var moreAppsMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("MoreAppsEnabled"));
            if (moreAppsMco == null)
            {
                Log.Error("Could not find MoreAppsEnabled Mco in request object");
                return false;
            }

            var mcoList = McoHelper.GetMcos(MCFamily.DistributedEnterpriseLaserMfp);

            // Uses the request's own RequestOperationType, and any value other than Get goes to
            // the set path.
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                var registrationStateMco = mcoList.FirstOrDefault(a => a.Name.Equals("RegistrationState"));

                mcoRequest.AddMco(registrationStateMco);
            }
            else
            {
                var moreAppsOptInMco = mcoList.FirstOrDefault(a => a.Name.Equals("OptIn"));
                var registrationStateMco = mcoList.FirstOrDefault(a => a.Name.Equals("RegistrationState"));
                var allowedServicesSipServiceMco = mcoList.FirstOrDefault(a => a.Name.Equals("AllowedServicesSipService"));

                var moreAppsEnabledValue = moreAppsMco.Value.ToString();
                // The match is case-sensitive: only the exact text "enabled" enables, and anything
                // else unregisters.
                if (moreAppsEnabledValue.Equals("enabled"))
                {
                    moreAppsOptInMco.Value = "enabled";
                    registrationStateMco.Value = "registering";
                    allowedServicesSipServiceMco.Value = "enabled";

                    // AllowedServicesSipService is added only here, so disabling leaves that
                    // service setting out of the request.
                    mcoRequest.AddMco(allowedServicesSipServiceMco);
                }
                else
                {
                    // Disabling keeps OptIn at enabled and sets RegistrationState to unregistered,
                    // so the request keeps the device opted in but drops its registration.
                    moreAppsOptInMco.Value = "enabled";
                    registrationStateMco.Value = "unregistered";
                }

                // Both branches send OptIn and RegistrationState, so an enabled request gets three
                // MCOs and any other value gets two.
                mcoRequest.AddMco(moreAppsOptInMco);
                mcoRequest.AddMco(registrationStateMco);
            }
                       
            // Removed last so that only the translated MCOs remain in the request.
            mcoRequest.mcos.Remove(moreAppsMco);
            return true;
        }
    }
}
