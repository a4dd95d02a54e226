/*
 * Fetches storage XML from the device with NetworkManager.GetXmlRestValue and reports whether any
 * disk is lockable, using the model string held in the previous step's result. When a getTicket
 * parameter is present, the request uses the url and selector parameters; otherwise it reads
 * "/security" with the configured xpath. Only when the model is null, empty, or 8 to 32 characters
 * long is the response parsed. A disk with Lockable true makes the model the result; otherwise,
 * and for any other model length, the result is the boolean false. A port that is not an integer
 * throws XmlRestSettingException.
 */
using System;
using System.Management.Instrumentation;
using System.Xml.Linq;
using System.Xml.XPath;
using MelteRo.Metadata;
using MelteRo.Pipes;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step checks via XmlRest calls whether the device has a lockable storage disk
    /// </summary>
    internal class PipelineStepGetSecureDiskJedi : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // "." is the XPath for the context node and is sent as the selection xpath of the
            // ticketed request.
            var emptyString = ".";
            //conditions the device against which to call discDrive
            var model = (string)Pipeline.LastResult;

            // TryGetValue leaves an entry null when that parameter is missing.
            object rawUrl, port, scheme, rawXpath, rawGetTicket, rawSetTicket, rawContentTypeHeader, rawReturnNull, rawSelectorName, rawSelectorValue;
            Pipeline.Parameters.TryGetValue("url", out rawUrl);
            Pipeline.Parameters.TryGetValue("port", out port);
            Pipeline.Parameters.TryGetValue("scheme", out scheme);
            Pipeline.Parameters.TryGetValue("xpath", out rawXpath);
            Pipeline.Parameters.TryGetValue("getTicket", out rawGetTicket);
            Pipeline.Parameters.TryGetValue("setTicket", out rawSetTicket);
            Pipeline.Parameters.TryGetValue("contentTypeHeader", out rawContentTypeHeader);
            Pipeline.Parameters.TryGetValue("returnNullAs", out rawReturnNull);
            Pipeline.Parameters.TryGetValue("selectorName", out rawSelectorName);
            Pipeline.Parameters.TryGetValue("selectorValue", out rawSelectorValue);

            // "as string" yields null for a non-string value, whereas the direct casts below throw
            // InvalidCastException for one.
            var url = rawUrl as string;
            var xpath = (string)rawXpath;
            var portScheme = (string)scheme;
            var selectorName = (string)rawSelectorName;
            var selectorValue = (string)rawSelectorValue;
            string getTicket = (string)rawGetTicket;
            string setTicket = (string)rawSetTicket;
            string contentTypeHeader = null;
            string returnNullAs = null;


            if (rawContentTypeHeader != null)
            {
                contentTypeHeader = (string)rawContentTypeHeader;
            }

            if (rawReturnNull != null)
            {
                returnNullAs = (string)rawReturnNull;
            }

            int numericPort;
            // A missing port casts to null, TryParse then returns false, and the step throws;
            // "abc" gives "Invalid integer string (abc)".
            bool parsed = int.TryParse((string)port, out numericPort);
            if (!parsed)
            {
                throw new XmlRestSettingException("Invalid integer string (" + port + ")");
            }

            string resultFromGet;
            if (null != getTicket)
            {
                // then get the xmlRest ticket too first and use it to get the token used in the real request
                resultFromGet = NetworkManager.GetXmlRestValue(Pipeline, url, new XmlSelectionParams() { Xpath = emptyString, SelectorName = selectorName, SelectorValue = selectorValue }, (HttpRequestOptions)null, getTicket);
            }
            else
            {
                // actual get request
                resultFromGet = NetworkManager.GetXmlRestValue(Pipeline, "/security", new XmlSelectionParams() { Xpath = xpath }, (HttpRequestOptions)null, string.Empty);
            }
            // A provisional result that both branches below overwrite.
            stepResult = resultFromGet;
            // Bounds are inclusive: an 8-character model such as "ABCD1234" is inspected, while a
            // 7-character one falls to the else branch.
            if (string.IsNullOrEmpty(model) || (model.Length >= 8 && model.Length <= 32))
            {
                var inp = resultFromGet;

                if (inp == null || inp == String.Empty)
                {
                    stepResult = "SecureDiskSetPassword xml input is null or empty";
                    Log.Error(stepResult.ToString());
                    AddResultDetails((string)stepResult);
                    return false;
                }

                var xinp =
                    XElement.Parse(inp)
                        .XPathSelectElements("//*[local-name()='DigitalStorageDevice']");

                bool isLockable = false;
                foreach (var digitalDevice in xinp)
                {
                    // "Inactive" never survives: after the loop, the result becomes either the
                    // model or false.
                    stepResult = "Inactive";
                    // Each device must contain DiskNumber and DiskName, or reading .Value on the
                    // null element throws.
                    Log.DebugFormat("  PipelineStep #{0} Disk {1} = {2}", Pipeline.ExecuteNextOrderNumber, digitalDevice.XPathSelectElement("./*[local-name()='DiskNumber']").Value, digitalDevice.XPathSelectElement("./*[local-name()='DiskName']").Value);
                    // Boolean.Parse accepts "true" or "false" in any case, with surrounding
                    // whitespace; other text throws FormatException, and a missing Lockable
                    // element throws on .Value.
                    isLockable = Boolean.Parse(digitalDevice.XPathSelectElement("./*[local-name()='StorageDeviceStatus']/*[local-name()='Lockable']").Value);
                    if (isLockable)
                    {
                        stepResult = model;
                        break;
                    }
                }
                // With no DigitalStorageDevice elements the loop never runs, so isLockable stays
                // false.
                if (!isLockable)
                {
                    // The result here is a bool, not a string, so the step's result type depends
                    // on the outcome.
                    stepResult = false;
                    var msg = string.Format("PipelineStep #{0} GetDiskEncryption returned {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
                    Log.Debug(msg);
                    AddResultDetails(msg);

                    
                }                

            }
            else
            {
                stepResult = false;
                var msg = string.Format("  PipelineStep #{0} GetDiskEncryption returned {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
                Log.Debug(msg);
                AddResultDetails(msg);
                
            }
            // Lockable or not, and whatever the model length, the step reports success.
            return true;
        }
    }
}
