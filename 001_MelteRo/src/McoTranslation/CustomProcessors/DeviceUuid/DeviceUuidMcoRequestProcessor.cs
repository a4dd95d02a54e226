/*
 * For every request, adds the catalog MCO named "DeviceUuidXpath" from the EnterpriseMfp family,
 * so the device response also carries that value. DeviceUuidMcoResponseProcessor later consumes it
 * and removes it. Process always returns true.
 */
using System;
using System.Linq;
using McoTranslation.Message;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.DeviceUuid
{
    internal class DeviceUuidMcoRequestProcessor : McoRequestProcessor
    {
        public DeviceUuidMcoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        { }

        public override bool Process(string mcoName)
        {
            Mco mco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("DeviceUuidXpath"));
            McoRequest.AddMco(mco);
            return true;
        }
    }
}
