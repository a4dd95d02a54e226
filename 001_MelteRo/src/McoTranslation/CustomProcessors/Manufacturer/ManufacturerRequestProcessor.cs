/*
 * Adds the FirmwareDateCodeSnmp MCO from the all-devices catalogue to the request on every call,
 * whatever the operation, so it is sent along with the requested MCO.
 */
using System;

using McoTranslation.CustomProcessors;
using McoCommonLib.MCObjectModel;
using System.Linq;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Manufacturer
{
    internal class ManufacturerRequestProcessor : McoRequestProcessor
    {
        public ManufacturerRequestProcessor(McoDeviceRequest mcoRequest, MelteRo.RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {

        }

        public override bool Process(string mcoName)
        {
            // Single throws unless exactly one catalogue MCO has this exact, case-sensitive name,
            // so a missing or duplicated entry leaves Process with an exception.
            Mco firmwareCodeMco = McoHelper.GetMcos(MCFamily.AllDevices).Single(m => m.Name.Equals("FirmwareDateCodeSnmp"));

            // Add FirmwareDateCodeSnmp MCO to request
            this.mcoRequest.AddMco(firmwareCodeMco);
            return true;
        }
    }
}
