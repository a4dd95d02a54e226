using System.Linq;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using MelteRo;

namespace McoTranslation.CustomProcessors.WiFiDirect
{
    /// <summary>
    /// Device specific MCO request processor class for WiFiDirectRequestProcessorForCdm
    /// </summary>
    class WiFiDirectRequestProcessorForCdm : McoRequestProcessor
    {
        /// <summary>
        ///  constructor
        /// </summary>
        public WiFiDirectRequestProcessorForCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType)
          : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// (MCO level) request processor for WiFiDirectRequestProcessor device
        /// This is invoked when we are doing SET action in WiFiDirectConnectionSecurity
        /// </summary>
        /// <param name="mcoName"></param>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {                
                // Every Set adds WiFiDirectConnectionSecurity from the Cdm catalog with the value
                // "Advanced". The security setting therefore always travels with the direct
                // wireless request.
                Mco wifiDirectConnectionSecurityMco = McoHelper.GetMcos(MCFamily.Cdm).FirstOrDefault(a => a.Name.Equals("WiFiDirectConnectionSecurity"));
                wifiDirectConnectionSecurityMco.Value = "Advanced";
                mcoRequest.AddMco(wifiDirectConnectionSecurityMco);
            }

            return true;
        }
    }
}
