/*
 * Splits HomeScreenWallpaper out of the WallpaperCustomization item for a Set request, and puts it
 * back into that item in the response. The request processor removes the child and copies its
 * value into the HomeScreenWallpaper definition taken from the EnterpriseMfp catalog. That
 * standalone item is inserted at the front of the request. The response processor moves it back to
 * the start of the WallpaperCustomization value, drops its separate response, and maps a
 * missing-image fault to Failed with InvalidInput. Both processors log and swallow exceptions and
 * return true.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.WallpaperCustomization
{
    public class WallpaperCustomizationRequestProcessor : McoRequestProcessor
    {
        public WallpaperCustomizationRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        static protected readonly IEapLogger Log = EapLog.McoTranslationLog;

        public override bool Process(string mcoName)
        {
            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // Any exception, including a missing WallpaperCustomization item, is logged, and
                // the request is left as far as it had been changed.
                try
                {
                    // Filling the request with in order mcos. And according to order Separating mco value for api call.
                    var mcoValues = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("WallpaperCustomization")).Value as List<Mco>;
                    // Null when the child is absent; the catalog item then receives a null value.
                    String homeScreenWallpaper = mcoValues.FirstOrDefault(a => a.Name.Equals("HomeScreenWallpaper"))?.Value.ToString();
                    // List.Remove returns false and leaves the list unchanged when it is given
                    // null because the child is missing.
                    mcoValues.Remove(mcoValues.FirstOrDefault(a => a.Name.Equals("HomeScreenWallpaper")));
                    mcoRequest.mcos.FirstOrDefault(a => a.Name.Equals("WallpaperCustomization")).Value = mcoValues;
                    // Uses the catalog's HomeScreenWallpaper definition instead of the child
                    // removed above.
                    Mco homeScreenWallpaperMco = McoHelper.GetMcos(MCFamily.EnterpriseMfp).FirstOrDefault(m => m.Name.Equals("HomeScreenWallpaper"));
                    homeScreenWallpaperMco.Value = homeScreenWallpaper;
                    // Index 0 puts the wallpaper item ahead of WallpaperCustomization and every
                    // other item in the request.
                    McoRequest.mcos.Insert(0, homeScreenWallpaperMco);
                }
                catch (Exception ex)
                {
                    Log.Error("Error Occured in WallpaperCustomization request Processor: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
                }
            }
            return true;
        }
    }

    public class WallpaperCustomizationResponseProcessor : McoResponseProcessor
    {
        public WallpaperCustomizationResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                Mco wallpaperCustom_Mco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "WallpaperCustomization");
                Mco homeScreenWallpaper_Mco = this.mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "HomeScreenWallpaper");
                // if HomeScreenWallpaper is removed and added again to the node list and the mco value is null, value is removed from dictionary in getresponses.
                if (homeScreenWallpaper_Mco != null)
                {
                    // Reinserted as the first child, whatever its position was in the original
                    // request.
                    var wallpaperCustom = wallpaperCustom_Mco.Value as List<Mco>;
                    wallpaperCustom.Insert(0, homeScreenWallpaper_Mco);
                    // Its separate response entry is dropped, so only WallpaperCustomization
                    // reports it.
                    this.mcoResponse.RemoveMcoResponse("HomeScreenWallpaper");
                    wallpaperCustom_Mco.Value = wallpaperCustom;
                }
                var response= mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                // Reads the FaultDetail key; when there is no details collection or no such key,
                // the mapping is skipped.
                if (response.Value.ResultDetails?["FaultDetail"] != null)
                {
                    // Matches a fixed substring of the device's fault text, so this check depends
                    // on that exact wording.
                    if(response.Value.ResultDetails["FaultDetail"].Contains("Couldnot found the wallpaper image to apply the settings."))
                    {
                        response.Value.ResultCode = McoResultCode.Failed;
                        response.Value.ResultReason = McoResultReason.InvalidInput;
                    }
                }
            }
            catch (Exception ex)
            {
                // Null-conditionals on the device record keep the logging itself from throwing
                // when device information is missing.
                EapLog.McoTranslationLog.Error("model=" + this.mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + this.mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ",  exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
            }

            return true;
        }
    }
}
