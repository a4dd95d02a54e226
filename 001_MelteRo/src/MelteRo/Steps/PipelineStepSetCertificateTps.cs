/*
 * Installs or deletes a CA certificate on TPS devices through their embedded web pages, with the
 * operand choosing the action and LastResult passed on unchanged. Install uploads the certificate,
 * confirms the result page, and then checks the serial number the device reports against the
 * certificate's. Delete posts the removal pages and looks for a deletion message. Exceptions from
 * the web calls or from the certificate parse are not caught in this class.
 */
using System;

using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;

using EapNetworkLib;

using log4net;

namespace MelteRo.Steps
{
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Text.RegularExpressions;



    /// <summary>
    ///     SDK Pipline Step for setting certificate on TPs printers
    /// </summary>
    internal class PipelineStepSetCertificatetps : PipelineStepCertBase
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

            // Only the two TPS operand constants from the base class are handled; any other value
            // records a detail and returns false.
            switch (this.Operand)
            {
                case CertDeviceCAtps:
                    returnResult = this.InstallCACertificateTps(base64Cert, CertStatusUrlTps, CertResultsUrlTps);
                    break;

                case CertDeleteDeviceCAtps: returnResult = this.DeleteCACertificateTps();
                    break;

                default:
                    returnResult = false;

                    this.AddResultDetails("Operand not recognizable");
                    break;
            }

            stepResult = this.Pipeline.LastResult;
            
