/*
 * Strips the AutomaticCheck entry, which the matching request processor may append, from Set
 * responses. Other operation types are left alone, and Process always returns true.
 */
using System.Collections.Generic;
using System.Linq;
using McoCommonLib.MCObjectModel;
using MelteRo;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.FirmwareUpdate
{
    /// <summary>
    /// MCM Custom Response Processor Class
    /// </summary>
    internal class FirmwareUpdateResponseProcessorForDI : McoResponseProcessor
    {
        /// <summary>
        /// FirmwareUpdateResponseProcessorForDI Constructor
        /// </summary>
        /// <param name="mcoResponse">MCO Response</param>
        /// <param name="operationType">Request Operation Type</param>
        public FirmwareUpdateResponseProcessorForDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (this.operationType == RequestOperationType.Set)
            {
                if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("AutomaticCheck")))
                {
                    // Only the first AutomaticCheck key found is removed. The Any check beforehand
                    // keeps FirstOrDefault from yielding a null key here.
                    mcoResponse.RemoveMcoResponses(new List<Mco>() { mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("AutomaticCheck")).Key });
                }
            }
            return true;
        }

    }
}
