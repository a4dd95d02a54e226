/*
 * Answers a supported-device query for the MC family by choosing one of three lookups from the
 * stored request and wrapping the result in an MCSupportedDeviceResponse. GetResponse tries the
 * request's MCInfo first, then a non-empty model name, and finally the requested family. The first
 * two lookups yield one device and the third yields a list. The model-name and family lookups read
 * the catalogue from DeviceManager.Instance, narrow it to devices carrying any of the DI, DL, EN,
 * FL or Oz attributes, and derive each device's MCFamily from its attribute list through
 * GetMCFamily. An exception on any of these paths comes back as a failed InternalError response
 * instead of propagating.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// This class gets the list of all supported devices which are under MC family. 
    /// Refer unit test for detailed conditions to get list of supported devices
    /// </summary>
    internal class MCSupportedDeviceRequestHandler : IMcoRequestHandler, IRequest
    {
        /// <summary>
        /// Set once by the constructor and non-null from then on, so GetResponse reads its
        /// properties without further checks.
        /// </summary>
        private MCSupportedDeviceRequest mcSupportedDeviceRequest;

        internal MCSupportedDeviceRequestHandler(MCSupportedDeviceRequest mcSupportedDeviceRequest)
        {
            if (mcSupportedDeviceRequest == null)
            {
                throw new ArgumentNullException("mcSupportedDeviceRequest", "Object cannot be null");
            }
            this.mcSupportedDeviceRequest = mcSupportedDeviceRequest;
        }

        /// <summary>
        /// Gets response for the mcSupportedDevice request
        /// </summary>
        /// <returns>Returns mcSupportedDevice response based on the given MC info, model name or mc family.
        /// When no mc family is given, the response also contains a device with no model name and MCFamily.AllDevices.
        /// On an internal error a failed response is returned.
        /// Refer to unit test for more detailed conditions</returns>
        public IResponse GetResponse()
        {
            MCSupportedDeviceResponse response;
            // The branches are checked in order of precedence. An MCInfo wins even when a model
            // name is also set, and in that branch the model name serves only as a label. The
            // family is used only when both MCInfo and model name are absent.
            try
            {
                if (mcSupportedDeviceRequest.MCInfo != null)
                {
                    response = GetMCSupportedDeviceFromMCInfo(mcSupportedDeviceRequest.MCInfo, mcSupportedDeviceRequest.ModelName);
                }
                else if (!string.IsNullOrEmpty(mcSupportedDeviceRequest.ModelName))
                {
                    // Reached only when MCInfo is null. An empty model name falls through to the
                    // family lookup.
                    response = GetMCSupportedDeviceForModelName(mcSupportedDeviceRequest.ModelName);
                }
                else
                {
                    response = GetMCSupportedDevicesForFamily(mcSupportedDeviceRequest.MCFamily);
                }
            }
            catch (Exception)
            {
                // Any exception from the lookups ends here, for example SingleOrDefault finding
                // two catalogue entries with the same Id. The failed response carries no devices.
                response = new MCSupportedDeviceResponse();
                response.ResponseResultCode = ResponseResultCode.Failed;
                response.ResponseResultReason = ResponseResultReason.InternalError;
            }

            return response;
        }

        private MCSupportedDeviceResponse GetMCSupportedDeviceFromMCInfo(MCInfo mcInfo, string modelName)
        {
            MCSupportedDeviceResponse response = new MCSupportedDeviceResponse();
            //  This is a certainly inelegant way to convert from MCInfo to MCFamily. This is very prone to future changes. The implementer of this class 
            //     already had to spend time studying the code and may not be able to forsee all the correct places for this code to be changed and to ensure 
            //     it will keep on working going forward.
            MCFamily mcFamily = MCFamily.Unknown;
            // Maps level and type to a family without touching the catalogue. A combination not
            // listed keeps Unknown, for example Level DistributedInkJet with Type Scanner, and so
            // does any level missing from the switch.
            switch (mcInfo.Level)
            {
                case MCLevel.Enterprise:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.EnterpriseMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.EnterpriseSfp;
                    }
                    else if (mcInfo.Type == MCType.Scanner)
                    {
                        mcFamily = MCFamily.EnterpriseScanner;
                    }
                    break;
                case MCLevel.DistributedInkJet:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.DistributedEnterpriseInkMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.DistributedEnterpriseInkSfp;
                    }
                    break;
                case MCLevel.DistributedLaserJet:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.DistributedEnterpriseLaserMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.DistributedEnterpriseLaserSfp;
                    }
                    break;
                case MCLevel.DesignjetAtlas:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.DesignjetAtlasMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.DesignjetAtlasSfp;
                    }
                    break;
                case MCLevel.DesignjetSirius:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.DesignjetSiriusMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.DesignjetSiriusSfp;
                    }
                    break;
                case MCLevel.Fleet:
                    // Fleet is the only level where every type other than MultiFunction, a Scanner
                    // included, becomes FleetAwareSfp.
                    mcFamily = mcInfo.Type == MCType.MultiFunction ? MCFamily.FleetAwareMfp : MCFamily.FleetAwareSfp;
                    break;
                case MCLevel.Zebra:
                    if (mcInfo.Type == MCType.MultiFunction)
                    {
                        mcFamily = MCFamily.ZebraMfp;
                    }
                    else if (mcInfo.Type == MCType.Printer)
                    {
                        mcFamily = MCFamily.ZebraSfp;
                    }
                    break;
                // Cdm and Ccd ignore the type entirely.
                case MCLevel.Cdm:
                    mcFamily = MCFamily.Cdm;
                    break;
                case MCLevel.Ccd:
                    mcFamily = MCFamily.Ccd;
                    break;
                default:
                    break;
            }

            // The model name is passed through from the request unchanged, even when it is null or
            // empty. The result is Success even when the family stayed Unknown.
            response.AddSupportedDevice(new MCDevice(modelName, mcFamily));
            response.ResponseResultCode = ResponseResultCode.Success;
            response.ResponseResultReason = ResponseResultReason.None;

            return response;
        }

        private MCSupportedDeviceResponse GetMCSupportedDeviceForModelName(string modelName)
        {
            MCSupportedDeviceResponse response = new MCSupportedDeviceResponse();

            // Detailed conditions for returning the correct device are in unit test  
            var device = GetMCSupportedDevices().SingleOrDefault(CompareNormalizedModelName(modelName));

            if (device == null)
            {
                // This fallback runs when no MC-attributed device matches, and it searches the
                // whole catalogue with the same normalized comparison. SingleOrDefault throws if
                // two entries share the Id, and GetResponse turns that into an InternalError.
                var nonMcDevice = MelteRo.Binding.DeviceManager.Instance.SupportedDevices.SingleOrDefault(CompareNormalizedModelName(modelName));

                if (nonMcDevice != null)
                {
                    MCFamily mcFamily = MCFamily.AllDevices;
                    // SingleFunction is tested before MultiFunction, so a device carrying both
                    // gets an SFP family. The Zebra attribute picks the Zebra variant, and its
                    // absence picks FleetAware. With neither function attribute the family stays
                    // AllDevices.
                    if (nonMcDevice.DeviceClassSpec.SupportedAttributes.Contains("SingleFunction"))
                        mcFamily = nonMcDevice.DeviceClassSpec.SupportedAttributes.Contains("Zebra") ? MCFamily.ZebraSfp : MCFamily.FleetAwareSfp;
                    else if (nonMcDevice.DeviceClassSpec.SupportedAttributes.Contains("MultiFunction"))
                        mcFamily = nonMcDevice.DeviceClassSpec.SupportedAttributes.Contains("Zebra") ? MCFamily.ZebraMfp : MCFamily.FleetAwareMfp;

                    // This reports the name exactly as the caller gave it. The MC match below
                    // reports the catalogue ProductName instead.
                    response.AddSupportedDevice(new MCDevice(modelName, mcFamily));
                    response.ResponseResultCode = ResponseResultCode.Success;
                    response.ResponseResultReason = ResponseResultReason.None;
                }
                else
                {
                    // The normalized name matches no device anywhere in the catalogue.
                    response.ResponseResultCode = ResponseResultCode.Failed;
                    response.ResponseResultReason = ResponseResultReason.NotMCSupportedDevice;
                }
            }
            else
            {
                response.AddSupportedDevice(ConvertToMCDevice(device));
                response.ResponseResultCode = ResponseResultCode.Success;
                response.ResponseResultReason = ResponseResultReason.None;
            }

            return response;
        }

        private static Func<MelteRo.Binding.OzDevice, bool> CompareNormalizedModelName(string modelName)
        {
            // Only the caller's name is normalized, by upper-casing with the invariant culture and
            // removing spaces, and it is then compared exactly to the device Id. For example,
            // "Laser Jet m507" becomes "LASERJETM507" and matches only an Id written that way. The
            // normalization is recomputed for every device tested.
            return (MelteRo.Binding.OzDevice d) => d.Id == modelName.ToUpperInvariant().Replace(" ", "");
        }

        private MCSupportedDeviceResponse GetMCSupportedDevicesForFamily(MCFamily mcFamily)
        {
            MCSupportedDeviceResponse mcSupportedDeviceResponse = new MCSupportedDeviceResponse();

            //Get the supported devices which has DI, DL, EN, FL, Oz Attributes and convert it to MCDevice
            IEnumerable<MelteRo.Binding.OzDevice> supportedDevices = GetMCSupportedDevices();

            //Filter device list based on family. If no family is mentioned, returns all MC devices. 
            if (supportedDevices != null && mcFamily != MCFamily.AllDevices)
            {
                // Where is deferred, so the catalogue is read and GetMCFamily runs per device only
                // when the loop below enumerates.
                supportedDevices = supportedDevices.Where((d) => GetMCFamily(d) == mcFamily);
            }

            //Convert ozDevice to MCDevice
            if (supportedDevices != null)
            {
                foreach (var ozDevice in supportedDevices)
                {
                    // Devices that GetMCFamily maps to AllDevices are left out; these are the
                    // digital senders reached through Oz, DJA, DJS or FL. When no family filter
                    // was applied, devices mapping to Unknown pass this check and are kept.
                    if (ConvertToMCDevice(ozDevice).MCFamily != MCFamily.AllDevices)
                    {
                        mcSupportedDeviceResponse.AddSupportedDevice(ConvertToMCDevice(ozDevice));
                    }
                }
            }

            //Case when no mc family is specified.
            if (mcFamily == MCFamily.AllDevices)
            {
                // A placeholder entry with no model name and the default MCFamily value is added
                // after the loop, only when all devices were requested.
                mcSupportedDeviceResponse.AddSupportedDevice(new MCDevice(null, default(MCFamily)));
            }

            //Assigned success on all cases. This allows user to check for ResponseResultReason incase of failure
            mcSupportedDeviceResponse.ResponseResultCode = ResponseResultCode.Success;
            // An empty result is still Success, as happens when no catalogue device maps to the
            // requested family.
            mcSupportedDeviceResponse.ResponseResultReason = ResponseResultReason.None;

            return mcSupportedDeviceResponse;
        }

        /// <summary>
        /// The catalogue is filtered lazily, and a device qualifies if it carries any one of these
        /// five attributes. Attributes outside this set, such as DJA, DJS or Zebra, are seen by
        /// GetMCFamily only on devices that also carry one of the five.
        /// </summary>
        private IEnumerable<MelteRo.Binding.OzDevice> GetMCSupportedDevices()
        {
            //This filter allows only to devices that has MC attributes
            return MelteRo.Binding.DeviceManager.Instance.SupportedDevices.Where((d) =>
                d.DeviceClassSpec.SupportsAttribute("DI") ||
                d.DeviceClassSpec.SupportsAttribute("DL") ||
                d.DeviceClassSpec.SupportsAttribute("EN") ||
                d.DeviceClassSpec.SupportsAttribute("FL") ||
                d.DeviceClassSpec.SupportsAttribute("Oz")
            );
        }

        /// <summary>
        /// The MCDevice takes the catalogue ProductName rather than the Id used for matching, plus
        /// the derived family.
        /// </summary>
        private MCDevice ConvertToMCDevice(MelteRo.Binding.OzDevice ozDevice)
        {
            return new MCDevice(ozDevice.ProductName, GetMCFamily(ozDevice));
        }

        /// <summary>
        /// Walks the attributes in the order the spec lists them and returns at the first case that
        /// settles a family. If a listed attribute fails all its checks, the switch breaks and the
        /// loop moves on to the next attribute. Example: a digital sender with attributes DI then
        /// EN and neither function flag gets nothing from DI, then EnterpriseScanner from EN. The
        /// same device with FL then EN returns AllDevices from FL before EN is seen.
        /// </summary>
        private MCFamily GetMCFamily(MelteRo.Binding.OzDevice ozDevice)
        {
            // This will get the MC family based on the attributes.Device can have more than one attribute
            // assiging the right mcFamily in such conditions
            foreach (var attribute in ozDevice.DeviceClassSpec.SupportedAttributes)
            {
                switch (attribute)
                {
                    case "DI":
                        // Every case tests SingleFunction before MultiFunction, so a device
                        // carrying both gets the SFP family of the first matching attribute.
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.DistributedEnterpriseInkSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.DistributedEnterpriseInkMfp;
                        }
                        break;
                    case "DL":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.DistributedEnterpriseLaserSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.DistributedEnterpriseLaserMfp;
                        }
                        break;
                    case "EN":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.EnterpriseSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.EnterpriseMfp;
                        }
                        else if (ozDevice.DeviceClassSpec.DeviceType == MelteRo.Binding.DeviceType.DigitalSender)
                        {
                            return MCFamily.EnterpriseScanner;
                        }
                        break;
                    case "Oz":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            // The Oz attribute maps to the legacy enterprise families, which are
                            // separate from the ones EN produces.
                            return MCFamily.EnterpriseLegacySfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.EnterpriseLegacyMfp;
                        }
                        else if (ozDevice.DeviceClassSpec.DeviceType == MelteRo.Binding.DeviceType.DigitalSender)
                        {
                            // AllDevices marks a digital sender that is not listed as an MC
                            // device. The family listing drops entries with this value.
                            return MCFamily.AllDevices;
                        }
                        break;
                    case "DJA":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.DesignjetAtlasSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.DesignjetAtlasMfp;
                        }
                        else if (ozDevice.DeviceClassSpec.DeviceType == MelteRo.Binding.DeviceType.DigitalSender)
                        {
                            return MCFamily.AllDevices;
                        }
                        break;
                    case "DJS":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.DesignjetSiriusSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.DesignjetSiriusMfp;
                        }
                        else if (ozDevice.DeviceClassSpec.DeviceType == MelteRo.Binding.DeviceType.DigitalSender)
                        {
                            return MCFamily.AllDevices;
                        }
                        break;
                    case "FL":
                        if (ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.FleetAwareSfp;
                        }
                        else if (ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.FleetAwareMfp;
                        }
                        else if (ozDevice.DeviceClassSpec.DeviceType == MelteRo.Binding.DeviceType.DigitalSender)
                        {
                            return MCFamily.AllDevices;
                        }
                        break;
                    // Zebra has no digital-sender branch, so a Zebra device without a function
                    // attribute falls through to later attributes or to Unknown.
                    case"Zebra":
                        if(ozDevice.DeviceClassSpec.SupportsAttribute("SingleFunction"))
                        {
                            return MCFamily.ZebraSfp;
                        }
                        else if(ozDevice.DeviceClassSpec.SupportsAttribute("MultiFunction"))
                        {
                            return MCFamily.ZebraMfp;
                        }
                        break;
                }
            }

            // Reached when no attribute matches a switch case or every matching case broke out
            // without a family.
            return MCFamily.Unknown;
        }
    }
}
