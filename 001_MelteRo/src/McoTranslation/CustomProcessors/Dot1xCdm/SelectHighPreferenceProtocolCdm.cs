/*
 * Before a Set request goes out, chooses which 802.1x protocols stay on by rank. Each request
 * object whose value prints as "True" is ranked: the wired or wireless TLS items count as High,
 * and the wireless PEAP item counts as Medium. A High rank forces the wired PEAP, wireless LEAP
 * and wireless PEAP items to "False". Failing that, a Medium rank forces wireless LEAP and
 * wireless TLS to "False". Objects are changed in place rather than removed, and Process always
 * returns true.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;

namespace McoTranslation.CustomProcessors.Dot1xCdm
{
    class SelectHighPreferenceProtocolCdm : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public SelectHighPreferenceProtocolCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            EapLog.MelteRoraryLog.Debug("Started SelectHighPreferenceProtocolCdm RequestProcessor");
            if (operationType == RequestOperationType.Set)
            {
                // Keys are object names. Add throws on a repeated name, so two enabled request
                // objects with the same TLS or PEAP name end Process with an exception.
                Dictionary<string, string> prefernce = new Dictionary<string, string>();
                Mco EapMethodTLSmco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xTlsEnabled"));
                Mco EapMethodPEAPmco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("Dot1xPeapEnabled"));
                Mco wirelessEapToggleTLSmco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("WirelessDot1xTLSProtocol"));
                Mco wirelessEapToggleLEAPmco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("WirelessDot1xLeapProtocol"));
                Mco wirelessEapTogglePEAPmco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("WirelessDot1xPeapProtocol"));
                mcoRequest.mcos.ToList().ForEach(mco =>
                {
                    // The comparison is on the string form. A bool true prints as "True" and
                    // matches, but a lower-case string "true" does not.
                    if (mco.Value?.ToString() == "True")
                    {
                        if (mco.Name.Equals("Dot1xTlsEnabled") || (mco.Name.Equals("WirelessDot1xTLSProtocol")))
                        {
                            prefernce.Add(mco.Name, "High");
                        }
                        if (mco.Name.Equals("WirelessDot1xPeapProtocol"))
                        {
                            prefernce.Add(mco.Name, "Medium");
                        }
                    }
                });
                // Example: wired TLS "True" and wireless PEAP "True" give one High and one Medium.
                // High wins, so wireless PEAP is set to "False" even though it was requested.
                if (prefernce.ContainsValue("High"))
                {
                    if (EapMethodPEAPmco != null) { EapMethodPEAPmco.Value = "False"; }
                    if (wirelessEapToggleLEAPmco != null) { wirelessEapToggleLEAPmco.Value = "False"; }
                    if (wirelessEapTogglePEAPmco != null) { wirelessEapTogglePEAPmco.Value = "False"; }
                    EapLog.MelteRoraryLog.Debug("Disabling PEAP/LEAP protocol if only TLS protocol needs to enabled as it is having higher precendence");
                }
                else if (prefernce.ContainsValue("Medium"))
                {
                    if (wirelessEapToggleLEAPmco != null) { wirelessEapToggleLEAPmco.Value = "False"; }
                    if (wirelessEapToggleTLSmco != null) { wirelessEapToggleTLSmco.Value = "False"; }
                    EapLog.MelteRoraryLog.Debug("Disabling LEAP/TLS protocol when user requested to enabled only PEAP protocol for 802.1x Wireless");
                }
            }
            return true;
        }
    }
}
