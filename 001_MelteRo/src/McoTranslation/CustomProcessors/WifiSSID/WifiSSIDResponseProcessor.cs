using MelteRo;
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
    public class WifiSSIDResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WifiSSIDResponseProcessor"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public WifiSSIDResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Beginnings the contract translate for WiFi SSID.
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        public override bool Process(string mcoName)
        {
            // Only Get responses are decoded. Set responses keep the device's value.
            if (operationType == RequestOperationType.Get)
            {
                string mcoValue = string.Empty;
                var findingMpMediaSourceSizeResponseMcoObject = mcoResponse.McoResponses.Keys.FirstOrDefault(r => r.Name == "WirelessStation");
                System.Collections.Generic.List<Mco> submcoList;
                // A missing WirelessStation item throws, since there is no catch here.
                if (findingMpMediaSourceSizeResponseMcoObject.Value == null)
                {
                    submcoList = new System.Collections.Generic.List<Mco>();
                    findingMpMediaSourceSizeResponseMcoObject.Value = submcoList;
                }
                else
                {
                    submcoList = findingMpMediaSourceSizeResponseMcoObject.Value as System.Collections.Generic.List<Mco>;
                }
                foreach (var submco in submcoList)
                {
                    if (submco.Name == "WifiSSID")
                    {
                        mcoValue = submco.Value.ToString();
                        // Inverse of WifiSSIDRequestprocessor.ToHexString.
                        submco.Value = FromHexString(mcoValue); //FromHexString() function to convert hexadecimal value to string value
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Convert from the Hex string.
        /// </summary>
        /// <param name="hexString">The hex string.</param>
        public static string FromHexString(string hexString)
        {
            // Reads two characters per byte, e.g. "6162" gives "ab". An odd trailing character is
            // dropped. A non-hex pair throws FormatException, and invalid UTF-8 becomes U+FFFD.
            var Bytes = new byte[hexString.Length / 2];
            for (var i = 0; i < Bytes.Length; i++)
            {
                Bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return Encoding.UTF8.GetString(Bytes);
        }
    }
}
