using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;
using System.Text;

namespace McoTranslation.CustomProcessors.WifiSSID
{
    /// <summary>
    /// Responsible for Processing for Wifi SSID.
    /// </summary>
    public class  WifiSSIDRequestprocessor : McoRequestProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WifiSSIDRequestprocessor"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO request.</param>
        /// <param name="operationType">Type of the operation.</param>
        public WifiSSIDRequestprocessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Beginnings the contract translate for WiFi SSID
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        /// <returns>
        /// true or false indicating success or failure
        /// </returns>
        public override bool Process(string mcoName)
        {
            // Only Set requests are encoded. There is no catch, so a missing WirelessStation item
            // or a null sub-MCO value throws out of Process.
            if (operationType == RequestOperationType.Set)
            {
                var requestmcos = mcoRequest.Mcos.FirstOrDefault(i => i.Name.Equals("WirelessStation"));
                string mcoValue = string.Empty;
                System.Collections.Generic.List<Mco> subMcosList;
                // Attaches an empty list so the item always carries one, even with nothing to
                // encode.
                if (requestmcos.Value == null)
                {
                    subMcosList = new System.Collections.Generic.List<Mco>();
                    requestmcos.Value = subMcosList;
                }
                else
                {
                    subMcosList = requestmcos.Value as System.Collections.Generic.List<Mco>;
                }
                foreach (var subMco in subMcosList)
                {
                    if (subMco.Name == "WifiSSID")
                    {
                        mcoValue = subMco.Value.ToString();
                        // The SSID is sent as hex of its UTF-8 bytes, e.g. "ab" becomes "6162".
                        subMco.Value = ToHexString(mcoValue); //ToHexString() function to Convert string value to Hexaecimal value
                    }
                    if (subMco.Name == "WEPMode")
                    {
                        foreach (var submcoparamater in subMco.Value as System.Collections.Generic.List<Mco>)
                        {
                            if (submcoparamater.Name == "WEPKey")
                            {
                                string wepKey = submcoparamater.Value.ToString();
                                // Only keys of 5 or 13 characters, the 40- and 104-bit WEP
                                // lengths, are hex-encoded. Other lengths are sent as entered.
                                if (wepKey.Length == 5 || wepKey.Length == 13)
                                {
                                    submcoparamater.Value = ToHexString(wepKey);
                                }
                            }
                        }
                    }
                    // The passphrase is always hex-encoded, whatever its length.
                    if (subMco.Name == "WPAPesonal")
                    {
                        foreach (var subparmenter in subMco.Value as System.Collections.Generic.List<Mco>)
                        {
                            if (subparmenter.Name == "WPAPassPhrase")
                            {
                                string wpaPasPhrasKey= subparmenter.Value.ToString();
                                subparmenter.Value = ToHexString(wpaPasPhrasKey);
                            }
                        }
                    }
                }
                mcoRequest.AddMco(requestmcos);
            }
            return true;
        }

        /// <summary>
        /// Converts to hexa decimal the string.
        /// </summary>
        /// <param name="str">The string.</param>
        public static string ToHexString(string str)
        {
            // Two uppercase hex digits per UTF-8 byte, so "é" gives "C3A9". Empty input gives an
            // empty string, and null makes GetBytes throw.
            var sb = new StringBuilder();

            var bytes = Encoding.UTF8.GetBytes(str);
            foreach (var t in bytes)
            {
                sb.Append(t.ToString("X2"));
            }

            return sb.ToString();
        }
    }
}
