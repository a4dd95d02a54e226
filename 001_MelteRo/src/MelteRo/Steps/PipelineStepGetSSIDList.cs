using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelteRo.Steps
{
    /// <summary>
    /// Pipeline step that turns the '|' separated hex SSID list from the previous step into
    /// readable names, keeping the same order and separator.
    /// </summary>
    class PipelineStepGetSSIDList : PipelineStep
    {
        /// <summary>
        /// Main execution code for PipelineStepGetSSIDList
        /// Steps performed:
        ///     Read the '|' separated list of hex encoded SSIDs from the previous step.
        ///     Decode each SSID to text.
        ///     Return the decoded SSIDs joined by '|'.
        /// </summary>
        /// <param name="stepResult"></param>
        /// <returns></returns>
        protected override bool Execute(out object stepResult)
        {
            string result;
            string hexString;

            List<string> listSSID;

            if (Pipeline.LastResult == null) // must be from pipeline
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = string.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            else
            {
                result = string.Empty;
                hexString = Pipeline.LastResult.ToString();
                listSSID = FromHexString(hexString);
                // Items that failed to decode were dropped in FromHexString, so the output can
                // hold fewer names than the input.
                result = string.Join("|",listSSID);
                stepResult = result;
                return true;
            }
        }

        public List<string> FromHexString(string hexString)
        {
            // An empty input still yields one empty item; indexing its first character throws, so
            // that item is logged and skipped.
            var arraySSID = hexString.Split('|');
            var listSSID = new List<string>();
            foreach (var arrayItem in arraySSID)
            {
                string analyzedString = "Unnamed Network";
                try
                {
                    // A first digit of 0 marks an unnamed network and it keeps the placeholder
                    // text; any other first character is decoded as hex.
                    if (arrayItem[0] != '0')
                    {
                        // Two hex digits per byte, so "414243" gives 3 bytes, "ABC"; an odd
                        // trailing digit is ignored.
                        byte[] bytes = new byte[arrayItem.Length / 2];
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(arrayItem.Substring(i * 2, 2), 16);
                        }

                        analyzedString = System.Text.Encoding.UTF8.GetString(bytes);
                    }

                    // Reached only when parsing succeeded, so a bad item never adds a placeholder.
                    listSSID.Add(analyzedString);
                }
                catch (Exception e)
                {
                    Log.Error("Xml Document is empty" + e.Message);
                }
            }

            return listSSID;
        }
    }
}