            return returnResult;
        }

        /// <summary>
        /// Install the CA certificate in TPS Model.
        /// </summary>
        /// <param name="base64Cert">
        /// The base 64 cert.
        /// </param>
        /// <param name="certUrl">
        /// The cert url.
        /// </param>
        /// <param name="certResultsUrl">
        /// The cert results url.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        private bool InstallCACertificateTps(string base64Cert, string certUrl, string certResultsUrl)
        {
            // The upload body is the UTF-8 bytes of the base64 text. Upload and OK return nothing,
            // so the install's result rests only on the serial number check.
            byte[] certContent = Encoding.UTF8.GetBytes(base64Cert);
            this.UploadCACertificateTps(certUrl, certContent);
            this.ClickOkTps(certResultsUrl);

            var x509Cert = (X509Certificate2)TypeConverter.StringValueToTypedValue(base64Cert, ValueTypeType.X509CertificateCer);
            return this.VerifySerialNumberTps(x509Cert.SerialNumber);
        }

        /// <summary>
        /// Upload CA Certificate In TPs Model.
        /// </summary>
        /// <param name="certUrl">
        /// The cert url.
        /// </param>
        /// <param name="certContent">
        /// The cert content.
        /// </param>
        private void UploadCACertificateTps(string certUrl, byte[] certContent)
        {
            // Each request in this chain sets AllowAutoRedirect to false, so redirects in the
            // responses are not followed. The order matters: configure page, then the install-CA
            // option with Next, then the file stream with Finish.
            var settingChain = new WebSettingChain(certUrl, Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                IsTagFormField = false, 
                AlwaysSet = true, 
                AllowAutoRedirect = false
            };
            settingChain.Add(new WebSetting(CertStatusConfigUrlTps, CAConfigureTps, CAConfigureTps, ConfigureElipseTps)
            {
                AllowAutoRedirect = false
            });
            settingChain.Add(new WebSetting(CertOptionConfigUrlTps, CertOptionsTps, Next, InstallCACertTps)
            {
                AllowAutoRedirect = false
            });
            settingChain.Add(new WebSettingStream(CertInstallConfigUrlTps, InstallFileNameHandleTps, certContent, MimeTypeCACert, Finish)
            {
                AllowAutoRedirect = false
            });

            // The chain is posted, and the pipeline's web cache is written back, before the OK
            // page is visited.
            NetworkManager.SetWebValue(this.Pipeline, settingChain);
            NetworkManager.WebWriteBackCache(this.Pipeline);
        }

        /// <summary>
        /// ClickOkTps for TPS Printers
        /// </summary>
        /// <param name="certResultsUrl">
        /// The cert results url.
        /// </param>
        private void ClickOkTps(string certResultsUrl)
        {
            // The results page is read first with no request options, and then the OK setting is
            // posted against that same page.
            NetworkManager.GetWebValue(this.Pipeline, certResultsUrl, null, new WebFormParams() { FieldName = Body, IsTagFormField = false }, null);
            var settingChain = new WebSettingChain(certResultsUrl, Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                IsTagFormField = false
            };
            settingChain.Add(new WebSetting(CertStatusConfigUrlTps, OkLowercaseTps, OkLowercaseTps, OkUppercase)
            {
                AllowAutoRedirect = false
            });
            NetworkManager.SetWebValue(this.Pipeline, settingChain);
            NetworkManager.WebWriteBackCache(this.Pipeline);
        }

        /// <summary>
        /// Verify the Serial Number in TPS Printers.
        /// </summary>
        /// <param name="requestedSerialNumber">
        /// The requested serial number.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        private bool VerifySerialNumberTps(string requestedSerialNumber)
        {
            string tpsVerificationResult = string.Empty;
          // The helper is asked for the SerialNumber parameter and fills tpsVerificationResult by
          // reference; its return value is also passed into the comparison.
          var result = this.GetTPSPrinterEWSParamaters(ref tpsVerificationResult, VerificationParameter.SerialNumber);
            // Colons and lowercase x are stripped from the device text before the comparison, e.g.
            // "0x1a:2b" becomes "01a2b"; X509Certificate2.SerialNumber is hex without separators.
            return this.CompareSerialNosTPS(result, requestedSerialNumber, tpsVerificationResult.Replace(":", "").Replace("x", ""));
            
        }

        /// <summary>
        /// Delete CA Certificate in TPS Printers.
        /// </summary>
        /// <returns>
        /// True or False
        /// </returns>
        private bool DeleteCACertificateTps()
        {
            // A device with no CA certificate installed counts as already deleted and returns
            // true.
            if (!this.IsCACertInstalledTPS())
            {
                return true;
            }

            // Tag form fields are used here, as in the other delete path. The steps open the
            // configure page, choose the delete option with Next, and press OK on the finish page.
            var settingChain = new WebSettingChain(CertStatusUrlTps, Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                IsTagFormField = true, 
                AlwaysSet = true
            };
            settingChain.Add(new WebSetting(CertStatusConfigUrlTps, CAConfigureTps, CAConfigureTps, ConfigureElipseTps));
            settingChain.Add(new WebSetting(CertOptionConfigUrlTps, CertOptionsTps, Next, DeleteCACertTps));
            settingChain.Add(new WebSetting(CertFinishConfigUrlTps, Finish, Finish, OkUppercase));
      
            NetworkManager.SetWebValue(this.Pipeline, settingChain);

            NetworkManager.WebWriteBackCache(this.Pipeline);
            
                   // The result page text is captured before the OK confirmation is posted, and it
                   // is the text the deletion check searches.
                   string output = NetworkManager.GetWebValue(this.Pipeline, "/hp/device/set_config_networkCAResult2.html?tab=Networking&amp;menu=NetCerts", null, new WebFormParams { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions { GetDelay = 5 });
            WebSettingChain settingChainDelete = new WebSettingChain("/hp/device/set_config_networkCAResult2.html?tab=Networking&amp;menu=NetCerts ", Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials, 
                IsTagFormField = false
            };
            settingChainDelete.Add(new WebSetting(CertStatusConfigUrlTps, OkLowerCaseDeleteTps, OkLowerCaseDeleteTps, OkUppercase));
            // The OK post against the result page runs through GetWebValue with the chain, and
            // then the cache is written back.
            NetworkManager.GetWebValue(this.Pipeline, settingChainDelete);
                NetworkManager.WebWriteBackCache(this.Pipeline);
            
            // Success depends only on the deletion message being present in the captured text; a
            // missing or different message returns false.
            Regex reCert = new Regex("The CA certificate has been deleted.");
            var mCert = reCert.Match(output);
            Log.DebugFormat("DeleteCACertificate Page Result: {0}", output);
            
            return mCert.Success;
        }
    }
}
