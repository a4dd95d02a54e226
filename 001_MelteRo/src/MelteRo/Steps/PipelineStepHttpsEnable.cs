using System;
using Newtonsoft.Json.Linq;
using System.Web;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using EapNetworkLib;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    class PipelineStepHttpsEnable : PipelineStep
    {

        /// <summary>
        /// The setter lets another factory be supplied within the assembly. When none is set, every
        /// read of WebClientFactory creates a new default EapWebClientFactory.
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
            var msg = string.Empty;

            // A missing request value fails as invalid input, with the previous result passed on.
            if (Pipeline.ConfigItemRequest.Value == null)
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                AddResultDetails("step result is null");
                stepResult = Pipeline.LastResult;

                return false;
            }

            // The comparison is exact and case-sensitive, so only "False" is refused here; "false"
            // or any other value goes on to the enabling path.
            if (Pipeline.ConfigItemRequest.Value.ToString().Equals("False"))
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                AddResultDetails("Value Disabled is not suported by HttpsEnable");
                stepResult = Pipeline.LastResult;
                return false;

            }
            var deviceAddress = Pipeline.Access.Address;
            var uri = "https://" + deviceAddress;

            try
            {
                // The GET only tests reachability, and its body is discarded.
                var client = this.WebClientFactory.Create(deviceAddress, null, null);
                var request = EapNetworkLib.EapHttpRequestMessage.Create(System.Net.Http.HttpMethod.Get, uri, new EapNetworkLib.NetLibDeviceCredentials(Pipeline.Access.Credentials.NetworkLibraryCredentials));
                client.DownloadString(request);
                stepResult = Pipeline.LastResult;
                return true;
            }

            catch (EapNetworkLib.EapWebProtocolException exception)
            {
                msg = string.Format("httpstatus={0} message={1}", exception.Status, exception.Message);
                PipelineStep.Log.Error(msg);

                // With bearer-token authentication, a 401 and a 403 without content become OAuth
                // access exceptions. A 403 with content means the device refuses this item, so it
                // becomes not supported.
                if (exception.AuthenticationType == EapNetworkLib.AuthenticationType.Bearer)
                {
                    if (exception.Status == System.Net.HttpStatusCode.Unauthorized)
                    {
                        throw new EapNetworkLib.EapOAuthAccessException(exception.Message, exception);
                    }
                    else if (exception.Status == System.Net.HttpStatusCode.Forbidden)
                    {
                        // If there's no content in response for forbidden request, it's because the request itself generates a 403.
                        if (String.IsNullOrEmpty(exception.Content))
                            throw new EapNetworkLib.EapOAuthAccessException(msg, exception);
                        else
                        {
                           throw new EapItemNotSupportedException("HttpsEnable not supported");
                        }
                    }
                }

                // For other authentication types, a 403 is reported as invalid admin credentials
                // and a 404 as not supported, and both exceptions leave the step. A 400 marks the
                // pipeline Failed with InvalidInput. Every case that does not throw ends with an
                // empty result and false.
                if (exception.Status == System.Net.HttpStatusCode.Forbidden)
                {
                    throw new EapNetworkLib.EapUnauthorizedAccessException("Invalid Admin Credentials Supplied.");
                }
                else if (exception.Status == System.Net.HttpStatusCode.BadRequest)
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;

                    PipelineStep.Log.Error(msg);
                    AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));

                }
                else if (exception.Status == System.Net.HttpStatusCode.NotFound)
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                }

                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));
                stepResult = string.Empty;
                return false;
            }
            catch (Exception exception)
            {
                PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: : exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);

                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, exception.InnerException != null ? exception.InnerException.Message : exception.Message));

                PipelineStep.Log.Debug(string.Format("EnablingHttps: exception={0}", exception));

                // Any non-protocol failure of the probe is taken to mean HTTPS is not working yet,
                // so the certificate list is read to find one to bind. If this read throws, the
                // exception leaves the step.
                msg = NetworkManager.GetRawData(Pipeline, "/solution/GetCertList.cgi").Content;

                // The device reports a missing certificate in the response text. This is matched
                // as a substring and reported as CACertNotInstalled.
                if (msg.Contains("certificate does not exist"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.CACertNotInstalled;
                    stepResult = Pipeline.LastResult;
                    return false;
                }


                stepResult = Pipeline.LastResult;
                // When EnableHttps succeeds, control leaves the catch and reaches the success
                // return below.
                if (!EnableHttps(msg))
                {
                    return false;
                }
            }

            stepResult = Pipeline.LastResult;
            return true;
        }


        /// <summary>
        /// Takes the certificate list as JSON. On any problem it sets a Failed result and returns
        /// false, so the caller only needs the boolean. It needs the "url" and "scheme" parameters,
        /// and a missing one makes ToString throw into the catch.
        /// </summary>
        public bool EnableHttps(string value)
        {
            try
            {
                object parameter;
                Pipeline.Parameters.TryGetValue("url", out parameter);
                var val1 = parameter.ToString();

                object parameter2;
                Pipeline.Parameters.TryGetValue("scheme", out parameter2);
                var val2 = parameter2.ToString();

                var val3 = "87";
                var name = string.Empty;
                var no = 4;


                JObject dataset = JObject.Parse(value);                
                // The last property whose name contains "type" and whose value contains "Signed"
                // wins. Its first six name characters plus "_name" give the alias property, so
                // "cert01_type" leads to "cert01_name". A matching name shorter than six
                // characters throws into the catch.
                foreach (var res in dataset.Properties())
                {
                    if (res.Name.ToString().Contains("type") && res.Value.ToString().Contains("Signed"))
                    {
                        name = dataset.SelectToken(res.Name.ToString().Substring(0, 6) + "_name").ToString();
                        
                    }
                }


                // If no signed certificate is found, the step reports CACertNotInstalled.
                if (string.IsNullOrEmpty(name))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.CACertNotInstalled;
                    return false;
                }

                // The alias is URL-encoded so that spaces or '&' in it cannot break the form body.
                var res1 = HttpUtility.UrlEncode(name);
                res1 = "caAliasName=" + res1 + "&caItem=HTTPS&caEnable=true";

                value = NetworkManager.SetRawData(Pipeline, val1, res1).Content;
                // A five-second pause separates the certificate binding from the SNMP write.
                ThreadManager.Sleep(5000, "phase=item execution, step=waiting between operations in HttpsEnable");

                // The OID, the value "87" and the trailing 4 are passed to SetSnmpValue as they
                // stand. The write-back cache is then flushed for the same device address.
                NetworkManager.SetSnmpValue(Pipeline, "1.3.6.1.4.1.236.11.5.11.53.31.1.18.0", "Integer", val3, false, true, no);

                var deviceAddress = new EapNetworkLib.DeviceAddress { HostAddress = Pipeline.Access.Address };

                NetworkManager.SnmpWriteBackCache(deviceAddress);

            }
            catch (Exception exception)
            {
                // Errors here set Failed with reason None, so the caller's false return carries no
                // specific reason.
                PipelineStep.Log.Error("Exception in  EnableHttps : exceptionType= " + exception.GetType().Name + ", exceptionMessage= " + exception.Message);
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;

                return false;
            }

            return true;
        }
    }
}
