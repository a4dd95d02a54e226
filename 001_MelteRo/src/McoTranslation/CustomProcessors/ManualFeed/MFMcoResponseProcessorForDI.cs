/*
 * Removes the InputBin entry from Set responses; the matching request processor adds that entry
 * with a "Tray1" default when it is absent. Other operation types pass through, and Process always
 * returns true.
 */
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.ManualFeed
{
    /// <summary>
    /// MCM Custom Response Processor Class
    /// </summary>
    internal class MFMcoResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// MFMcoResponseProcessorForDI Constructor
        /// </summary>
        /// <param name="mcoResponse">MCO Response</param>
        /// <param name="operationType">Request Operation Type</param>
        public MFMcoResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Set)
            {
                // The removal does not check who added InputBin, so an InputBin that the caller
                // requested is also dropped from a Set response.
                if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("InputBin")))
                {
                    mcoResponse.RemoveMcoResponses(new List<Mco>() { mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("InputBin")).Key });
                }
            }
            return true;
        }

    }
}
