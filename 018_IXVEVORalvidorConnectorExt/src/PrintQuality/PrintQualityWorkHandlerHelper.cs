/*
 * Static helpers that test a PrintQualityWorkResponse's Result and CommandResult and reshape the
 * StateDetailsDictionary behind its ResultDetails. Methods that touch the details cast
 * ResultDetails to StateDetailsDictionary, so they expect it to hold that type. The handler calls
 * the status checks between device calls and calls the metrics rewrite once, just before posting.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public static class PrintQualityWorkHandlerHelper
    {
        /// <summary>
        /// Stores the value as a one-element list under key.
        /// </summary>
        internal static void AddResultDetail(this PrintQualityWorkResponse result, string value, string key)
        {
            var resultDetail = (StateDetailsDictionary)result.ResultDetails;
            resultDetail.Add(key, new List<string>() { value });
        }

        /// <summary>
        /// Order matters here. Control panel messages are collected before DeleteResultDetail
        /// removes their source keys, and then Metrics and the collected list are written back.
        /// </summary>
        internal static void AddMetricsAndControlPanelResultDetail(this PrintQualityWorkResponse result, string guid, string timeElapsed)
        {
            var resultDetail = (StateDetailsDictionary)result.ResultDetails;
            var operCtlPanelMessages = GetOperationControlPanelMessage(result.ResultDetails);
            DeleteResultDetail(result);

            // Example: guid abc and timeElapsed 1500 give {"ConnectorType": "OnPrem",
            // "ClientInstanceId": "abc", "ElapsedTimeToDownloadImageArchiveMs": 1500}. Missing
            // values are written as JSON null, and timeElapsed goes in unquoted.
            guid = guid == null ? "null" : "\"" + guid + "\"";
            resultDetail.Add("Metrics", new List<string>() { @"{""ConnectorType"": ""OnPrem"", ""ClientInstanceId"": " + guid + @", ""ElapsedTimeToDownloadImageArchiveMs"": " + (timeElapsed ?? "null")  + "}" });
            // An empty list adds no OperationControlPanelMessages key.
            if (operCtlPanelMessages.Count > 0)
            {
                resultDetail.Add("OperationControlPanelMessages", operCtlPanelMessages);
            }
        }

        /// <summary>
        /// Drops the working keys that the Metrics entry and the collected message list replace.
        /// </summary>
        internal static void DeleteResultDetail(this PrintQualityWorkResponse result)
        {
            var resultDetail = (StateDetailsDictionary)result.ResultDetails;
            resultDetail.Remove("ElapsedTime");
            resultDetail.Remove("TimeSpan");
            resultDetail.Remove("ClientInstanceId");
            resultDetail.Remove("PDLSubmitResult");
            resultDetail.Remove("OperationControlPanelMessages");
        }

        /// <summary>
        /// Scans every entry and returns the first value of the last entry whose key matches, or
        /// null when none matches.
        /// </summary>
        internal static string GetValueFromResult(object resultDetails, string key)
        {
            string returnValue = null;
            foreach (var item in (StateDetailsDictionary)resultDetails)
            {
                if (item.Key == key)
                {
                    returnValue = item.Value?.FirstOrDefault();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// PDLSubmitResult goes to the front. Piped messages are split and inserted at the front as
        /// a block, and plain ones are appended. Example: PDLSubmitResult [P] followed by
        /// OperationControlPanelMessages [a|b, c] gives [a, b, P, c]. The order depends on how the
        /// dictionary enumerates its entries.
        /// </summary>
        internal static List<string> GetOperationControlPanelMessage(object resultDetails)
        {
            var returnList = new List<string>();
            foreach (var detail in (StateDetailsDictionary)resultDetails)
            {
                if (detail.Key == "PDLSubmitResult")
                {
                    returnList.Insert(0, detail.Value?.FirstOrDefault());
                }
                else if (detail.Key == "OperationControlPanelMessages")
                {
                    foreach (string message in detail.Value)
                    {
                        if (message.Contains("|"))
                        {
                            string[] messages = message.Split('|');
                            returnList.InsertRange(0, messages);
                        }
                        else
                        {
                            returnList.Add(message);
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// True for a Success reply with a CommandResult other than jobInProgress; decides whether
        /// the result carries print data.
        /// </summary>
        internal static bool IsSuccessAndIdle(PrintQualityWorkResponse response)
        {
            return response.Result == "Success" && response.CommandResult != null && response.CommandResult.ToString() != "jobInProgress";
        }



        /// <summary>
        /// Parses CommandResult as JSON. The capability token is null when its key is absent, and
        /// timeout is null when processingTimeoutSeconds is missing.
        /// </summary>
        internal static JToken CheckinlineScanBarCapabilitiesValue(PrintQualityWorkResponse inlineScanBarCapabilities, out string timeout)
        {
            JToken btoInlineCapable = JToken.Parse(inlineScanBarCapabilities.CommandResult.ToString()).SelectToken("inlineScanBarCapable");
            timeout = JToken.Parse(inlineScanBarCapabilities.CommandResult.ToString()).SelectToken("processingTimeoutSeconds")?.ToString();
            return btoInlineCapable;
        }

        internal static bool IsSuccess(PrintQualityWorkResponse response)
        {
            return response.Result == "Success";
        }
        /// <summary>
        /// A null CommandResult gives false.
        /// </summary>
        internal static bool IsIdle(PrintQualityWorkResponse inlineScanBarState)
        {
            return inlineScanBarState.CommandResult?.ToString() == "idle";
        }
    }
}
