/*
 * Strips the Dot1xEncryptionStrength entry from requests whose MC level is Enterprise, and leaves
 * every other request untouched; the processor never signals failure.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.Ciphers
{
    public class EncryptionStrengthRequestProcessor : McoRequestProcessor
    {
        public EncryptionStrengthRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            /*
            Remove the McP of type EncryptionStrength for the device with S-WPA2-Enterprise 
            authentication.
             */
            if (mcoRequest.MCInfo.Level == MCLevel.Enterprise)
            {
                // Only the first entry with that name is taken, so only one
                // Dot1xEncryptionStrength entry is removed per call.
                var mco = mcoRequest.Mcos.FirstOrDefault((a) => a.Name.Equals("Dot1xEncryptionStrength"));
                if (mcoRequest.mcos.Any((b) => b.Name.Equals("Dot1xEncryptionStrength")))
                {
                    mcoRequest.mcos.Remove(mco);
                }
            }
            // Returns true whether or not anything was removed.
            return true;
        }
    }
}
