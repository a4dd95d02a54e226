using System;
using EapNetworkLib;

namespace MelteRo.Steps
{
    class PipelineStepHttpsEnableGet : PipelineStep
    {
        /// <summary>
        /// Each read falls back to a new default EapWebClientFactory when no factory has been
        /// assigned.
        /// </summary>
        private EapNetworkLib.IEapWebClientFactory webClientFactory;
        internal EapNetworkLib.IEapWebClientFactory WebClientFactory
        {
            private get
            {
                return this.webClientFactory ?? new EapNetworkLib.EapWebClientFactory();
            }

            set
            {
                this.webClientFactory = value;
            }
        }

        protected override bool Execute(out object stepResult)
        {
            var deviceAddress = Pipeline.Access.Address;
            var uri = "https://" + deviceAddress;
            try
            {
                var client = this.WebClientFactory.Create(deviceAddress, null, null);
                var request = EapNetworkLib.EapHttpRequestMessage.Create(System.Net.Http.HttpMethod.Get, uri, new EapNetworkLib.NetLibDeviceCredentials(Pipeline.Access.Credentials.NetworkLibraryCredentials));
                // Only whether the request completes matters; the response body is ignored.
                client.DownloadString(request);
                stepResult = "True";
                return true;
            }

            catch (EapNetworkLib.EapWebProtocolException eapNetworkLibWebexception)
            {
                string msg = string.Format("httpstatus={0} message={1}", eapNetworkLibWebexception.Status, eapNetworkLibWebexception.Message);
                PipelineStep.Log.Error(msg);

                // With bearer authentication, a 401 and a 403 without content are raised as OAuth
                // access exceptions. A 403 with content is raised as not supported for this item.
                if (eapNetworkLibWebexception.AuthenticationType == EapNetworkLib.AuthenticationType.Bearer)
                {
                    if (eapNetworkLibWebexception.Status == System.Net.HttpStatusCode.Unauthorized)
                    {
                        throw new EapNetworkLib.EapOAuthAccessException(eapNetworkLibWebexception.Message, eapNetworkLibWebexception);
                    }
                    else if (eapNetworkLibWebexception.Status == System.Net.HttpStatusCode.Forbidden)
                    {
                        if (String.IsNullOrEmpty(eapNetworkLibWebexception.Content))
                            throw new EapNetworkLib.EapOAuthAccessException(msg, eapNetworkLibWebexception);
                        else
                        {
                            throw new EapItemNotSupportedException("HttpsEnableGet not supported");
                        }
                    }
                }


                // A non-bearer 403 means invalid admin credentials and a 404 means not supported.
                // A 400 marks the pipeline Failed with InvalidInput and then falls through to the
                // shared failure return.
                if (eapNetworkLibWebexception.Status == System.Net.HttpStatusCode.Forbidden)
                {
                    throw new EapNetworkLib.EapUnauthorizedAccessException("Invalid Admin Credentials Supplied.");
                }
                else if (eapNetworkLibWebexception.Status == System.Net.HttpStatusCode.BadRequest)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                    PipelineStep.Log.Error(msg);
                    AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, eapNetworkLibWebexception.InnerException != null ? eapNetworkLibWebexception.InnerException.Message : eapNetworkLibWebexception.Message));

                }
                else if (eapNetworkLibWebexception.Status == System.Net.HttpStatusCode.NotFound)
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    PipelineStep.Log.Error("Error Occurred in pipeline step HttpsEnableGet: exceptionType= " + eapNetworkLibWebexception.GetType().Name + ", exceptionMessage= " + eapNetworkLibWebexception.Message);
                }

                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, eapNetworkLibWebexception.InnerException != null ? eapNetworkLibWebexception.InnerException.Message : eapNetworkLibWebexception.Message));
                stepResult = string.Empty;
                return false;
            }

            catch (Exception exception)
            {
                // The check looks at both the exception and its direct inner exception, since the
                // web exception may arrive wrapped. The match is a substring of Reason.
                var webException = exception as EapNetworkLib.EapWebException;
                var innerWebException = exception.InnerException as EapNetworkLib.EapWebException;
                if ((webException != null && webException.Reason.Contains("Unable to connect to the remote server")) || (innerWebException != null && innerWebException.Reason.Contains("Unable to connect to the remote server")))
                {
                    // Unreachable HTTPS is a normal answer here rather than an error, so the step
                    // succeeds with "False".
                    stepResult = "False";
                    return true;
                }

                PipelineStep.Log.Error("Error Occurred in pipeline step HttpsEnableGet: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                throw exception;
            }
        }
    }
}
