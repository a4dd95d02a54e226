/*
 * Translates the MoreAppsEnabled MCO of a request for the DistributedEnterpriseInkMfp family into
 * the device MCOs that carry the same setting, then removes MoreAppsEnabled from the request. A
 * Get request adds RegistrationState and CloudConfigurationSipService so that their values are
 * read. Any other operation sets values from the MoreAppsEnabled value and adds the MCOs it
 * affects. The added MCOs are taken by name from the family list returned by McoHelper.GetMcos.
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
    internal class MAMcoRequestProcessorForDI : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Constructor accepts McoDeviceRequest object
        /// </summary>
        /// <param name="mcoRequest">McoDevicerequest object to convert</param>
        /// <param name="operationType">Operation Type</param>
        public MAMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType) { }

        /// <summary>
        /// Process MoreAppsEnabled MCO for DI device
        /// </summary>
        /// <param name="mcoName">MCO name</param>
        /// <returns>True if processed successfully</returns>
        public override bool Process(string mcoName)
        {
            var moreAppsMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("MoreAppsEnabled"));
            // Returns false without changing the request when no MoreAppsEnabled MCO is present,
            // so the removal at the end only runs on an entry that was found.
            if (moreAppsMco == null)
            {
                Log.Error("Could not find MoreAppsEnabled Mco in request object");
                return false;
            }

            var mcoList = McoHelper.GetMcos(MCFamily.DistributedEnterpriseInkMfp);

            // Branches on the request's own RequestOperationType, not on the operationType passed
            // to the constructor, and every operation other than Get takes the set path.
            if (mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                var registrationStateMco = mcoList.FirstOrDefault(a => a.Name.Equals("RegistrationState"));
                var cloudConfigurationSipServiceMco = mcoList.FirstOrDefault(a => a.Name.Equals("CloudConfigurationSipService"));

                mcoRequest.AddMco(registrationStateMco);
                mcoRequest.AddMco(cloudConfigurationSipServiceMco);
            }
            else
            {
                var moreAppsOptInMco = mcoList.FirstOrDefault(a => a.Name.Equals("OptIn"));
                var registrationStateMco = mcoList.FirstOrDefault(a => a.Name.Equals("RegistrationState"));
                var allowedServicesSipServiceMco = mcoList.FirstOrDefault(a => a.Name.Equals("AllowedServicesSipService"));
                var cloudConfigurationSipServiceMco = mcoList.FirstOrDefault(a => a.Name.Equals("CloudConfigurationSipService"));

                var moreAppsEnabledValue = moreAppsMco.Value.ToString();

                // The comparison is exact and case-sensitive: only "enabled" opts in, while
                // "Enabled", "disabled" or any other text takes the else branch.
                if (moreAppsEnabledValue.Equals("enabled"))
                {
                    moreAppsOptInMco.Value = "enabled";
                    registrationStateMco.Value = "registering";
                    allowedServicesSipServiceMco.Value = "enabled";
                    cloudConfigurationSipServiceMco.Value = "enabled";

                    mcoRequest.AddMco(moreAppsOptInMco);
                    mcoRequest.AddMco(registrationStateMco);
                    mcoRequest.AddMco(allowedServicesSipServiceMco);
                }
                else
                { 
                    // On disable only the cloud configuration MCO is sent, with value disabled,
                    // and OptIn, RegistrationState and AllowedServicesSipService stay out of the
                    // request.
                    cloudConfigurationSipServiceMco.Value = "disabled";
                }

                mcoRequest.AddMco(cloudConfigurationSipServiceMco);
            }

            // Removing the source MCO after the additions leaves only the device-level MCOs in the
            // request.
            mcoRequest.mcos.Remove(moreAppsMco);
            return true;
        }
    }
}
