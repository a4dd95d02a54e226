/*
 * Assigns the NetworkIdentity usage to an identity certificate on the device, then reads the
 * certificate's usage list to check NetworkIdentity, EmailSigning and IPsecUsage. The set is
 * skipped when the CertUsages parameter already names NetworkIdentity. The set and the read are
 * each retried, and DelayForRetry spaces the failures through one counter shared by both. Only a
 * NetworkIdentity usage that was neither set nor found fails the step. Missing email or IPsec
 * usages are reported in the result details while the step still returns true.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using System.Collections.Generic;

namespace MelteRo.Steps
{
    class PipelineStepSetNetworkAndVerifyUsages : PipelineStep
    {
        private INetworkManagerXmlRest xmlRest;

        internal INetworkManagerXmlRest XmlRest
        {
            private get
            {
                return this.xmlRest ?? NetworkManager.Instance;
            }
            set
            {
                this.xmlRest = value;
            }
        }
        /// <summary>
        /// This is the base delay, multiplied by the retry counter. attemLen is that counter and
        /// persists across calls, so set failures and read failures advance the same sequence.
        /// </summary>
        private int intialRetryDelay = 2000;
        const int totalAttempts = 3;
        const string url = "/certificatemanagement";
        const string xpath = "//s:Envelope/s:Body/cert:CertificateInfo/cert:UsageList/cert:Usage";
        const string getTicketId = "GetRequestJedi.CertificateManagementIdentityCertificateInfo";
        private const string networkIdentity = "NetworkIdentity";
        private const string ipUsage = "IPsecUsage";
        private const string emailSign = "EmailSigning";
        private int attemLen = 0;
        protected override bool Execute(out object stepResult)
        {
            int attempt = 0, attempt_get = 0;
            object selectorName;
            this.Pipeline.Parameters.TryGetValue("selectorName", out selectorName);
            object selectorValue;
            this.Pipeline.Parameters.TryGetValue("selectorValue", out selectorValue);
            object additionalHints;
            this.Pipeline.Parameters.TryGetValue("additionalHints", out additionalHints);
            object thumbprint;
            this.Pipeline.GlobalVariables.TryGetValue("thumbprint", out thumbprint);
            object ipsecUsage;
            this.Pipeline.GlobalVariables.TryGetValue("IPsecUsage", out ipsecUsage);
            object emailSigning;
            this.Pipeline.GlobalVariables.TryGetValue("EmailSigning", out emailSigning);
            object emailSigningReason;
            this.Pipeline.GlobalVariables.TryGetValue("EmailSigningReason", out emailSigningReason);
            object certUsages;
            this.Pipeline.Parameters.TryGetValue("CertUsages", out certUsages);
            Dictionary<string, string> additionalHintsValues = null;

            // When present, additionalHints must be a Dictionary<string, string>, since it is cast
            // directly.
            if (additionalHints != null)
            {
                additionalHintsValues = (Dictionary<string, string>)additionalHints;
            }

            bool networkIdentityUsage = true;
            bool getResponse = true;
            bool emailUsage = true;
            string var = string.Empty;

            string thumb = thumbprint?.ToString();
            // IPsecUsage and EmailSigning come from global variables as strings. An absent or
            // empty value means the usage is not requested, and any other value must be a string
            // that bool.Parse accepts.
            bool IPsecUsage = string.IsNullOrEmpty(ipsecUsage?.ToString()) ? false : bool.Parse((string)ipsecUsage);
            bool EmailSigning = string.IsNullOrEmpty(emailSigning?.ToString()) ? false : bool.Parse((string)emailSigning);
            Log.Debug("PipelineStepSetNetworkAndVerifyUsages Started executing:");
            // The loop condition allows up to four calls: attempt goes 1, 2, 3, 4 and stops once
            // it exceeds 3. A CertUsages value containing NetworkIdentity ends the loop at once
            // without contacting the device.
            do
            {
                Log.Debug("Initiating Set NetworkIdentity Usage on the device.");
                if (certUsages != null && certUsages.ToString().Contains(networkIdentity))
                {
                    networkIdentityUsage = true;
                }
                else
                {
                    networkIdentityUsage = setnetworkIdentity(selectorName?.ToString(), selectorValue?.ToString(), additionalHintsValues);
                    attempt++;
                }
            } while (networkIdentityUsage == false && attempt <= 3);

            // This runs even when the set was skipped or failed, because every check below
            // inspects the usage list read into var. After four failed reads, var stays empty.
            do
            {
                Log.Debug("Started Certification Usages Verification on device.");
                getResponse = GetCertificateUsage(thumb, out var);
                attempt_get++;
            } while (getResponse == false && attempt_get <= 3);


            // A failed set is tolerated when the usage list still shows NetworkIdentity. Otherwise
            // the detail NetworkIdentityFailedToSetOnDevice is recorded and the step fails.
            if (networkIdentityUsage == false && !var.Contains(networkIdentity))
            {
                ReturnResultDetails(networkIdentity, emailSigningReason);
                stepResult = "Failed";
                return false;
            }

            if (emailSigningReason != null && emailSigningReason.ToString().Equals("EmailSigningUsageNotSupportedOnDevice"))
            {
                this.AddResultDetails("EmailSigningUsageNotSupportedOnDevice");
            }
            else
            {
                // When EmailSigning is requested and the reason is
                // "EmailSigningUsageNotSupported", EmailSigningUsageNotSupportedOnCertificate is
                // recorded. Otherwise, a usage list lacking EmailSigning records that same text
                // when any reason is set, and EmailSigningFailedToSetOnDevice when none is. When
                // EmailSigning is not requested, emailUsage is true.
                emailUsage = !(EmailSigning == true) || ((emailSigningReason != null && emailSigningReason.ToString().Equals("EmailSigningUsageNotSupported")) ? ReturnResultDetails(emailSign, emailSigningReason) : (!var.Contains(emailSign) ? ReturnResultDetails(emailSign, emailSigningReason) : true));
            }
            // Usages are matched by substring search in the raw usage text. When IPsec is
            // requested but absent, IPsecUsageFailedToSetOnDevice is recorded.
            bool ipSecUsage = !(IPsecUsage == true) || ((!var.Contains(ipUsage)) ? ReturnResultDetails(ipUsage, emailSigningReason) : true);

            if (emailUsage == false && ipSecUsage == false)
            {
                this.AddResultDetails("BothIpSecAndEmailUsageFailed");
            }

            // This point is reached even when the email and IPsec checks failed; those outcomes
            // exist only as result details.
            stepResult = this.Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Sleeps 2000 ms times the counter on the first three calls, giving 2 s, 4 s and 6 s. The
        /// fourth call resets the counter to zero without sleeping, so a fifth call sleeps 2 s
        /// again.
        /// </summary>
        public void DelayForRetry()
        {
            attemLen += 1;
            int delayInMilliSeconds = (this.intialRetryDelay * attemLen);
            if (attemLen <= 3)
            {
                ThreadManager.Sleep(delayInMilliSeconds, "retry delay for certificate usage verifications");
            }
            else
            {
                attemLen = 0;
            }
        }

        public bool GetCertificateUsage(string thumb, out string value)
        {
            try
            {
                // Selects the Usage elements of the certificate whose Thumbprint matches thumb.
                // Only the three caught exception types become a retryable false; any other
                // exception leaves the step.
                value = this.XmlRest.GetXmlRestValue(this.Pipeline, url, new XmlSelectionParams { Xpath = xpath, SelectorName = "Thumbprint", SelectorValue = thumb}, null, getTicketId);
            }
            catch (XmlRestSettingException ex)
            {
                value = string.Empty;
                this.DelayForRetry();
                Log.Info("PipelineStepSetNetworkAndVerifyUsages Failed with the exception: " + ex + ",Thus Retrying the Pipeline.");
                return false;
            }
            catch (EapConnectionException ex)
            {
                value = string.Empty;
                this.DelayForRetry();
                Log.Info("PipelineStepSetNetworkAndVerifyUsages Failed with the exception: " + ex + ",Thus Retrying the Pipeline.");
                return false;
            }
            catch (EapConnectionRefusedException)
            {
                value = string.Empty;
                this.DelayForRetry();
                Log.Info("PipelineStepSetNetworkAndVerifyUsages Failed with the exception EapConnectionRefused,Thus Retrying the Pipeline.");
                return false;
            }
            return true;
        }

        public bool setnetworkIdentity(string selectorName, string selectorValue, Dictionary<string, string> additionalHints)
        {
            try
            {
                // This call goes through the static NetworkManager rather than the XmlRest
                // property, so an assigned XmlRest does not affect the set. The set requests
                // AlwaysSet and DisableSetVerify, and Execute checks the outcome through
                // GetCertificateUsage. The cache write-back and the 2 s pause follow only a set
                // that did not throw.
                NetworkManager.SetXmlRestValue(this.Pipeline, url, new XmlSelectionParams { Xpath = xpath, SelectorName = selectorName, SelectorValue = selectorValue, AdditionalHintValues = additionalHints }, new HttpRequestOptions { Flags = HttpRequestOptions.OptionFlags.AlwaysSet | HttpRequestOptions.OptionFlags.DisableSetVerify }, getTicketId, "SetUnifiedIdentityCertUsageJedi.SetCertificateUsage", networkIdentity);
                var address = new DeviceAddress { HostAddress = this.Pipeline.Access.Address };
                NetworkManager.XmlRestWriteBackCache(address);
                ThreadManager.Sleep(2000, "Sleep for 2 sec");
            }
            catch (EapSettingVerifyException ex)
            {

                if (ex != null)
                {

                    // Records the first setting error's status message when the list has one. The
                    // method still returns false, so Execute retries.
                    string peerCertVerifyResult = string.Empty;
                    this.DelayForRetry();
                    if (ex.SettingsErrorList.Count > 0 && ex.SettingsErrorList[0].Status != null)
                    {
                        peerCertVerifyResult = ex.SettingsErrorList[0].Status?.Message;
                        Log.Info(peerCertVerifyResult);
                        this.AddResultDetails(peerCertVerifyResult);
                    }
                    return false;
                }
            }
            catch (EapConnectionRefusedException ex)
            {

                if (ex != null)
                {
                    this.DelayForRetry();
                    this.AddResultDetails(ex.Message);
                    Log.Info("PipelineStepSetNetworkAndVerifyUsages Failed with the exception: " + ex + "Thus Retrying the Pipeline.");
                    return false;
                }
            }
            catch (EapConnectionException ex)
            {

                if (ex != null)
                {
                    this.DelayForRetry();
                    this.AddResultDetails(ex.Message);
                    Log.Info("PipelineStepSetNetworkAndVerifyUsages Failed with the exception: " + ex + "Thus Retrying the Pipeline.");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Always returns false, so callers use it as the failed outcome of a check. For example,
        /// ("IPsecUsage", null) gives IPsecUsageFailedToSetOnDevice, and ("EmailSigning", any
        /// non-null reason) gives EmailSigningUsageNotSupportedOnCertificate.
        /// </summary>
        public bool ReturnResultDetails(string Usage, object emailSigningReason)
        {
            string reason = string.Empty;
            reason = Usage.Equals(emailSign) && emailSigningReason != null ? Usage + "UsageNotSupportedOnCertificate" : Usage + "FailedToSetOnDevice";
            this.AddResultDetails(reason);
            PipelineStep.Log.Error(reason);
            return false;
        }
    }
}
