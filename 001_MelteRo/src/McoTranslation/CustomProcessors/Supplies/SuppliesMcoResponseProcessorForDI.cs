using System;
using MelteRo;
using EapNetworkLib;
using IXVEVO.JamServices.Libraries.Wpp;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace McoTranslation.CustomProcessors.Supplies
{
    /// <summary>
    /// The class which contains methods to check the whether
    /// corresponds to a supply device mco or not and process the supply information.
    /// </summary>
    public class SuppliesMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the SuppliesMcoResponseProcessorForDI class.
        /// </summary>
        /// <param name="mcoResponse">An instance of MCOResponse class which contains information of all MCOs
        /// and error details if exception occurred during MCO retrieving</param>
        /// <param name="operationType">the operation of request</param>
        public SuppliesMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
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
                // The DI variant passes the maintenance-info XPaths together with the DI
                // consumable-info XPaths.
                SuppliesHelper.ProcessSupplies(mcoName, mcoResponse, SuppliesConstants.MaintenanceInfoSubMcosXPathsDI, SuppliesConstants.ConsumableInfoSubMcosXPathsDI);
                return true;
            }
            catch (Exception ex)
            {
                // The null-conditional reads keep the log line from throwing when no device
                // information was resolved. Model and serial then print as empty text.
                EapLog.McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ", item=" + mcoName + ", exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                // Any exception type ends here as a false return, so the caller never sees the
                // exception itself, only this log entry.
                return false;
            }
        }
    }
}
