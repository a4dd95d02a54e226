/*
 * Converts text to and from Base64, using UTF-8 for the string-to-byte step in both directions, so
 * the two methods round-trip any string.
 */
using System;
using System.Text;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public class EncodeDecode
    {
        public string EncodeTo64(string toEncode)
        {
           byte[] toEncodeAsBytes = System.Text.Encoding.UTF8.GetBytes(toEncode);
           string returnValue = Convert.ToBase64String(toEncodeAsBytes);
           return returnValue;
        }

        public string DecodeFrom64(string encodedData)
        {
           // Throws FormatException when the input is not valid Base64.
           byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);

           string returnValue = System.Text.UTF8Encoding.UTF8.GetString(encodedDataAsBytes);
           return returnValue;
        }
    }
}
