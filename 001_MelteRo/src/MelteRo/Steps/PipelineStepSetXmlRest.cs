/*
 * Writes the previous step's result to the device through SetXmlRestValue on an
 * INetworkManagerXmlRest. The url parameter, or mcoResourceUriForUpdate when present, is combined
 * with xpath, response xpath, selector, ticket and additional-hint parameters. Option flags come
 * from disableSetVerify, alwaysSet and the step's IgnoreExceptions setting. On success the step
 * returns true with the written value as its result. An XmlRestSettingException is caught and
 * makes the step return false with the error text; other exceptions propagate.
 */
using System;
using System.Collections.Generic;
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step sets a value on the device via XmlRest calls
    /// </summary>
    internal class PipelineStepSetXmlRest : PipelineStep
    {
        #region Pipes

        /// <summary>
        /// Stays null unless a value is assigned, and the getter then falls back to NetworkManager.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            // The fallback is evaluated on every read, so NetworkManager is used until an
            // implementation is assigned.
            private get { return this.xmlRest ?? NetworkManager; }
            set { this.xmlRest = value; }
        }

        #endregion

        protected override bool Execute(out object stepResult)
        {
            object rawUrl;
            Pipeline.Parameters.TryGetValue("url", out rawUrl);
            object portString;
            Pipeline.Parameters.TryGetValue("port", out portString);
            object portScheme;
            Pipeline.Parameters.TryGetValue("scheme", out portScheme);
            object rawXpath;
            Pipeline.Parameters.TryGetValue("xpath", out rawXpath);
            object rawGetTicket;
            Pipeline.Parameters.TryGetValue("getTicket", out rawGetTicket);
            object rawSetTicket;
            Pipeline.Parameters.TryGetValue("setTicket", out rawSetTicket);
            object rawMcoResourceUriForUpdate;
            Pipeline.Parameters.TryGetValue("mcoResourceUriForUpdate", out rawMcoResourceUriForUpdate);

            // mcoResourceUriForUpdate takes precedence over url whenever it is present.
            string url = rawMcoResourceUriForUpdate != null ? (string)rawMcoResourceUriForUpdate : rawUrl as string;
            string xpath = (string) rawXpath;
            string scheme = (string)portScheme;
            string getTicket = (string)rawGetTicket;
            string setTicket = (string)rawSetTicket;

            // Starts empty and gains flags through |= below.
            HttpRequestOptions.OptionFlags flags = HttpRequestOptions.OptionFlags.None;

            object rawContentTypeHeader;
            string contentTypeHeader = null;
            Pipeline.Parameters.TryGetValue("contentTypeHeader", out rawContentTypeHeader);
            if (rawContentTypeHeader != null)
            {
                contentTypeHeader = (string) rawContentTypeHeader;
            }

            string setResponseXpath = null;
            object rawSetResponseXpath;
            Pipeline.Parameters.TryGetValue("setResponseXPath", out rawSetResponseXpath);
            if (rawSetResponseXpath != null)
            {
                setResponseXpath = (string)rawSetResponseXpath;
            }

            object rawDisableSetVerify;
            Pipeline.Parameters.TryGetValue("disableSetVerify", out rawDisableSetVerify);
            // The test ignores case, so "True" and "TRUE" also set the flag, and any other text
            // leaves it off.
            if (rawDisableSetVerify != null && rawDisableSetVerify.ToString().ToLower().Equals("true"))
            {
                flags |= HttpRequestOptions.OptionFlags.DisableSetVerify;
            }
            object rawAlwaysSet;
            Pipeline.Parameters.TryGetValue("alwaysSet", out rawAlwaysSet);
            if (rawAlwaysSet != null && rawAlwaysSet.ToString().ToLower().Equals("true"))
            {
                flags |= HttpRequestOptions.OptionFlags.AlwaysSet;
            }

            // A bool true prints "True", which lowercases to match "true".
            var ignoreExceptions = IgnoreExceptions;
            if (ignoreExceptions.ToString().ToLower().Equals("true"))
            {
                flags |= HttpRequestOptions.OptionFlags.IgnoreExceptions;
            }

            // SELECTOR_NAME AND SELECTOR_VALUE
            string selectorName = null;
            object rawSelectorName;
            Pipeline.Parameters.TryGetValue("selectorName", out rawSelectorName);
            string selectorValue = null;
            object rawSelectorValue;
            Pipeline.Parameters.TryGetValue("selectorValue", out rawSelectorValue);
            string selectorVerifyValue = null;
            object rawSelectorVerifyValue;
            Pipeline.Parameters.TryGetValue("selectorVerifyValue", out rawSelectorVerifyValue);

            // Missing selector parameters stay null.
            if (null != rawSelectorName)
            {
                selectorName = (string)rawSelectorName;
            }
            if (null != rawSelectorValue)
            {
                selectorValue = (string)rawSelectorValue;
            }
            if (null != rawSelectorVerifyValue)
            {
                selectorVerifyValue = (string)rawSelectorVerifyValue;
            }
            // END OF SELECTOR_NAME AND SELECTOR_VALUE

            string valueToSet = (string)Pipeline.LastResult;

            // Get the additional hints if present
            object rawAdditionalHints = null;
            Dictionary<string, string> nativeAdditionalHintValues = null;
            Pipeline.Parameters.TryGetValue("additionalHints", out rawAdditionalHints);
            if(rawAdditionalHints != null)
            {
                // The hints must already be a Dictionary<string, string>; any other type makes the
                // cast throw.
                nativeAdditionalHintValues = (Dictionary<string, string>)rawAdditionalHints;
            }

            int port;
            // A missing or non-numeric port throws XmlRestSettingException before any request is
            // made.
            bool parsed = int.TryParse((string)portString, out port);
            if (!parsed)
            {
                throw new XmlRestSettingException("Invalid integer string (" + portString + ")");
            }

            try
            {
                // valueToSet is the previous step's result and must be a string or null for the
                // cast above to succeed.
                XmlRest.SetXmlRestValue(Pipeline, url, new XmlSelectionParams() { Xpath = xpath, ResponseXPath = setResponseXpath, SelectorName = selectorName, SelectorValue = selectorValue, SelectorVerifyValue = selectorVerifyValue, AdditionalHintValues = nativeAdditionalHintValues }, new HttpRequestOptions { Flags = flags }, getTicket, setTicket, valueToSet);

                stepResult = valueToSet;
                Log.DebugFormat("  PipelineStep #{0} SetXmlRest raw: {1} ({2}) = {3}", Pipeline.ExecuteNextOrderNumber, url, xpath, Pipeline.ConfigItemRequest.ConfigItem.ObfuscateLogValue(valueToSet));

                // The variable is reused as the return value, so success returns true whatever
                // IgnoreExceptions was; that setting only adds a request flag.
                ignoreExceptions = true;
            }
            catch (XmlRestSettingException setError)
            {
                // The logged result carries the full exception text, while the result details get
                // the inner exception's message when there is one.
                string msg = string.Format("SetXmlRestValue failed: {0}", setError);
                stepResult = msg;
                Log.Error(stepResult.ToString());
                AddResultDetails((string)string.Format("SetXmlRestValue failed: {0}", setError.InnerException != null ? setError.InnerException.Message : setError.Message));

                ignoreExceptions = false;
            }
            return ignoreExceptions;
        }
    }
}
