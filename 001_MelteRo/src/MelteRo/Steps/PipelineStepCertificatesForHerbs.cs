/*
 * Manages certificates on a device through its CGI endpoints, with Execute dispatching on Operand
 * to one of five operations. These are: create a CSR and download it, install a password-protected
 * identity certificate, install a signed CSR certificate, install a CA certificate, and list CA
 * thumbprints. Both identity installs follow the same order. First, a pass over the certificate
 * list deletes type-2 certificates and finds which one is in use. Then the multipart upload is
 * posted, the certificate list is checked for the alias, the secure connection is assigned to that
 * alias, and a second deletion pass runs. Plain form posts go through NetworkManager, and
 * multipart uploads go through XmlRest. Failures set Pipeline.Result and ResultReason and add
 * result details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelteRo;
using EapNetworkLib;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step manages the certificates of Herb enabled devices through their CGI interface.
    /// The operations include the following
    ///  - CertCreateCsr
    ///  - InstallIdCertCgi
    ///  - CertDeviceCAs
    ///  - InstallIdCertFromCSRCgi
    ///  - DeviceCAFingerprintCGI
    /// </summary>
    internal class PipelineStepCertificatesForHerbs : PipelineStep
    {
        /// <summary>
        /// Backing field for XmlRest; while it is null, uploads go through NetworkManager.
        /// </summary>
        private MelteRo.Pipes.INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// Operand values that Execute matches against, case-sensitively.
        /// </summary>
        private const string certCreateCsr = "CertCreateCsr";
        private const string installIDCert = "InstallIdCertCgi";
        private const string certDeviceCAs = "CertDeviceCAs";
        private const string InstallIdCertFromCSRCgi = "InstallIdCertFromCSRCgi";
        private const string DeviceCAFingerprintCGI= "DeviceCAFingerprintCGI";
        /// <summary>
        /// Device responses are judged by substring: a body counts as success if it contains
        /// "success" anywhere, and as failure if it contains "failed".
        /// </summary>
        private const string success= "success";
        private const string failed = "failed";
        /// <summary>
        /// CGI paths on the device, posted or fetched through NetworkManager with the pipeline's
        /// access settings.
        /// </summary>
        private const string downloadUrl = "/solution/DownloadCSR.cgi";
        private const string getCertListUrl = "/solution/GetCertList.cgi";
        private const string deleteCertificateUrl = "/solution/DeleteCertificate.cgi";
        private const string secureConnectionUsageUrl = "/solution/SelectCertificateSecureConnection.cgi";
        private const char and = '&';



        /// <summary>
        /// Lets code in this assembly substitute the client used for multipart uploads; the getter
        /// is private and falls back to NetworkManager when nothing has been set.
        /// </summary>
        internal MelteRo.Pipes.INetworkManagerXmlRest XmlRest
        {
            
            private get
            {
                return xmlRest ?? NetworkManager;
            }
            set
            {
                xmlRest = value;
            }
        }
        /// <summary>
        /// Performs the logic necessary to complete the pipeline step.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            var result = false;
            // Preset so an Operand matching no case returns false with the last result untouched.
            stepResult = Pipeline.LastResult;
            switch (Operand)
            {
                case certCreateCsr:
                    result = CertCreatCsrherbs(out stepResult);
                    break;
                case installIDCert:
                    result = InstallIdentityCertCgi(out stepResult);
                    break;
                case certDeviceCAs:
                    result = InstallCACertCgi(out stepResult);
                    break;
                case InstallIdCertFromCSRCgi:
                    result = InstallIdentityCertFromCSRCgi(out stepResult);
                    break;
                case DeviceCAFingerprintCGI:
                    result = GetCertDeviceCaDetails(out stepResult);
                    break;
            }

            return result; 
        }
        /*****************************
         * CSR certificate Creation on Herb enabled device
         * ****************************/
        public bool CertCreatCsrherbs(out object stepResult)
        {
            PipelineStep.Log.Debug("Pipeline Step Started for creating the CSR on Herb Device.");
            // The seven subject fields are read from parameters; only "url" is allowed to be
            // absent here.
            string stepResultDataString = null;
            string identityCsr = string.Empty;
            Pipeline.Parameters.TryGetValue("url", out object Url);
            Pipeline.Parameters.TryGetValue("friendlyName", out object friendlyName);
            Pipeline.Parameters.TryGetValue("country", out object country);
            Pipeline.Parameters.TryGetValue("state", out object state);
            Pipeline.Parameters.TryGetValue("city", out object city);
            Pipeline.Parameters.TryGetValue("organization", out object organization);
            Pipeline.Parameters.TryGetValue("organizationalUnit", out object organizationalUnit);
            Pipeline.Parameters.TryGetValue("commonName", out object commonName);
            // All subject fields must be non-empty. Failure is recorded on ConfigItemResponse,
            // whereas the later failures in this method set Pipeline.Result.
            if ((string.IsNullOrEmpty(friendlyName?.ToString()) || string.IsNullOrEmpty(country?.ToString())
                || string.IsNullOrEmpty(state?.ToString()) || string.IsNullOrEmpty(city?.ToString()) || string.IsNullOrEmpty(organization?.ToString()) || string.IsNullOrEmpty(organizationalUnit?.ToString()) || string.IsNullOrEmpty(commonName?.ToString())))
            {
                stepResult = string.Empty;
                PipelineStep.Log.Error("Invalid input - required parameter is missing.");
                AddResultDetails("Required Parameter missing or null value passed");
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                return false;
            }
            
            StringBuilder data = new StringBuilder();
            // Builds a form body such as
            // friendlyName=dev1&countryCode=US&stateName=CA&localName=Town&orgName=Org&orgUnit=IT&commName=host.
            // Values are appended exactly as passed in.
            string payload = data.Append("friendlyName=" + friendlyName?.ToString() + '&' + "countryCode=" + country?.ToString() + '&' + "stateName=" + state?.ToString() + '&' + "localName=" + city?.ToString() + '&' + "orgName=" + organization?.ToString() + '&' + "orgUnit=" + organizationalUnit?.ToString() + '&' + "commName=" + commonName?.ToString())?.ToString();
            PipelineStep.Log.Debug($"The ticket to Create CSR is {payload}");
            try
            {
                // Posts the subject fields to the "url" parameter. The device is expected to
                // generate the key pair and CSR and to answer with a body containing "success".
                stepResultDataString = NetworkManager.SetRawData(Pipeline, Url?.ToString(), payload).Content;
                if (!stepResultDataString.Contains(success))
                {
                    string errorMessage = $"Failed to create CSR Certificate on device with the Response {stepResultDataString}";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    stepResult = string.Empty;
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                // Only an "Unauthorized" message stops the step here. Any other exception is
                // logged, and after a five-second pause the flow still goes on to the download,
                // which then decides the outcome.
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed; 
                    stepResult = string.Empty;
                    return false;
                }
                var errorResponseMessage = ex.Message;
                PipelineStep.Log.Info(errorResponseMessage);
                Thread.Sleep(5000);
            }
            // The CSR is fetched by friendly name from the fixed DownloadCSR path, not from the
            // "url" parameter.
            bool flag = DownlaodCsrCertficate(downloadUrl, friendlyName?.ToString(),out identityCsr);
            if (!flag)
            {
                string errorMessage = $"Failed to download CSR Certificate as a base64 format from device with the Response {identityCsr}";
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                PipelineStep.Log.Error(errorMessage);
                AddResultDetails(errorMessage);
                stepResult = string.Empty;
                return false;
            }
            // The downloaded CSR text becomes the step result for the next step.
            stepResult = identityCsr;
            return true;
        }
        /*****************************
         * Download CSR certificate As a Base64
         * ****************************/
        public bool DownlaodCsrCertficate(string downloadUrl,string friendlyName, out string base64Csr)
        {
            // The request body carries only the friendly name, for example friendlyName=dev1.
            string payload = "friendlyName=" + friendlyName;
            try
            {
                // The whole response body is taken as the CSR. Only a body containing "failed" is
                // rejected, and in that case the body is still handed back through base64Csr.
                base64Csr = NetworkManager.SetRawData(Pipeline, downloadUrl, payload).Content;

                if (base64Csr.Contains(failed))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                var errorResponseMessage = ex.Message;
                Log.Error(errorResponseMessage);
                base64Csr=string.Empty;
                // The detail names the pipeline's next order number and prefers the inner
                // exception's message when there is one.
                AddResultDetails(string.Format("PipelineStep {0} : {1}",
                            Pipeline.ExecuteNextOrderNumber,
                            ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                return false;
            }

            return true;
        }

        /*****************************
         * Install Certificate
         * ****************************/
        public bool InstallIdentityCertCgi(out object stepResult)
        {
            string deviceIdCertAliasName = string.Empty;
            string rp = string.Empty;
            string certAliasName = string.Empty;
            int httpTimeoutInSeconds = 60;
            // On the first deletion pass, a failed delete is ignored; the counter is raised before
            // the second pass so that failures are then reported.
            int anyOtherCertCallInt = 0;// parameter to check whether to delete every other cert or not 0 to check for every other cert and delete except currently set cert.
            bool exist = false;
            // Expected to be a base64 PKCS#12 blob produced by an earlier step.
            string installIdentityCertContent = this.Pipeline.LastResult?.ToString();
            string friendly_Name_certificate = string.Empty;
            string payloadData = string.Empty;
            Pipeline.Parameters.TryGetValue("url", out object Url);
            Pipeline.Parameters.TryGetValue("ModelName", out object _deviceModel);
            // Only the presence of the "password" key is checked; an empty or null value still
            // passes and is handed to the certificate loader.
            exist = Pipeline.Parameters.TryGetValue("password", out object _certificatepassword);
            // A boundary that changes per call, built from the current tick count in hex after
            // four dashes.
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            try
            {
                PipelineStep.Log.Debug("PipelineStepCertificatesForHerbs Started executing:");
                // A missing certificate is reported before any device call is made.
                if (string.IsNullOrEmpty(installIdentityCertContent))
                {
                    stepResult = "ERROR_NULL_INPUT";
                    payloadData = string.Format("The certificate to set is null or empty.  Input Validation failed.");
                    ReturnFailureResponse(payloadData, McoTranslation.Message.McoResultReason.InvalidInput);
                    return false;
                }
                if (!exist)
                {
                    stepResult = "ERROR_MISSING_PARAMETER";
                    payloadData = string.Format(
                        "Required parameter 'password' is missing.  Input Validation failed.");
                    ReturnFailureResponse(payloadData, McoTranslation.Message.McoResultReason.InvalidInput);
                    return false;
                }

                //Check currently installed certificate and delete other certificates if certificate removal.
                DeleteUnusedIDCerts(PipelineStepCertificatesForHerbs.deleteCertificateUrl, out deviceIdCertAliasName, anyOtherCertCallInt);

                // Creating a new Multipart Content
                MultipartFormDataContent httpContent = new MultipartFormDataContent(boundary);
                // At this point the first deletion pass has already run. deviceIdCertAliasName
                // holds the alias of a type-2 certificate the device reported as "used-in", or is
                // empty. The Content-Type set by MultipartFormDataContent is replaced so the
                // boundary parameter is written unquoted.
                httpContent.Headers.Remove("Content-Type");
                httpContent.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
                //Fetching device model from the jam to add to the CGI ticket in payload
                if (string.IsNullOrEmpty(_deviceModel?.ToString()))
                {
                    // The model name is needed later, where it is posted as the FriendlyName to
                    // the secure-connection CGI whenever the incoming alias is already in use.
                    stepResult = string.Empty;
                    payloadData = string.Format("Device Model is empty");
                    ReturnFailureResponse(payloadData,McoTranslation.Message.McoResultReason.InvalidInput);
                    return false;
                }

                //Decode the Base64 Certificate and valid to get the valid certificate.
                byte[] certBuffer = System.Convert.FromBase64String(installIdentityCertContent);
                // Loading the PKCS#12 with the password validates both. A wrong password throws,
                // and the catch below maps that message to InvalidInput, while invalid base64 ends
                // in the generic branch.
                X509Certificate2 base64EncodedCertificate = new X509Certificate2(certBuffer, _certificatepassword?.ToString());
                // The device alias is the certificate's friendly name or, failing that, its
                // subject CN.
                friendly_Name_certificate = ReadAliasNameFromCertificate(base64EncodedCertificate);
                StringContent certAliasNameString = new StringContent(friendly_Name_certificate);
                StringContent certPasswordString = new StringContent(_certificatepassword?.ToString());
                // The original PKCS#12 bytes are uploaded, not a re-export of the loaded
                // certificate.
                var byteArrayContent = new ByteArrayContent(certBuffer);

                // Setting the Param Name
                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "\"cert_download\"",
                };
                // The part name includes literal quotes, so the disposition reads
                // name="cert_download".
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-pkcs12");
                // Add into HttpContent
                // Adding all 3 Params together in one Payload
                httpContent.Add(certAliasNameString, "\"caAliasName\"");
                // Together these make three form parts: caAliasName, caPrivacyPwd and the
                // cert_download file.
                httpContent.Add(certPasswordString, "\"caPrivacyPwd\"");
                httpContent.Add(byteArrayContent);
                PipelineStep.Log.Debug("Started Certificate Installation with alias :" + friendly_Name_certificate);
                //Setting Secure communication.
                if (deviceIdCertAliasName.Equals(friendly_Name_certificate))
                {
                    // When the new alias equals the in-use certificate, the secure connection is
                    // first pointed at the model name so the old certificate can be deleted. After
                    // that, requests stop requiring a valid TLS certificate from the device. The
                    // delete response is not checked.
                    rp = PostPayloadToDevice(PipelineStepCertificatesForHerbs.secureConnectionUsageUrl, _deviceModel?.ToString());
                    Pipeline.Access.Credentials.RequireValidTLSCertificate = false;
                    PostPayloadToDevice(PipelineStepCertificatesForHerbs.deleteCertificateUrl, deviceIdCertAliasName);
                }
                //Installing new certificate.
                var response = XmlRest.SetRawData(Pipeline, Url?.ToString(), httpTimeoutInSeconds, httpContent).Content;
                // The upload uses XmlRest with a 60-second timeout and is checked twice: once for
                // "success" in the response, and once by looking for the alias in the certificate
                // list.
                PipelineStep.Log.Debug("Response after installation of certificate :" + response);
                // Check the response to ensure that the certificate is installed properly on the HERB enabled devices
                if (!response.Contains(PipelineStepCertificatesForHerbs.success))
                {
                    payloadData = $"Failed to install CA signed certificate with the Response {response}";
                    ReturnFailureResponse(payloadData, McoTranslation.Message.McoResultReason.SetVerifyFailed);
                    stepResult = string.Empty;
                    return false;
                }
                // Verification passes when the alias text appears anywhere in the GetCertList
                // response.
                if (!VerifyInstallation(friendly_Name_certificate))
                {
                    payloadData = $"Failed to install CA signed certificate with the Response {response}";
                    ReturnFailureResponse(payloadData, McoTranslation.Message.McoResultReason.SetVerifyFailed);
                    stepResult = string.Empty;
                    return false;
                }

                //Assigning newly installed certificate for secure Communication.
                rp = PostPayloadToDevice(PipelineStepCertificatesForHerbs.secureConnectionUsageUrl, friendly_Name_certificate);
                // Any response containing "failed" aborts the step, even though the certificate is
                // already installed.
                PipelineStep.Log.Debug("Response after assigning Secure Connection usage:" + rp);
                if (rp.Contains(PipelineStepCertificatesForHerbs.failed))
                {
                    AddResultDetails("SecureConnection Usage Failed to set");
                    stepResult = string.Empty;
                    return false;
                }
                // The second pass runs with a non-zero counter, so a delete answering "failed" now
                // ends the pass with false.
                anyOtherCertCallInt++;
                //Verifying the Identity of device and deleting other identity certificate.
                if (!DeleteUnusedIDCerts(PipelineStepCertificatesForHerbs.deleteCertificateUrl, out deviceIdCertAliasName, anyOtherCertCallInt))
                {
                    // Failing to remove old certificates is only recorded; the install still
                    // returns true.
                    AddResultDetails("CertificateDeletionFailed");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are mapped by message text. "NotFound" is rethrown as
                // EapItemNotSupportedException instead of returning false, and anything unmatched
                // is added to the result details.
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                }
                else if (ex.Message.Contains("The specified network password is not correct."))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    Log.Error("The specified network password is not correct.");
                    AddResultDetails("The specified network password is not correct.");
                }
                else if (ex.Message.Contains("NotFound"))
                {
                    PipelineStep.Log.DebugFormat("Resource Not Found");
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    AddingExceptionToResultDetails(ex);
                }
                stepResult = string.Empty;
                return false;
            }

            // On success the original base64 PKCS#12 input is passed on as the result.
            stepResult = Pipeline.LastResult; 
            return true;
        }
        /*****************************
         * Install the Csr signed certificate returned by the auth Service stored.
         * ****************************/
        public bool InstallIdentityCertFromCSRCgi(out object stepResult)
        {
            int anyOtherCertCallInt = 0;
            int httpTimeoutInSeconds = 60;
            string deviceIdCertAliasName = string.Empty;
            string errorMessage = string.Empty;
            string rp = string.Empty;
          
            Pipeline.Parameters.TryGetValue("url", out object Url);
            Pipeline.Parameters.TryGetValue("aliasName", out object alias);
            Pipeline.Parameters.TryGetValue("ModelName", out object _deviceModel);
            // The signed certificate text from the previous step, uploaded as ASCII bytes.
            string identityCertificateCsr = this.Pipeline.LastResult?.ToString();
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            // Creating a new Multipart Content
            MultipartFormDataContent httpContent = new MultipartFormDataContent(boundary);
            httpContent.Headers.Remove("Content-Type");
            httpContent.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
            string friendly_Name_certificate = alias?.ToString();
            // The "aliasName" parameter names the certificate on the device. Failure here is
            // recorded on ConfigItemResponse.
            if (string.IsNullOrEmpty(friendly_Name_certificate))
            {
                stepResult = string.Empty;
                PipelineStep.Log.Error("Invalid input - required parameter is missing.");
                AddResultDetails("Required Parameter missing or null value passed");
                Pipeline.ConfigItemResponse.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                return false;
            }
            //Check currently installed certificate and delete other certificates if certificate removed.
             DeleteUnusedIDCerts(PipelineStepCertificatesForHerbs.deleteCertificateUrl, out deviceIdCertAliasName, anyOtherCertCallInt);

            // This check runs after the first deletion pass, so certificates may already have been
            // deleted when the step fails for a missing model.
            if (string.IsNullOrEmpty(_deviceModel?.ToString()))
            {
                stepResult = string.Empty;
                errorMessage = string.Format("Device Model is empty");
                ReturnFailureResponse(errorMessage, McoTranslation.Message.McoResultReason.InvalidInput);
                return false;
            }
            try
            {

                // Text outside ASCII is replaced during encoding; the bytes are sent as
                // application/pkix-cert.
                ByteArrayContent byteArrayContent = new ByteArrayContent(Encoding.ASCII.GetBytes(identityCertificateCsr));

                // Setting the Param Name
                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "\"cert_download\"",
                };
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/pkix-cert");
                // Adding all Params together in one Payload
                httpContent.Add(new StringContent(friendly_Name_certificate), "\"CSRAliasName\"");
                // Only two parts are sent, CSRAliasName and cert_download; no password is needed
                // for this format.
                httpContent.Add(byteArrayContent);
                // The same in-use swap as the identity install, but TLS validation is left
                // unchanged.
                if (deviceIdCertAliasName.Equals(friendly_Name_certificate))
                {
                    rp = PostPayloadToDevice(PipelineStepCertificatesForHerbs.secureConnectionUsageUrl, _deviceModel?.ToString());
                    PostPayloadToDevice(PipelineStepCertificatesForHerbs.deleteCertificateUrl, deviceIdCertAliasName);
                }
                // Runs inside the try, so exceptions thrown from here on reach the catch; the
                // first deletion pass ran outside it.
                var response = XmlRest.SetRawData(Pipeline, Url?.ToString(), httpTimeoutInSeconds, httpContent).Content;
                if (!response.Contains(PipelineStepCertificatesForHerbs.success))
                {
                    errorMessage = $"Failed to install CA signed  CSR certificate with the Response {response}";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    stepResult = string.Empty;
                    return false;
                }
                if (!VerifyInstallation(friendly_Name_certificate))
                {
                    errorMessage = $"Failed to install CA signed certificate with the Response {response}";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    stepResult = string.Empty;
                    return false;
                }

                //Assigning the Secure Communication.
                rp = PostPayloadToDevice(PipelineStepCertificatesForHerbs.secureConnectionUsageUrl, friendly_Name_certificate);
                PipelineStep.Log.Debug("Response after assigning Secure Connection usage:" + rp);
                if (rp.Contains(PipelineStepCertificatesForHerbs.failed))
                {
                    AddResultDetails("SecureConnection Usage Failed to set");
                    stepResult = string.Empty;
                    return false;
                }
                anyOtherCertCallInt++;
                //Ensuring the Identity of certificate and deleting other certificates.
                if (!DeleteUnusedIDCerts(PipelineStepCertificatesForHerbs.deleteCertificateUrl, out deviceIdCertAliasName, anyOtherCertCallInt))
                {
                    AddResultDetails("CertificateDeletionFailed");
                }

            }
            catch (Exception ex)
            {
                // Only an "Unauthorized" message sets a reason; other exceptions return false
                // without details.
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                }

                stepResult = string.Empty;
                return false;
            }
            // Unlike the other operations, success returns an empty string rather than the last
            // result.
            stepResult =string.Empty;
            return true;
        }

        /*****************************
        * Read Friendlyname from certificate to assign alias
        * ****************************/
        public string ReadAliasNameFromCertificate(X509Certificate2 certBytes)
        {
            // For example, a certificate with no friendly name and the subject "CN=printer01,
            // O=Org" yields "printer01". A subject without a CN yields an empty alias.
            string cert_name = string.Empty;
            string friendlyName = certBytes.FriendlyName;
            string certSubject = certBytes.Subject;
            if (!string.IsNullOrEmpty(friendlyName))
            {
                cert_name = friendlyName;
            }
            else
            {
                // The first CN= match is used, and its value stops at the next comma.
                Regex pattern = new Regex("CN=([^,]+)");//Regex to split certificate subject to fetch friendlyName
                System.Text.RegularExpressions.Match match = pattern.Match(certBytes.Subject);
                cert_name = match.Success ? match.Groups[1].Value : string.Empty;
            }
            return cert_name;
        }

        /*****************************
        * POST refining the Device With the updated certificae Friendlyname for secure communication
        * ****************************/
        public string PostPayloadToDevice(string url, string certName)
        {
            // The single form field FriendlyName is used for both the delete and the
            // secure-connection CGI.
            string payload = "FriendlyName=" + certName;
            string rp = NetworkManager.SetRawData(Pipeline, url, payload).Content;
            return rp;
        }

        /// <summary>
        /// Shared failure path: sets Pipeline.Result to Failed with the given reason, then logs the
        /// message and adds it to the result details.
        /// </summary>
        public void ReturnFailureResponse(string errorMessage, McoTranslation.Message.McoResultReason reason)
        {
            Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
            Pipeline.ResultReason = reason;
            Log.Error(errorMessage);
            this.AddResultDetails(errorMessage);
        }
        /***********************************************************************************************
         * Checks Whether certificate is installed on the device by checking the response to device 
         * if certificate name  found return true else returns false
         ************************************************************************************************/
        public bool VerifyInstallation(string name)
        {
            string rp = string.Empty;
            bool result = false;
            try
            {
                // The match is a plain substring test on the list body, so it also succeeds when
                // the name is part of a longer alias.
                rp = NetworkManager.GetRawData(Pipeline, PipelineStepCertificatesForHerbs.getCertListUrl).Content;
                result = rp.Contains(name) ? true : false;
            }
            catch(Exception ex)
            {
                // An authorization failure sets the pipeline reason, while any other error simply
                // yields false.
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                    return false;
                }
                result = false;
                
            }    
             return result;
        }
        public bool InstallCACertCgi(out object stepResult)
        {
            int httpTimeoutInSeconds = 60;
            Pipeline.Parameters.TryGetValue("url", out object Url);
            Pipeline.Parameters.TryGetValue("certificateData", out object certificateData);
            string boundary = "----" + DateTime.Now.Ticks.ToString("x");
            try
            {
                // Creating a new Multipart Content
                MultipartFormDataContent httpContent = new MultipartFormDataContent(boundary);
                // The "certificateData" parameter must hold base64 certificate bytes. A missing or
                // invalid value throws inside the try and makes the step return false.
                byte[] certBuffer = System.Convert.FromBase64String(certificateData?.ToString());
                PipelineStep.Log.Debug("Converting Base64 certificate to BinaryData and converting that into byte array");

                //Decode the Base64 Certificate and valid to get the valid certificate.
                X509Certificate2 base64EncodedCertificate = new X509Certificate2();
                // The certificate is parsed only to read an alias; the raw bytes are what get
                // uploaded.
                base64EncodedCertificate.Import(certBuffer);
                string rootAliasName = ReadAliasNameFromCertificate(base64EncodedCertificate);
                PipelineStep.Log.Debug($"Value of rootAliasName {rootAliasName}");
                StringContent alias = new StringContent(rootAliasName);
                var byteArrayContent = new ByteArrayContent(certBuffer);
                //Setting the Param Name
                byteArrayContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                {
                    Name = "\"cert_download\"",
                };
                // Sent as a CA certificate part, with the alias in the rootAliasName field.
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/x-x509-ca-cert");
                //Combining both certificate and alias name together.
                httpContent.Add(alias, "\"rootAliasName\"");
                httpContent.Add(byteArrayContent);
                // The header is replaced after the parts are added; the boundary is the same
                // either way.
                httpContent.Headers.Remove("Content-Type");
                httpContent.Headers.Add("Content-Type", "multipart/form-data; boundary=" + boundary);
                //Installing the certificate.
                var response = XmlRest.SetRawData(Pipeline, Url?.ToString(), httpTimeoutInSeconds, httpContent).Content;
                // As with identity installs, the upload must report "success" and the alias must
                // then show up in the certificate list.
                if (!response.Contains(PipelineStepCertificatesForHerbs.success))
                {
                    string errorMessage = $"Failed to install root certificate with the Response {response}";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    stepResult = string.Empty;
                    return false;
                }
                bool resultSetVerify=VerifyInstallation(rootAliasName);
                PipelineStep.Log.Debug("check if set is successful or not and proceed for verification");
                if (!resultSetVerify)
                { 
                    string errorMessage = $"Failed to install root certificate with the Response {response}";
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;
                    PipelineStep.Log.Error(errorMessage);
                    AddResultDetails(errorMessage);
                    stepResult = string.Empty;
                    return false;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                }
                stepResult = string.Empty;
                return false;
            }
            // CA install passes the last result through unchanged on success.
            stepResult = Pipeline.LastResult;
            return true; 
        }
        /*****************************
        * Identify the unused certificate and deletes other than set identity certificate
        * ****************************/
        public bool DeleteUnusedIDCerts(string url, out string cert_name,int counter)
        {
            cert_name = string.Empty;
            // The certificate list is a flat JSON object in which each "...type" key pairs with
            // the matching "...name" key. For example, {"c1type":"2","c1name":"devId"} leads to a
            // delete request for "devId".
            string rp = NetworkManager.GetRawData(Pipeline, PipelineStepCertificatesForHerbs.getCertListUrl).Content;
            PipelineStep.Log.Debug("Response From Device :"+rp);
            int value = 2; //Every device should have atleast one Identity CSR Signed Certificate which is set at that time of enrollment.Rest others are identity certificates.  
            var jsonResponse = JsonConvert.DeserializeObject<JObject>(rp);

            // Only properties whose name ends in "type" and whose value is exactly "2" are
            // selected. The name key is found by replacing "type" with "name" in the property
            // name.
            foreach (string designatedDeleteArgument in jsonResponse.Properties().Where(property => (property.Value?.ToString()).Equals(value.ToString()) && property.Name.EndsWith("type")).Select(property => jsonResponse.SelectToken(property.Name.Replace("type", "name"))?.ToString()))
            {
                PipelineStep.Log.Debug("Started Deleting the certificate :"+designatedDeleteArgument);
                // Deletes always go to deleteCertificateUrl, whatever url is passed in.
                string deleteresponse = PostPayloadToDevice(PipelineStepCertificatesForHerbs.deleteCertificateUrl, designatedDeleteArgument);
                PipelineStep.Log.Debug("Response after Deletion of certificate :"+deleteresponse);
                // A "used-in" reply marks the in-use certificate, whose alias is handed back
                // through cert_name. If several certificates reply this way, the last one wins.
                if (deleteresponse.Contains("used-in"))
                {
                    cert_name = designatedDeleteArgument;
                }
                else if (deleteresponse.Contains(PipelineStepCertificatesForHerbs.failed) && counter != 0)
                {
                    return false;
                }

            }
            // True also when no type-2 certificate exists, in which case cert_name stays empty.
            return true;
        }
        public bool GetCertDeviceCaDetails(out object stepResult)
        {
            StringBuilder builder = new StringBuilder();
            Pipeline.Parameters.TryGetValue("url", out object Url);
            try
            {
                string rp = NetworkManager.GetRawData(Pipeline, Url?.ToString()).Content;
                // A "failed" reply means no root certificate is present and counts as success with
                // an empty result.
                if (rp.Contains(PipelineStepCertificatesForHerbs.failed))
                {
                    PipelineStep.Log.Debug("No Root certificate is present");
                    stepResult = string.Empty;
                    return true;
                }
                // Splits the PEM bundle at each END marker, so each piece but the last holds one
                // certificate's BEGIN line and base64 body.
                var certificateArray = rp.Split(new[] { "-----END CERTIFICATE-----" }, StringSplitOptions.RemoveEmptyEntries);
                var certificates = new List<string>(certificateArray);
                // The last split element is discarded. When the bundle ends with a newline after
                // the final END marker, that element is only the trailing text, so every
                // certificate is kept.
                certificates.RemoveAt(certificateArray.Length - 1);
                certificates.ForEach(cert =>
                {
                    // The text after the BEGIN marker is decoded; Convert.FromBase64String skips
                    // the whitespace and line breaks inside it.
                    var certificate = new X509Certificate2(Convert.FromBase64String(cert.Split(new[] { "-----BEGIN CERTIFICATE-----" }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault()));
                    builder.Append(certificate.Thumbprint);
                    builder.Append('|');
                });
           }
            catch (Exception ex)
            {
                if (ex.Message.Contains("Unauthorized"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                }
                else
                {
                    AddingExceptionToResultDetails(ex);
                }
                stepResult = string.Empty;
                return false;
            }
            // Thumbprints are joined with '|' and the trailing separator is trimmed, for example
            // "AB12…|CD34…".
            stepResult = builder?.ToString().TrimEnd('|');
            return true;
        }
    }
}
