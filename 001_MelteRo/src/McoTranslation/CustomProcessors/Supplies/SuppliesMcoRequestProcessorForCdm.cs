/*
 * Adds a PrtMarkerSupplies MCO to the request, reads the device's public supplies data through
 * GetCdmUrlRequestProcessor, and stores the raw text on that MCO as the "suppliesValue" parameter
 * for the response side to parse. For WPP devices the admin credentials are cleared and a "Wpp"
 * parameter marks the MCO. Any exception in these steps instead tags PrtMarkerSupplies with
 * "HttpAuthFailed", and Process returns true either way.
 */
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using McoTranslation.CustomProcessors.GetCdmUrl;

namespace McoTranslation.CustomProcessors.Supplies
{
    public class SuppliesMcoRequestProcessorForCdm : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.MelteRoraryLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="SuppliesMcoRequestProcessorForCdm"/> class.
        /// </summary>
        /// <param name="mcoRequest">The mco request object</param>
        /// <param name="operationType">Type of the operation. Possible values are Get, Set</param>
        public SuppliesMcoRequestProcessorForCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType) { }

        public override bool Process(string mcoName)
        {
            try
            {
                // Single requires exactly one PrtMarkerSupplies definition; zero or several throw
                // and send control to the catch block.
                Mco suppliesOidMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("PrtMarkerSupplies"));
                mcoRequest.AddMco(suppliesOidMco);
                // The Supplies processor name is read here, before the Supplies MCO may be removed
                // below.
                string responseProcessorName =  mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Supplies")).CustomProcessors.McoResponseProcessorName;

                if (DeviceAddress.IsWppDevice(mcoRequest.DeviceAddress))
                {
                    //Add wpp parameter to suppliesoid mco.
                    mcoRequest.DeviceCredentials = new DeviceCredentials { AdminUserName = null, AdminPassword = null };
                    mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("PrtMarkerSupplies")).AddParameter("Wpp", "wppNotSupported");
                }

                // "supply.suppliesPublic" is the key GetCdmUrl resolves into the URL that is then
                // queried with this request's address and credentials.
                string vpResponse = GetCdmUrlRequestProcessor.GetValuesFromDevice(GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, "supply.suppliesPublic"), mcoRequest);
                Log.Debug("Supplies Response is " + vpResponse);
                mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("PrtMarkerSupplies")).AddParameter("suppliesValue", vpResponse);

                //Remove the supplies mco if the response processor is identified as SuppliesMcoResponseProcessorForEN or SuppliesMcoResponseProcessorForCdm
                if (responseProcessorName.Equals("Supplies.SuppliesMcoResponseProcessorForEN") || responseProcessorName.Equals("Supplies.SuppliesMcoResponseProcessorForCdm"))
                {
                    // Only the PrtMarkerSupplies MCO, with its added parameters, stays to carry
                    // the supplies data.
                    mcoRequest.mcos.Remove(mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Supplies")));
                }
            }
            catch (System.Exception)
            {
                // The response processor checks for this key first and reports a Failed result
                // with reason HttpAuthorizationFailed.
                mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("PrtMarkerSupplies")).AddParameter("HttpAuthFailed", "fail");
            }
            return true;
        }

    }
}
