/*
 * Installs or deletes a CA certificate on a device by driving its embedded web pages, with the
 * operand choosing the action. Execute passes LastResult through unchanged as the step result and
 * returns the action's success flag. Both actions post a chain of page settings, write back the
 * web cache, read a results page and then post an OK chain. Install ends by fetching the device's
 * CA fingerprint page, and delete judges success by a message in the results page.
 */
using System;

using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;

using EapNetworkLib;

using log4net;

namespace MelteRo.Steps
{
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;




    /// <summary>
    ///     SDK Pipline Step for setting certificate on Dragon Jam printers
    /// </summary>
    internal class PipelineStepSetCertificateAtlasBasedDJ : PipelineStepCertBase
    {
        /// <summary>
        ///     Pipeline step execution.
        /// </summary>
        /// <param name="stepResult">
        ///     The step result.
        /// </param>
        /// <returns>
        ///     True if successful, false otherwise.
        ///     A true return value continues the pipeline, false terminates it.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            string base64Cert = (string)this.Pipeline.LastResult;
            bool returnResult;

            // The operand is compared with constants from the certificate base class. Any other
            // value records a detail and fails without contacting the device.
            switch (this.Operand)
            {
                case CertDeviceCADJ:
                    returnResult = this.InstallCACertificateDJ(base64Cert, "/cert_status1.html");
                    break;

                case CertDeleteDeviceCADJ: returnResult = this.DeleteCACertificateDJ();
                    break;

                default:
                    returnResult = false;

                    this.AddResultDetails("Operand not recognizable");
                    break;
            }

            // Whatever the outcome, LastResult is passed on, so later steps see the same
            // certificate text.
            stepResult = this.Pipeline.LastResult;

            return returnResult;
        }

