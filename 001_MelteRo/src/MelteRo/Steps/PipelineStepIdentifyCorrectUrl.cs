/*
 * Rewrites the pipeline's "url" parameter to point at a permission resource, and passes LastResult
 * through unchanged. When "isEditable" is "true", the permissionID is appended directly. Otherwise
 * the resource at url is read, and the parentPermission of the entry with that permissionId is
 * appended instead. Any failure is logged and recorded, and the step returns false with an empty
 * result.
 */
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    internal class PipelineStepIdentifyCorrectUrl : PipelineStep
    {
        private Pipes.INetworkManagerJsonRest jsonRest;

        internal Pipes.INetworkManagerJsonRest JsonRest
        {
            private get { return this.jsonRest ?? this.NetworkManager; }
            set { this.jsonRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            try
            {
                string resultForPhoenix = string.Empty;
                string permissionIDUrl = string.Empty;

                object permissionObject;
                this.Pipeline.Parameters.TryGetValue("permissionID", out permissionObject);

                object url;
                this.Pipeline.Parameters.TryGetValue("url", out url);

                object isEditable;
                this.Pipeline.Parameters.TryGetValue("isEditable", out isEditable);

                // This is an exact, case-sensitive comparison, so "True" takes the lookup path.
                if (isEditable?.ToString() == "true")
                {
                    resultForPhoenix = url.ToString() + "/" + permissionObject;
                }
                else
                {
                    // For permissionID p1, the filter is
                    // permissions[?(@.permissionId=='p1')].parentPermission. The url then becomes
                    // url + "/" + that parent value.
                    string jsonpath = "permissions[?(@.permissionId=='" + permissionObject + "')].parentPermission";
                    permissionIDUrl = JsonRest.GetJsonRestValue(this.Pipeline, url?.ToString(), new Pipes.JsonSelectionParams { JsonPath = jsonpath }, null, (string)string.Empty);
                    if (string.IsNullOrEmpty(permissionIDUrl))
                    {
                        // No match, or an empty parentPermission, ends in the catch below with a
                        // false result.
                        throw new InvalidOperationException("No parent permission found for permissionID " + permissionObject);
                    }

                    resultForPhoenix = url.ToString() + "/" + permissionIDUrl;
                }
                // Overwrites url for later steps. Running the step again appends another segment
                // to the already rewritten value.
                this.Pipeline.Parameters["url"] = resultForPhoenix;

                stepResult = this.Pipeline.LastResult;
            }
            catch (Exception exception)
            {
                string exceptionDetails = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                exceptionDetails = exception.InnerException != null ? (exceptionDetails + " InnerException= " + exception.InnerException.Message) : exceptionDetails;
                PipelineStep.Log.Error("The details of the error occured for PipelineStepIdentifyCorrectUrl : exception type=" + exception.GetType().Name + ", exception message=" + exception.Message);
                this.AddResultDetails(exceptionDetails);
                stepResult = string.Empty;
                return false;
            }
            return true;
        }
    }
}
