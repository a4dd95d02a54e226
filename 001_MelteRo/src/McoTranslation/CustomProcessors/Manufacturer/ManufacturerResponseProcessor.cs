using System;
using System.Linq;

using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using McoTranslation.Utility;

namespace McoTranslation.CustomProcessors.Manufacturer
{
    internal class ManufacturerResponseProcessor : McoResponseProcessor
    {
        public ManufacturerResponseProcessor(McoDeviceResponse mcoResponse, MelteRo.RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {

        }


        /// <summary>
        /// Any exception, including a missing Manufacturer or FirmwareDateCodeSnmp entry, makes
        /// this return false.
        /// </summary>
        public override bool Process(string mcoName)
        {
            try
            {
                ExtractManufacturerString(mcoName);
                return true;
            }
            catch (Exception )
            {
                // No logging as errors are expected when the MCO is not supported
                return false;
            }
        }


        /// <summary>
        /// Checks the MCO value to determine if Manufacturer is extracted from FirmwareDateCodeSnmp and process accordingly
        /// </summary>
        /// <param name="mcoName">mco to identify the MCO name specificed in the request</param>
        public void ExtractManufacturerString(string mcoName)
        {
            string strManufacturer = null;
            string strManufacturerName = null;
           
            // Both entries are dereferenced below without null checks, so both must be present or
            // Process returns false.
            Mco objOrigMFGResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "Manufacturer");
            Mco objFWCodeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "FirmwareDateCodeSnmp");

            // Process Manufacturer string only if it is not a error or Not supported string
            if (objOrigMFGResponse.Value != null)
            {
                // The Manufacturer reply takes priority. The firmware code is read only when
                // Manufacturer has no value.
                strManufacturer = objOrigMFGResponse.Value.ToString();
                // Without a MANUFACTURER: or MFG: marker the name stays null, and Manufacturer is
                // then reported as null.
                if (strManufacturer.Contains("MANUFACTURER:") || strManufacturer.Contains("MFG:"))
                {
                    strManufacturerName = ManufacturerName(objOrigMFGResponse);
                }
            }
            else
            {
                if (objFWCodeResponse.Value != null)
                {
                    strManufacturer = objFWCodeResponse.Value.ToString();
                    // The firmware string is also accepted when it carries IXVEVO without any
                    // prefix.
                    if (strManufacturer.Contains("MANUFACTURER:") || strManufacturer.Contains("MFG:") || strManufacturer.Contains("IXVEVO"))
                    {
                        strManufacturerName = ManufacturerName(objFWCodeResponse);
                    }
                }
                else
                {
                    // Clean up Manufacturer MCO Response
                    objOrigMFGResponse.Value = null;
                }
                mcoResponse.RemoveMcoResponse(objFWCodeResponse);
            }

            // Marked Success even when no name could be extracted.
            objOrigMFGResponse.Value = strManufacturerName;           
            mcoResponse.UpdateMcoResponse(objOrigMFGResponse, new McoResponseResult { ResultCode = McoResultCode.Success, ResultReason = McoResultReason.None });

            // Clean up FWCode MCO Response from other Manufacturer MCO response handler
            mcoResponse.RemoveMcoResponse(objFWCodeResponse);
        }


        /// <summary>
        /// Manufacturer Name is extraced from Manufacturer MCO Response received from device.
        /// This function extracts just the Manufacturer name string.
        /// </summary>
        /// <param name="manufacturerResponse">Manufacturer MCO response from device</param>
        /// <returns>string containing the Manufacturer name</returns>
        public string ManufacturerName(Mco manufacturerResponse)
        {
            // If none of the three markers is present, the Substring below gets a length of -1 and
            // throws. The callers only pass strings that contain a marker.
            int nameStartIndex = 0;

            int mIdx = -1;
            int semiIdx = -1;

            string manufacturer = manufacturerResponse.Value.ToString();

            // MANUFACTURER: is tried first, so a string that holds both markers is read from
            // MANUFACTURER:.
            if (manufacturer.Contains("MANUFACTURER:"))
            {
                mIdx = manufacturer.IndexOf("MANUFACTURER:");
                if (mIdx != -1)
                {
                    // The ';' search starts at the marker, so semicolons earlier in the string are
                    // ignored.
                    semiIdx = manufacturer.IndexOf(';', mIdx);
                    if (semiIdx == -1)
                    {
                        // If ';' is absent in the MCO value, the parsing for string should
                        // goto the maximum length of the string
                        semiIdx = manufacturer.Length;
                    }
                    // 13 is length of 'MANUFACTURER:'
                    nameStartIndex = (mIdx + 13);
                }
            }
            else if (manufacturer.Contains("MFG:"))
            {
                // Example: "MFG:ABC ;MDL:X" gives mIdx 0, semiIdx 8 and start 4, so Substring(4,
                // 4) is "ABC " and the trim makes it "ABC".
                mIdx = manufacturer.IndexOf("MFG:");
                if (mIdx != -1)
                {
                    semiIdx = manufacturer.IndexOf(';', mIdx);
                    if (semiIdx == -1)
                    {
                        // If ';' is absent in the MCO value, the parsing for string should
                        // goto the maximum length of the string
                        semiIdx = manufacturer.Length;
                    }
                    // 4 is length of 'MFG:'
                    nameStartIndex = (mIdx + 4);
                }
            }
            else
            {
                mIdx = manufacturer.IndexOf("IXVEVO");
                if (mIdx != -1)
                {
                    // The name ends at the next space and includes IXVEVO itself, so "IXVEVO
                    // 100" yields "IXVEVO".
                    semiIdx = manufacturer.IndexOf(' ', mIdx);
                    if (semiIdx == -1)
                    {
                        semiIdx = manufacturer.Length;
                    }
                    // No prefix is found, copy from the name onwards
                    nameStartIndex = mIdx;
                }
            }

            // Remove empty spaces in the beginning and end
            return (manufacturer.Substring(nameStartIndex, (semiIdx - nameStartIndex)).Trim());
        }
    }
}
