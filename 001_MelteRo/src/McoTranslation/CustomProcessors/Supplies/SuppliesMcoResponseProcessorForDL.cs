using System;
using MelteRo;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using EapNetworkLib;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// The class which contains methods to check the whether
    /// corresponds to a supply device mco or not and process the supply information.
    /// </summary>
    internal class SuppliesMcoResponseProcessorForDL : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the SuppliesMcoResponseProcessorForDL class.
        /// </summary>
        /// <param name="mcoResponse">An instance of MCOResponse class which contains information of all MCOs
        /// and error details if exception occurred during MCO retrieving</param>
        /// <param name="operationType">the operation of request</param>
        public SuppliesMcoResponseProcessorForDL(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Processes supplies responses
        /// </summary>
        /// <returns>true if response processed successfully.  Otherwise, false</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // The DL variant passes the supported-consumable XPaths where the DI variant
                // passes maintenance-info XPaths. The consumable-info XPaths are also DL-specific.
                SuppliesHelper.ProcessSupplies(mcoName, mcoResponse, SuppliesConstants.SupportedConsumableSubMcosXPathsDL, SuppliesConstants.ConsumableInfoSubMcosXPathsDL);
                return true;
            }
            catch (Exception ex)
            {
                // This uses the same key=value layout as the DI processor, and the processor name
                // tells the two apart. Unresolved device information prints as empty model and
                // serial.
                EapLog.McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                // Every failure becomes false rather than propagating. The exception type and
                // message survive only in the log line above.
                return false;
            }
        }
    }
}
