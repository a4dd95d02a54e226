using MelteRo;
using EapNetworkLib;
using Jose;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MCVersion = McoCommonLib.MCVersion;

namespace McoTranslation.CustomProcessors.VPNProfile
{
    public class VPNProfileRequestProcessor : McoRequestProcessor
    {
        private const string vpnProfileUrl = "/cdm/vpn/v1/profiles";
        private const string vpnCapabilityUrl = "/cdm/vpn/v1/capabilities";
        private const string HPProfile = "HPProfile";
        private const string maxProfilesSupported = "maxProfilesSupported";
        public VPNProfileRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        static protected readonly IEapLogger Log = EapLog.McoTranslationLog;
        /// <summary>
        /// Prepares a VPN profile Set for a CDM device by reading the device's capabilities and
        /// existing profiles first. If the profile count already equals the maximum, the item is
        /// flagged with MaxProfileLimitReached and processing stops; VPNProfileResponseProcessor
        /// later turns that flag into a failure. Otherwise, in each profile holding an HPProfile
        /// value, every complex child is rewrapped as a ProfileConfiguration item. A Version item
        /// read from the capabilities is then appended. FrameMco builds those items, and
        /// ReturnValue reads one field from a device JSON document.
        /// </summary>
        public override bool Process(string mcoName)
        {
            var profileConfig = new List<Mco>();
            if (this.operationType == RequestOperationType.Set)
            {
                Log.Debug("VPNProfileRequestProcessor started executing.");
                Mco vpnMco = McoRequest.mcos.FirstOrDefault(a => a.Name.Equals(mcoName));
                var value = vpnMco.Value as List<Mco>;
                // One device call for the capabilities document; the same URL is fetched again
                // below to read version.
                var maximumProfiles = ReturnValue(vpnCapabilityUrl, maxProfilesSupported);
                JToken jToken = JObject.Parse(GetCdmUrl.GetCdmUrlRequestProcessor.GetValuesFromDevice(vpnProfileUrl, mcoRequest));
                // Equality, not greater-or-equal: with maxProfilesSupported 4, four existing
                // profiles stop the request, while five would not.
                if (jToken.SelectTokens("profiles[*]").Count() == (int)maximumProfiles)
                {
                    vpnMco.AddParameter("MaxProfileLimitReached", "true");
                    // Returning false skips the reshaping and the Version item; the flag sits on
                    // the request item itself, where the response side reads it.
                    return false;
                }
                value.ToList().ForEach(vpn =>
                {
                    (vpn.Value as Collection<List<Mco>>).ToList().ForEach(profile =>
                    {
                        if (profile.Any(p => p.Value.Equals(HPProfile)))
                        {
                            // Iterates over a copy made by ToList, so the profile list can be
                            // changed inside the loop.
                            profile.ToList().ForEach(hpDetails =>
                            {
                                if (hpDetails.Type == McoType.Complex)
                                {
                                    // A fresh list for each complex child, holding that child's
                                    // own items.
                                    profileConfig = new List<Mco>();
                                    foreach (var profileCon in hpDetails.Value as List<Mco>)
                                    {
                                        profileConfig.Add(profileCon);
                                    }
                                    var profileMco = FrameMco("ProfileConfiguration", profileConfig, McoType.Complex, CapabilityValueType.McoSet,
                                                 "profileFile");
                                    // The complex item is removed and its replacement appended at
                                    // the end of the profile, so the item's position in the
                                    // profile changes.
                                    profile.Remove(hpDetails);
                                    profile.Add(profileMco);
                                }
                            });
                        }
                    });
                });
                // Kept as the raw JToken, so the Version item's value is a JToken rather than a
                // string.
                var version = ReturnValue(vpnCapabilityUrl, "version");
                Mco versionMco = FrameMco("Version", version, McoType.Simple, CapabilityValueType.String, "version");
                value.Add(versionMco);
                vpnMco.Value = value;
            }
            return true;
        }
        /// <summary>
        /// Builds a read-write item whose identifier is the given relative path and whose relative
        /// category is empty; the caller chooses the item type and the capability value type.
        /// </summary>
        public static Mco FrameMco(string mcoName, object value, McoType type, CapabilityValueType mcoType, string path)
        {
            var mco = new Mco(mcoName, value, type);
            mco.Metadata = new McoMetadata(new Metadata
            {
                Identifier = new Identifier() { relative = true, relativeSpecified = true, Value = path },
                Category = new Category() { relative = true, relativeSpecified = true, Value = string.Empty },
                MCVersion = new MCVersion() { Start = "0.0" },
                Capability = new Capability() { Access = CapabilityAccess.ReadWrite, ValueType = mcoType },
            });
            return mco;
        }
        /// <summary>
        /// Fetches url from the device on each call and returns the token at path, or null when
        /// that path is absent.
        /// </summary>
        public JToken ReturnValue(string url, string path)
        {
            JToken jToken = JObject.Parse(GetCdmUrl.GetCdmUrlRequestProcessor.GetValuesFromDevice(url, mcoRequest));
            return jToken.SelectToken(path);
        }
    }
}
