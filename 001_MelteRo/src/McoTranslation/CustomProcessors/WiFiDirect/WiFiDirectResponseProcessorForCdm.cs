/*
 * After a Set, removes the WiFiDirectConnectionSecurity entry from the response so it is not
 * reported back; other operations, and responses without that entry, are left unchanged.
 */
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.WiFiDirect
{
    internal class WiFiDirectResponseProcessorForCdm : McoResponseProcessor
    {
        public WiFiDirectResponseProcessorForCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Removes the WiFiDirectConnectionSecurity Mco.
        /// </summary>
        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                if (mcoResponse.McoResponses.Any(a => a.Key.Name.Equals("WiFiDirectConnectionSecurity")))
                {
                    // Removes the entry by the request item that keys it; the Any check above
                    // ensures such a key exists.
                    this.mcoResponse.RemoveMcoResponses(new List<Mco>() { this.mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals("WiFiDirectConnectionSecurity")).Key });
                }
            }
            return true;
        }
    }
}
