/*
 * Re-decodes the text value of the MCO named by mcoName by encoding the string with
 * Encoding.Default and reading the bytes back as UTF-8. Null or empty values are left alone. An
 * encoder or decoder fallback error during the conversion is logged with the device's model and
 * serial, and the original value stays. Any other exception reaches Process, is logged the same
 * way and makes it return false.
 */
using System.Linq;
using MelteRo;
using System.Text;
using EapNetworkLib;
using System;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.ControlPanelDisplayText
{
    internal class ControlPanelDisplayTextResponseProcessor : McoResponseProcessor
    {
        public ControlPanelDisplayTextResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                ProcessUnicodeConversion(mcoName);
                return true;
            }
            catch (Exception ex)
            {
                EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + this.GetType().Name + ",  exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// This reads the response entry named by mcoName.
        /// </summary>
        private void ProcessUnicodeConversion(string mcoName)
        {
            var mco = McoResponse.McoResponses.FirstOrDefault(m => m.Key.Name == mcoName).Key;
            var value = mco.Value;
            if (value != null)
            {
                var strValue = value.ToString();
                if (!string.IsNullOrEmpty(strValue))
                {
                    try
                    {
                        // Example: if Encoding.Default is a Western single-byte code page and the
                        // string holds UTF-8 bytes shown one character per byte, such as "Ã©", the
                        // round trip yields "é". Where Encoding.Default is UTF-8, the text comes
                        // back unchanged.
                        var bytes = Encoding.Default.GetBytes(strValue);
                        string strDisplayText = Encoding.UTF8.GetString(bytes);
                        mco.Value = strDisplayText;
                    }
                    catch (Exception ex)
                        when (ex is EncoderFallbackException || ex is DecoderFallbackException || ex is EncoderFallbackException)
                    {
                        EapLog.McoTranslationLog.Error("model=" + mcoResponse.ResolvedDeviceInformation?.ModelName + ", serial=" + mcoResponse.ResolvedDeviceInformation?.SerialNumber + ", processor=" + GetType().Name + ",  exception=" + ex.GetType().Name + ", exception message=" + ex.Message);
                    }
                }
            }
        }
    }
}
