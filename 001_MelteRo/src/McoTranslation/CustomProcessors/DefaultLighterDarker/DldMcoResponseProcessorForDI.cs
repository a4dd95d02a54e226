/*
 * Reverses the DefaultLighterDarker shift on responses. For devices whose MCInfo is missing or
 * below version 2.0, it raises the device's value by 4, undoing the 4 subtracted when values are
 * set. Set replies pass through unchanged.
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
    /// Processes the MCO response
    /// </summary>
    internal class DldMcoResponseProcessorForDI : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        #region constructor

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="mcoResponse"></param>
        /// <param name="operationType"></param>
        public DldMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        #endregion

        /// <summary>
        /// processes the Response after calling translation.
        /// </summary>
        /// <returns></returns>
        public override bool Process(string mcoName)
        {
            // Set replies pass through unchanged; only reads are shifted back.
            if (this.operationType == RequestOperationType.Set)
            {
                // The check uses the processor's own operationType, so every operation other than
                // Set goes on to the shift.
                return true;
            }

            if (!this.mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("DefaultLighterDarker")))
            {
                Log.Error("Could not find DefaultLighterDarker Mco in response object");
                return false;
            }

            if ((this.mcoResponse.MCInfo == null || this.mcoResponse.MCInfo.Version < new Version("2.0")))
            {
                Mco mco = this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("DefaultLighterDarker")).Key;
                if (mco.Value != null)
                {
                    // Example: a device reading of -2 is returned to the client as 2, the value
                    // that was originally set. The value is changed on the MCO that is the key in
                    // the response dictionary.
                    mco.Value = (Convert.ToInt32(mco.Value) + 4).ToString();
                }
            }

            return true;
        }
    }
}
