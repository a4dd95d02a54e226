/*
 * For Set requests to two specific laser models, trims the request down to one 802.1x
 * authentication method item. The method kept is the first one set to "True" in the order TLS,
 * PEAP, EAP-MD5, MS-CHAPv2. The other three items are removed from the request, whether their
 * values were True or False. Other models and other operations pass through unchanged, and Process
 * always returns true.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using EapNetworkLib;
using MelteRo;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Dot1xHerbs
{
    class PreferencesAuthMethods : McoRequestProcessor
    {
        public PreferencesAuthMethods(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            if (operationType == RequestOperationType.Set)
            {
                // Model names are compared exactly, so any other spelling or letter case skips all
                // trimming.
                if ((mcoRequest.DeviceInformation.ModelName == "HP Laser MFP 432") || (mcoRequest.DeviceInformation.ModelName == "HP Laser 408"))
                {
                    // authmethodsenabledlist is list of enabled auth methods.
                    IReadOnlyCollection<Mco> mcosList = mcoRequest.Mcos;
                    List<String> authmethodsenabledlist = new List<String>();
                    
                    Mco dot1xtlsEnabledMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xTlsEnabled"));
                    Mco dot1xpeapEnabledMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xPeapEnabled"));
                    Mco dot1xeapmd5EnabledMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xEapMD5Enabled"));
                    Mco dot1xeapmschapv2EnabledMco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xEapMsChapV2Enabled"));

                    // Collects the name of every object whose value prints as "True", not only the
                    // four method items. Only those four names are checked below.
                    foreach (Mco mco in mcosList)
                    {
                        if (mco.Value != null && mco.Value.ToString() == "True")
                        {
                            authmethodsenabledlist.Add(mco.Name.ToString());
                        }
                    }

                    // Example: PEAP and MD5 are "True" and TLS is "False". TLS is not in the list,
                    // so the PEAP branch runs and removes the TLS, MD5 and MS-CHAPv2 items,
                    // leaving PEAP alone. If no method is "True", nothing is removed.
                    if (authmethodsenabledlist.Contains("Dot1xTlsEnabled"))
                    {
                        // Removed items are dropped even when their value was False, so the
                        // outgoing request carries no value for them at all.
                        mcoRequest.mcos.Remove(dot1xpeapEnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmd5EnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmschapv2EnabledMco);
                    }
                    else if (authmethodsenabledlist.Contains("Dot1xPeapEnabled"))
                    {
                        mcoRequest.mcos.Remove(dot1xtlsEnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmd5EnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmschapv2EnabledMco);
                    }
                    else if (authmethodsenabledlist.Contains("Dot1xEapMD5Enabled"))
                    {
                        mcoRequest.mcos.Remove(dot1xtlsEnabledMco);
                        mcoRequest.mcos.Remove(dot1xpeapEnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmschapv2EnabledMco);
                    }
                    else if (authmethodsenabledlist.Contains("Dot1xEapMsChapV2Enabled"))
                    {
                        mcoRequest.mcos.Remove(dot1xtlsEnabledMco);
                        mcoRequest.mcos.Remove(dot1xpeapEnabledMco);
                        mcoRequest.mcos.Remove(dot1xeapmd5EnabledMco);
                    }
                }
            }
            return true;
        }
    }
}
