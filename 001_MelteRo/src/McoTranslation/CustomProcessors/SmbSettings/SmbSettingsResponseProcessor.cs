/*
 * Rewrites the result of one named device response when its failure details carry a SOAP fault
 * reporting an internal processing error. Such a result becomes a failed, invalid-input result
 * whose details hold only the extracted fault text. The response object is changed in place, and
 * processing always reports success.
 */
using System;
using System.Linq;
using log4net;
using MelteRo;
using System.Collections.Specialized;

namespace McoTranslation.CustomProcessors.SmbSettings
{
    public class SmbSettingsResponseProcessor : McoResponseProcessor
    {     
        public SmbSettingsResponseProcessor(McoTranslation.Message.McoDeviceResponse mcoResponse, RequestOperationType operationType)
        : base(mcoResponse, operationType)
        {
        }

        public override bool Process(String mcoName)
        {
            var mcoReponseResult = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));

            var returnValue = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));

            string soapFaultContent = string.Empty;
            if(returnValue.Value.ResultDetails?["FailureDetails"] != null)
            {
                string failureDetails = returnValue.Value.ResultDetails?["FailureDetails"];
                if (failureDetails.Contains("Soap fault:"))
                {
                    // Takes the text from the fault label up to the fault XML; if that marker is
                    // missing (IndexOf gives -1) or comes before the label, the rest of the string
                    // is taken. For example, "Soap fault: bad - <s:Fault" yields " bad ".
                    int startIndex = failureDetails.IndexOf("Soap fault:");
                    int endIndex = failureDetails.IndexOf("- <s:Fault");
                    if (endIndex < startIndex)
                        endIndex = failureDetails.Length;
                    soapFaultContent = failureDetails.Substring(startIndex, endIndex - startIndex).Replace("Soap fault:", "");
                }

                // Other fault texts leave the result untouched.
                if (!String.IsNullOrEmpty(soapFaultContent) && soapFaultContent.Contains("The service cannot comply with the request due to internal processing errors"))
                {
                    returnValue.Value.ResultCode = McoTranslation.Message.McoResultCode.Failed;
                    returnValue.Value.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    // The new collection drops any other detail keys and keeps only the extracted
                    // fault text.
                    returnValue.Value.ResultDetails = new NameValueCollection();
                    returnValue.Value.ResultDetails.Add("FailureDetails", soapFaultContent);
                }
            }

            return true;
        }
    }
}
