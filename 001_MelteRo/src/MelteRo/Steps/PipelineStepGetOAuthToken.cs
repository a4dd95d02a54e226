/*
 * Obtains an OAuth access token by posting the pipeline's admin credentials as a password-grant
 * JSON body to the "url" parameter, then reading "access_token" from the reply. The "OAuthAdmin"
 * and "useNullUrl" parameters are added just before the request and removed in the finally block
 * once it ends. The token is both the step result and the ConfigItemRequest value. invalid_grant
 * or invalid_request errors become an EapUnauthorizedAccessException, and a Bad Request reply
 * becomes an InvalidInput failure. Other network errors return false, and anything else is
 * rethrown.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Performs http post to fetch the OAuthtoken
    /// </summary>
    internal class PipelineStepGetOAuthToken : PipelineStep
    {
        private Pipes.INetworkManagerXmlRest xmlRest;
        internal Pipes.INetworkManagerXmlRest XmlRest
        {
            // Unlike the other steps here, the fallback is the shared NetworkManager.Instance, not
            // the step's own NetworkManager.
            private get { return this.xmlRest ?? Pipes.NetworkManager.Instance; }
            set { this.xmlRest = value; }
        }

        protected override bool Execute(out object stepResult)
        {
            object url;
            this.Pipeline.Parameters.TryGetValue("url", out url);
            string resourceUri = url != null ? url.ToString() : null;
            string jsonRestData = string.Empty;
            JToken oauthtoken = null;

            // These are added outside the try. The finally block below removes both, whether the
            // request succeeds, returns false or throws.
            this.Pipeline.Parameters.Add("OAuthAdmin", "CdmDevice");
            this.Pipeline.Parameters.Add("useNullUrl", "true");
            OAuthTokenDetails tokenDetails = new OAuthTokenDetails();
            tokenDetails.grantType = "password";
            tokenDetails.userName = this.Pipeline.Access.Credentials.AdminUserName;
            tokenDetails.password = this.Pipeline.Access.Credentials.AdminPassword;
            
            try
            {
                jsonRestData = JsonConvert.SerializeObject(tokenDetails);
                string result = this.XmlRest.SetRawData(this.Pipeline, resourceUri, jsonRestData).Content;
                // The raw reply goes through ParsePCConnectedDeviceResponse before it is parsed as
                // a JSON object.
                result = this.Pipeline.ParsePCConnectedDeviceResponse(result);
                oauthtoken = JObject.Parse(result).SelectToken("access_token");
                // A reply without access_token yields a null result, yet the step still returns
                // true.
                stepResult = oauthtoken == null ? null : oauthtoken.ToString();
                this.Pipeline.ConfigItemRequest.Value = stepResult;
                return true;
            }
            catch (EapNetworkException eapExceptionobj)
            {
                string errorString = "exception type=" + eapExceptionobj.GetType().Name + ", message=" + eapExceptionobj.Message;
                errorString = eapExceptionobj.InnerException != null ? (errorString + " InnerException= " + eapExceptionobj.InnerException.Message) : errorString;
                PipelineStep.Log.Error ( errorString);

                EapWebProtocolException eapWebProtocolException = eapExceptionobj.InnerException != null ? eapExceptionobj.InnerException as EapWebProtocolException : null;
                // Matching is on the combined text, so an error code in either the outer or the
                // inner message triggers the unauthorized path.
                if (errorString.Contains("invalid_grant") || errorString.Contains("invalid_request"))
                {
                    this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                    this.AddResultDetails("OAuthTokenGeneration is failed as wrong admin password is passed." + "Exception type=" + eapExceptionobj.GetType().Name);
                    // Result codes and details are set before throwing, so they remain on the
                    // pipeline for whoever catches the exception.
                    throw new EapUnauthorizedAccessException(eapExceptionobj.Message);
                }
                else if (eapWebProtocolException != null && eapWebProtocolException.Reason == "Bad Request")
                {
                    // The reply body carried by the protocol exception becomes the result detail.
                    this.Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    PipelineStep.Log.Warn("Failed in PipelineStepOAuthTokenGeneration.Invalid input");
                    this.AddResultDetails(eapWebProtocolException.Content.ToString());
                }
                // Network errors matching neither branch reach here with the result codes
                // untouched.
                stepResult = string.Empty;
                return false;
            }
            catch (Exception exception)
            {
                string exceptionDetails = "exception type=" + exception.GetType().Name + ", message=" + exception.Message;
                PipelineStep.Log.Error ("The details of the error occured for PipelineStepOAuthTokenGeneration : " + exceptionDetails);
                this.AddResultDetails(exceptionDetails);
                throw;
            }
            finally
            {
                this.Pipeline.Parameters.Remove("OAuthAdmin");
                 this.Pipeline.Parameters.Remove("useNullUrl");                            
            }

        }

        /// <summary>
        /// Request body. JsonProperty maps the members to the grant_type, username and password
        /// keys.
        /// </summary>
        internal class OAuthTokenDetails
        {
            [JsonProperty(PropertyName = "grant_type")]
            public string grantType { get; set; }
            [JsonProperty(PropertyName = "username")]
            public string userName { get; set; }
            [JsonProperty(PropertyName = "password")]
            public string password { get; set; }
        }
    }
}