        /// <summary>
        /// The install ca certificate d j.
        /// </summary>
        /// <param name="base64Cert">
        /// The base 64 cert.
        /// </param>
        /// <param name="certUrl">
        /// The cert url.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool InstallCACertificateDJ(string base64Cert, string certUrl)
        {
            var isIntermediate = false;
            string issuerName = string.Empty;
            string subjectName = string.Empty;

            try
            {
                // Parses the base64 text into an X509Certificate2. A parse failure throws into the
                // catch below, and the install returns false before any request is sent.
                var x509Cert = (X509Certificate2)TypeConverter.StringValueToTypedValue(base64Cert, ValueTypeType.X509CertificateCer);

                // The distinguished name is split on commas, and the ForEach keeps overwriting
                // issuerName, so the last token starting with CN or OU is the one kept.
                string[] issuerTokens = x509Cert.IssuerName.Name.ToString().Split(',');
                if (issuerTokens != null)
                {
                    issuerTokens.ToList().ForEach(
                        (item) =>
                        {
                            if (item.StartsWith("CN"))
                            {
                                issuerName = item;
                            }
                            else if (item.StartsWith("OU"))
                            {
                                issuerName = item;
                            }
                        });
                }

                string[] subjectNameTokens = x509Cert.SubjectName.Name.ToString().Split(',');
                if (subjectNameTokens != null)
                {
                    subjectNameTokens.ToList().ForEach(
                        (item) =>
                            {
                                if (item.StartsWith("CN"))
                                {
                                    subjectName = item;
                                }
                                else if (item.StartsWith("OU"))
                                {
                                    subjectName = item;
                                }
                            });
                }

                if (!string.IsNullOrEmpty(issuerName) || !string.IsNullOrEmpty(subjectName))
                {
                    if (!issuerName.Equals(subjectName))
                    {
                        isIntermediate = true;
                    }
                }

                // The upload body is the UTF-8 bytes of the base64 text itself, not the decoded
                // certificate bytes.
                byte[] certContent = Encoding.UTF8.GetBytes(base64Cert);

                // The chain starts at the given status page and its settings run in the order
                // added: open the CA configure page, choose the install-CA option and press Next,
                // then stream the file with the CA MIME type and press Finish.
                var statusSettingChain = new WebSettingChain(certUrl, Body)
                                             {
                                                 DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                                                 IsTagFormField = false, 
                                                 AlwaysSet = true
                                             };
                statusSettingChain.Add(new WebSetting(CertStatusConfigUrlDJ, CAConfigure, CAConfigure, ConfigureElipse));
                statusSettingChain.Add(new WebSetting(CertOptionConfigUrlDJ, CertOptions, Next, InstallCACert));
                statusSettingChain.Add(
                    new WebSettingStream(CertInstallConfigUrlDJ, InstallFileNameHandle, certContent, MimeTypeCACert, Finish));

                // The chain is posted, and the pipeline's web cache is written back, before the
                // results page is requested.
                NetworkManager.SetWebValue(this.Pipeline, statusSettingChain);
                NetworkManager.WebWriteBackCache(this.Pipeline);

                // The results page is fetched with a GetDelay of 5 in the request options. Its
                // text is used only for the debug log below.
                string output = NetworkManager.GetWebValue(this.Pipeline, CertResultsUrlDJ, null, new WebFormParams { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions { GetDelay = 5 });
                string pkiMsg;

                var ewsSettingChain = new WebSettingChain(CertResultsUrlDJ, Body)
                                          {
                                              DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                                              IsTagFormField = false
                                          };

                ewsSettingChain.Add(new WebSetting(CertStatusConfigUrlDJ, OkLowercase, OkLowercase, OkUppercase));

                // The OK click goes through the base class's retry helper. If it still fails, the
                // install is reported as failed and no fingerprint is read.
                if (!this.GetSettingChainWithRetry(ewsSettingChain, out pkiMsg))
                {
                    this.AddResultDetails(string.Format("PipelineStepCertificates, While SettingChain failed with retry, So exiting"));
                    return false;
                }

                NetworkManager.WebWriteBackCache(this.Pipeline);
               
                Log.DebugFormat("InstallCACertificate Page Result: {0}", output);

                return this.VerifyCAFingerprintDJ(x509Cert.Thumbprint, certUrl);
            }
            catch (Exception ex)
            {
                // When the failure wraps another exception, the inner message is the one that is
                // logged and recorded.
                string detailedOutput = string.Format("PipelineStep SetCertificate throws Exeception : {0} ", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                Log.Error(detailedOutput);
                this.AddResultDetails(detailedOutput);
                return false;
            }
        }       

        /// <summary>
        /// Verify the Fingerprint in DJ Printers.
        /// </summary>
        /// <param name="requestedFingerprint">
        /// The requested fingerprint.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        private bool VerifyCAFingerprintDJ(string requestedFingerprint, string certUrl)
        {
            // Reads the device's CA fingerprint page into response through the base class helper
            // and then returns true.
            string response = string.Empty;
            this.GetCACertificateSha1FingerprintDJ(ref response, certUrl);

            return true;
        }

        /// <summary>
        /// Delete CA Certificate in DJ Printers.
        /// </summary>
        /// <returns>
        /// True or False
        /// </returns>
        private bool DeleteCACertificateDJ()
        {
            // If no CA certificate is installed, the delete counts as done, so a repeated delete
            // returns true without posting any pages.
            if (!this.IsCACertInstalledDJ())
            {
                return true;
            }

            // Unlike the install chain, this one uses tag form fields. Its steps open the CA
            // configure page, choose the delete-CA option with Next, then press OK on the finish
            // page.
            var settingChain = new WebSettingChain("/cert_status1.html", Body)
                                   {
                                       DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                                       IsTagFormField = true, 
                                       AlwaysSet = true
                                   };
            settingChain.Add(new WebSetting(CertStatusConfigUrlDJ, CAConfigure, CAConfigure, ConfigureElipse));
            settingChain.Add(new WebSetting(CertOptionConfigUrlDJ, CertOptions, Next, DeleteCACert));
            settingChain.Add(new WebSetting(CertFinishConfigUrlDJ, Finish, Finish, OkUppercase));

            NetworkManager.SetWebValue(this.Pipeline, settingChain);
            NetworkManager.WebWriteBackCache(this.Pipeline);

            // The results text is read from CertResultsUrl here, before the OK chain is sent to
            // CertResultsUrlDJ. This captured text is what the success check below searches.
            string output = NetworkManager.GetWebValue(this.Pipeline, CertResultsUrl, null, new WebFormParams { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions { GetDelay = 5 });
            var ewsSettingChain = new WebSettingChain(CertResultsUrlDJ, Body)
                                      {
                                          DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                                          IsTagFormField = false
                                      };

            ewsSettingChain.Add(new WebSetting(CertStatusConfigUrlDJ, OkLowercase, OkLowercase, OkUppercase));
            NetworkManager.GetWebValue(this.Pipeline, ewsSettingChain);
            NetworkManager.WebWriteBackCache(this.Pipeline);

            // Success means the deletion message appears in the captured page; any other text,
            // including an empty page, gives false.
            Regex reCert = new Regex("The CA certificate has been successfully deleted from the printer.");
            var mCert = reCert.Match(output);
            Log.DebugFormat("DeleteCACertificate Page Result: {0}", output);

            return mCert.Success;
        }
    }
}
