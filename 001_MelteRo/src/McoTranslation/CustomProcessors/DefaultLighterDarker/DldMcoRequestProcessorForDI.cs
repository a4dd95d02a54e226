/*
 * For devices whose MCInfo is missing or reports a version below 2.0, this lowers the client's
 * DefaultLighterDarker value by 4 on set requests before translation. The matching response
 * processor adds the 4 back on reads. Get requests and devices at version 2.0 or later pass
 * through unchanged.
 */
namespace McoTranslation.CustomProcessors.DefaultLighterDarker
{
    #region Using Directives

    using System;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using Message;

    #endregion

    /// <summary>
    /// Processes the MCO request
    /// </summary>
    internal class DldMcoRequestProcessorForDI : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoRequest"></param>
        /// <param name="operationType"></param>
        public DldMcoRequestProcessorForDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(
                mcoRequest, operationType)
        {
        }

        #endregion

        /// <summary>
        /// processes the request before calling translation.
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // Get requests pass through unchanged; only set values are shifted.
            if (this.mcoRequest.RequestOperationType == RequestOperationType.Get)
            {
                return true;
            }

            if (!this.mcoRequest.Mcos.Any(a => a.Name.Equals("DefaultLighterDarker")))
            {
                Log.Error("Could not find DefaultLighterDarker Mco in request object");
                // Returning false reports that a set request lacks the item this processor
                // handles.
                return false;
            }

            if ((this.mcoRequest.MCInfo == null || this.mcoRequest.MCInfo.Version < new Version("2.0")))
            {
                Mco mco = this.McoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("DefaultLighterDarker"));
                if (mco.Value != null)
                {
                    // Example: a client value of 2 is sent to the device as -2. A non-numeric
                    // value makes Convert.ToInt32 throw, and that exception is not caught here.
                    mco.Value = (Convert.ToInt32(mco.Value) - 4).ToString();
                }
            }

            return true;
        }
    }
}
