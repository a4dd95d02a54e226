/*
 * Base pipeline step for certificate work against a device's embedded web server. It holds the URL
 * paths, form field names and text markers for three page families: paths under /websecurity, the
 * shorter DJ paths, and the TPS paths under /hp/device. Its helpers load a status page through
 * NetworkManager.GetWebValue and look for "Not Installed" text, then walk a WebSettingChain to a
 * view page and pull a SHA1 fingerprint, serial number, public key or expiry date out with regexes
 * or HtmlAgilityPack. The device identity certificate is read by a direct TLS handshake instead.
 * The compare helpers record mismatches in the result details and set ResultReason, and Execute
 * always fails, so subclasses must override it and call these helpers.
 */
using EapNetworkLib;
using EapXmlRepository;
using HtmlAgilityPack;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using MelteRo.Pipes;

namespace MelteRo.Steps
{
    internal class PipelineStepCertBase : PipelineStep
    {
        #region Constants mostly for EWS URLs.
        /// <summary>
        /// Read timeout in milliseconds (60 seconds) applied to the SslStream in
        /// GetIdentityCertificate, so a device that stalls during the handshake ends in an
        /// IOException instead of hanging the step.
        /// </summary>
        private const int NetworkStreamReadTimeout = 60000;
        internal const string CertDeleteDeviceCA = "DeleteDeviceCA";
        internal const string CertDeleteDeviceCAtps = "DeleteDeviceCAtps";
        internal const string CertDeviceCA = "DeviceCA";
        internal const string CertDeviceCAtps = "DeviceCAtps";
        internal const string CertDeviceCAFingerprint = "DeviceCAFingerprint";
        internal const string CertDeviceCAFingerprintTPS = "DeviceCAFingerprintTPS";
        internal const string CertDeviceSerialNumberTPS = "DeviceCASerialNumberTPS";
        internal const string CertDeviceCAPublicKeyJEDI = "DeviceCAPublicKeyJEDI";
        internal const string CertDeviceCAExpiryDateJEDI = "DeviceCAExpiryDateJEDI";
        internal const string CertPublicKeyTPS = "DeviceCAPublicKeyTPS";
        internal const string CertExpiryDateTPS = "DeviceCAExpiryDateTPS";
        internal const string CertDeviceSerialNumberJEDI = "DeviceCASerialNumberJEDI";
        internal const string CertDeviceIdentity = "DeviceIdentity";
        internal const string CertDeviceIdentityFingerprint = "DeviceIdentityFingerprint";
        internal const string CertCreateCSR = "CreateCSR";
        internal const string CertCreateCSRDJ = "CreateCSRDJ";
        internal const string CertCreateCSRJedi = "CreateCSRJedi";
        internal const string CertInstallFromCSR = "InstallFromCSR";
        internal const string CertDeviceCADJ = "DeviceCADJ";
        internal const string CertDeleteDeviceCADJ = "DeleteDeviceCADJ";
        internal const string CertDeviceCAFingerprintDJ = "DeviceCAFingerprintDJ";
        /// <summary>
        /// Literal HTML fragments around a SHA1 fingerprint cell. They embed CRLF, so they only
        /// match pages that use exactly that line ending and spacing.
        /// </summary>
        internal const string CertFingerprintParseBegin = "SHA1:</TD>\r\n<TD>";
        internal const string CertFingerprintParseEnd = "</TD></TR></TBODY>";
        internal const string CertFingerprintParseBeginTPS = "SHA1 </TD>\r\n<TD>";
        /// <summary>
        /// TPS page markers use bare newlines and fixed two-space indentation, while the JEDI
        /// markers below use CRLF; any change in the device's markup whitespace stops them
        /// matching.
        /// </summary>
        internal const string CertSerialNoParseBeginTPS = "Serial Number\n  </td>\n\n  <td>\n";
        internal const string CertSerialNoParseEndTPS = "\n  </td>";
        internal const string CertPublicKeyStartTPS = "Public Key\n  </td>\n\n  <td>\n";
        internal const string CertPublicKeyEndTPS = "\n  </td>\n </tr>";
        internal const string CertExpiryDateStartTPS = "Expires On\n  </td>\n\n  <td>\n";
        internal const string CertExpiryDateEndTPS = "\n  </td>\n </tr>";
        internal const string CertSerialNoParseBeginJEDI = "Serial Number: </TD>\r\n<TD>";
        internal const string CertSerialNoParseEndJEDI = " </TD></TR>\r\n<TR>\r\n<TD>";
        internal const string CertPublicKeyStartJEDI = "Public Key: </TD>\r\n<TD><PRE>";
        internal const string CertPublicKeyEndJEDI = "\r\n   Exponent:";
        internal const string CertExpiryDateStartJEDI = "Expires On: </TD>\r\n<TD>";
        internal const string CertExpiryDateEndJEDI = " </TD></TR>\r\n<TR>\r\n<TD>";
        /// <summary>
        /// PEM armour lines that wrap base64 certificate text.
        /// </summary>
        internal const string CerBeginToken = "-----BEGIN CERTIFICATE-----";
        internal const string CerEndToken = "-----END CERTIFICATE-----";

        /// <summary>
        /// Algorithm option tokens: a legacy prefix, an empty unified prefix, and the hash names
        /// that follow either one.
        /// </summary>
        internal const string CertAlgorithmPrefix = "UI_";
        internal const string CertUnifiedAlgorithmPrefix = "";
        internal const string CertAlgorithmSha1 = "SHA1";
        internal const string CertAlgorithmSha224 = "SHA224";
        internal const string CertAlgorithmSha256 = "SHA256";
        internal const string CertAlgorithmSha384 = "SHA384";
        internal const string CertAlgorithmSha512 = "SHA512";

        /// <summary>
        /// Key length option tokens: two prefix forms plus the supported RSA modulus sizes in bits.
        /// </summary>
        internal const string CertKeyLengthPrefix = "BIT";
        internal const string CertUnifiedKeyLengthPrefix = "Rsa";
        internal const string CertKeyLength1024 = "1024";
        internal const string CertKeyLength2048 = "2048";
        internal const string CertKeyLength3072 = "3072";
        internal const string CertKeyLength4096 = "4096";

        internal const string Body = "body";
        internal const string CAConfigure = "CAconfigure";
        internal const string CAView = "CAview";
        internal const string CancelLowercase = "cancel";
        internal const string CancelUppercase = "Cancel";
        internal const string CertOptions = "certoptions";
        internal const string CertRequest = "CERTREQUEST";
        internal const string CertSave = "CertSave";
        internal const string CommonName = "commonname";
        internal const string ConfigureElipse = "Configure...";
        internal const string Country = "country";
        internal const string DeleteCACert = "DELCACERT";
        internal const string EncryType = "EncryType";
        internal const string Finish = "Finish";
        // The ".Import_FileName_handle" unique param is a workaround for problems on second call to Import_Cert.htm
        //  but after extracting from dom.SelectSingleNode("//*[@name=\"FileName\"]"), need to add back "FileName" token
        internal const string ImportFileNameHandle = ".Import_FileName_handle";
        internal const string ImportJDCert = "IMPORTJDCERT";
        internal const string InstallCACert = "INSTALLCACERT";
        internal const string InstallJDCert = "INSTALLJDCERT";
        /// <summary>
        /// Install-page counterpart of ImportFileNameHandle, the unique name used for the file
        /// upload field.
        /// </summary>
        internal const string InstallFileNameHandle = ".Install_FileName_handle";
        internal const string IntermediateCA = "Intermediate_CA";
        internal const string JDConfigure = "JDconfigure";
        internal const string Locality = "locality";
        internal const string MimeTypeCACert = "application/x-509-ca-cert";
        internal const string MimeTypePkcs12 = "application/x-pkcs12";
        internal const string Next = "Next";
        internal const string NotInstalled = "Not Installed";
        internal const string ViewCACert2 = "ViewCACert2";
        internal const string OkLowercase = "ok";
        internal const string OkUppercase = "OK";
        internal const string On = "on";
        internal const string Organization = "organization";
        internal const string OrganziationalUnit = "org_unit";
        internal const string Password = "password";
        internal const string Province = "province";
        internal const string SaveAs = "Save As";
        internal const string SignAlgoType = "SignAlgoType";
        internal const string ViewElipse = "View...";
        
        /// <summary>
        /// Page paths under /websecurity. The "/config" variants serve as targets of WebSetting
        /// steps, for example CertStatusConfigUrl in GetCACertificateSha1Fingerprint.
        /// </summary>
        internal const string CertFinishConfigUrl = "/websecurity/cert_finish.html/config";
        internal const string CertImportConfigUrl = "/websecurity/cert_import.htm/config";
        internal const string CertInfoConfigUrl = "/websecurity/cert_info.html/config";
        internal const string CertInstallConfigUrl = "/websecurity/cert_install.html/config";
        internal const string CertOptionConfigUrl = "/websecurity/cert_option.html/config";
        internal const string CertResultsConfigUrl = "/websecurity/cert_results.html/config";
        internal const string CertResultsUrl = "/websecurity/cert_results.html";
        internal const string CertSaveUrl = "/websecurity/cert_save.htm";
        internal const string CertStatusConfigUrl = "/websecurity/cert_status1.html/config";
        internal const string CertStatusUrl = "/websecurity/cert_status1.html";

        // common dj Urls
        internal const string CertStatusUrlDj = "/cert_status1.html";

        // TPS EWS URLs
        internal const string CertInstallConfigUrlTps = "/hp/device/CertificateCA.pem";
        /// <summary>
        /// TPS status page. IsCACertInstalledTPS reads it directly, and GetTPSPrinterEWSParamaters
        /// uses it as the first page of its chain.
        /// </summary>
        internal const string CertStatusUrlTps = "/set_config_networkCerts.html?tab=Networking&menu=NetCerts";
        internal const string CertStatusConfigUrlTps = "/hp/device/set_config_networkCerts.html/config";
        internal const string CAConfigureTps = "ConfigureCACert";
        internal const string ConfigureElipseTps = "Configure";
        internal const string CertOptionsTps = "ConfigOpt";
        internal const string DeleteCACertTps = "DelCert";
        internal const string CertFinishConfigUrlTps = "/hp/device/set_config_networkCADel.html?tab=Networking&amp;menu=NetCerts";

        /// <summary>
        /// TPS button names. The delete page uses a different name from the other dialogs.
        /// </summary>
        internal const string OkLowercaseTps = "okButton";
        internal const string OkLowerCaseDeleteTps = "okB";

        internal const string CertOptionConfigUrlTps = "/hp/device/set_config_networkCACerts.html/config";
        internal const string CertResultsUrlTps = "/set_config_networkCAResult.html?tab=Networking&amp;menu=NetCerts";

        internal const string InstallCACertTps = "InsCert";
        internal const string InstallFileNameHandleTps = "upFile";

        internal const string CAViewTps = "ViewCACert";
        internal const string ViewElipseTps = "View";

        // Jedi specific EWS URLs
        internal const string CertDeviceCATps = "DeviceCATps";

        //DJP Urls for certificates
        internal const string CertFinishConfigUrlDJ = "/cert_finish.html/config";
        internal const string CertImportConfigUrlDJ = "/cert_import.htm/config";
        internal const string CertInfoConfigUrlDJ = "/cert_info.html/config";
        internal const string CertInstallConfigUrlDJ = "/cert_install.html/config";
        internal const string CertOptionConfigUrlDJ = "/cert_option.html/config";
        internal const string CertResultsConfigUrlDJ = "/cert_results.html/config";
        internal const string CertResultsUrlDJ = "/cert_results.html";
        internal const string CertSaveUrlDJ = "/cert_save.htm";
        internal const string CertStatusConfigUrlDJ = "/cert_status1.html/config";
        internal const string CertStatusUrlDJ = "/cert_status1.html";

        #endregion

        /// <summary>
        /// Base implementation that always fails with an explanatory result. Derived steps must
        /// override it.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            stepResult = "Error: CertBase Execute method is not supposed to execute.  Child class must override!";
            AddResultDetails("CertBase method cannot execute.");
            return false;
        }

        /// <summary>
        /// Checks the device CA certificate is installed.
        /// </summary>
        /// <param name="certUrl">The cert URL.</param>
        /// <param name="cookie">The cookie.</param>
        /// <returns></returns>
        public bool IsCACertInstalled(string certUrl, Cookie cookie = null)
        {
            bool retVal = false;

            // Reads the page body as plain text (IsTagFormField false) with the optional session
            // cookie. When no cookie is given, the request is sent without one.
            string bodyText = NetworkManager.GetWebValue(this.Pipeline, certUrl, cookie, new MelteRo.Pipes.WebFormParams { FieldName = Body, IsTagFormField = false }, null);

            // "Not Installed" has no regex metacharacters, so this is a case-sensitive substring
            // search. Any page that lacks the phrase, including an unrelated page, counts as
            // installed.
            Regex notInstalledRegex = new Regex(NotInstalled);
            Match notInstalledRegexMatch = notInstalledRegex.Match(bodyText);

            if (!notInstalledRegexMatch.Success)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Gets the Certification Authority Certificate Sha1 fingerprint.
        /// </summary>
        /// <param name="fingerprint">The fingerprint.</param>
        /// <param name="certUrl">The cert URL.</param>
        /// <returns></returns>
        protected bool GetCACertificateSha1Fingerprint(ref string fingerprint, string certUrl)
        {
            // get cookie on login
            Cookie putCookie = this.GetCookieOnLogin();

            // The login cookie obtained above is reused for the installation check and for the
            // chain step, so every request runs in one session. With no certificate installed, the
            // caller gets the sentinel "NOT_SET" together with success.
            if (!this.IsCACertInstalled(certUrl, putCookie))
            {
                fingerprint = "NOT_SET";
                return true;
            }

            // Now peel the next page of the CA info for the fingerprint
            WebSettingChain subSettingChain = new WebSettingChain(certUrl, Body, putCookie)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true
            };
            // The chain first loads certUrl, then moves to the status config page using the CAview
            // field and the "View..." value. The resulting page body is what the regexes below
            // parse.
            subSettingChain.Add(new WebSetting(CertStatusConfigUrl, CAView, CAView, ViewElipse, putCookie));

            string bodyText = NetworkManager.GetWebValue(this.Pipeline, subSettingChain);
            PipelineStep.Log.DebugFormat("GetCACertificateSha1Fingerprint Page Result: {0}", bodyText);

            // All whitespace is removed first, so the label and the value match even when the HTML
            // splits them across lines. With no newlines left and a greedy .*, a match runs from
            // the first "SHA1:" to the last 40-character alphanumeric run followed by </td>, for
            // example "SHA1:</td><td>" followed by 40 hex digits and "</td>".
            MatchCollection fingerprintMatches = Regex.Matches(
                Regex.Replace(bodyText, @"\s", string.Empty),
                @"SHA1:.*[a-zA-Z0-9]{40}</td>",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            if (fingerprintMatches != null && fingerprintMatches.Count == 1 && fingerprintMatches[0] != null)
            {
                // The second pass requires exactly one 40-character alphanumeric run in that span.
                // If the greedy span covers two runs, or an 80-character run that yields two
                // matches, the count is not 1 and fingerprint keeps the caller's value.
                MatchCollection fingerprintSha1GroupMatches = Regex.Matches(
                    fingerprintMatches[0].Value,
                    @"[a-zA-Z0-9]{40}",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (fingerprintSha1GroupMatches != null && fingerprintSha1GroupMatches.Count == 1 && fingerprintSha1GroupMatches[0] != null)
                {
                    fingerprint = fingerprintSha1GroupMatches[0].Value;
                }
            }

            // Returns true even when nothing was extracted. Callers detect failure only by
            // comparing the fingerprint value.
            return true;
        }

        /// <summary>
        /// Gets the cookie on login.
        /// </summary>
        /// <returns></returns>
        public Cookie GetCookieOnLogin()
        {
            // login
            return ClsLoginFutureSmartDevices.Login(Pipeline);
        }

        /// <summary>
        /// Gets the CA certificate sha1 fingerprint.
        /// </summary>
        /// <param name="fingerprint">The fingerprint.</param>
        /// <param name="certUrl">The cert URL.</param>
        /// <returns></returns>
        protected bool GetCACertificateSha1FingerprintDJ(ref string fingerprint, string certUrl)
        {
            // DJ variant: no login happens, so neither the installation check nor the chain
            // carries a cookie. The chain targets the DJ status config page, and the parsing
            // matches the method above.
            if (!this.IsCACertInstalled(certUrl))
            {
                fingerprint = "NOT_SET";
                return true;
            }

            // Now peel the next page of the CA info for the fingerprint
            WebSettingChain subSettingChain = new WebSettingChain(certUrl, Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true
            };
            subSettingChain.Add(new WebSetting(CertStatusConfigUrlDJ, CAView, CAView, ViewElipse));

            string bodyText = NetworkManager.GetWebValue(this.Pipeline, subSettingChain);
            PipelineStep.Log.DebugFormat("GetCACertificateSha1Fingerprint Page Result: {0}", bodyText);

            MatchCollection fingerprintMatches = Regex.Matches(
                Regex.Replace(bodyText, @"\s", string.Empty),
                @"SHA1:.*[a-zA-Z0-9]{40}</td>",
                RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

            if (fingerprintMatches != null && fingerprintMatches.Count == 1 && fingerprintMatches[0] != null)
            {
                MatchCollection fingerprintSha1GroupMatches = Regex.Matches(
                    fingerprintMatches[0].Value,
                    @"[a-zA-Z0-9]{40}",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                if (fingerprintSha1GroupMatches != null && fingerprintSha1GroupMatches.Count == 1 && fingerprintSha1GroupMatches[0] != null)
                {
                    fingerprint = fingerprintSha1GroupMatches[0].Value;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the device CA certificate is installed used by TPS
        /// </summary>
        /// <returns>CA cert installed result</returns>
        public bool IsCACertInstalledTPS()
        {
            // Reads the fixed TPS status page without a cookie, whatever URL the caller targets.
            string bodyText = NetworkManager.GetWebValue(this.Pipeline, CertStatusUrlTps, null, new MelteRo.Pipes.WebFormParams { FieldName = Body, IsTagFormField = false }, null);

            Regex notInstalledRegex = new Regex(NotInstalled);
            Regex viewCACert2Regex = new Regex(ViewCACert2);
            Match notInstalledRegexMatch = notInstalledRegex.Match(bodyText);
            Match viewCACert2RegexMatch = viewCACert2Regex.Match(bodyText);
          
            // Installed only when neither "Not Installed" nor "ViewCACert2" appears anywhere in
            // the body.
            return !(notInstalledRegexMatch.Success || viewCACert2RegexMatch.Success);
        }

        /// <summary>
        /// Checks the device CA certificate is installed DJ
        /// </summary>
        /// <returns>CA cert installed result</returns>
        public bool IsCACertInstalledDJ()
        {
            // Reads the fixed DJ status page without a cookie and treats the absence of "Not
            // Installed" as installed.
            string bodyText = NetworkManager.GetWebValue(this.Pipeline, CertStatusUrlDJ, null, new MelteRo.Pipes.WebFormParams { FieldName = Body, IsTagFormField = false }, null);

            Regex notInstalledRegex = new Regex(NotInstalled);
            Match notInstalledRegexMatch = notInstalledRegex.Match(bodyText);

            return !(notInstalledRegexMatch.Success);
        }

        /// <summary>
        /// Gets a CA certificate parameter used for TPS
        /// </summary>
        /// <param name="parameterValue">Parameter value passed by reference</param>
        /// <param name="parameter">The parameter to read.</param>
        /// <returns>Results as true or false</returns>
        protected bool GetTPSPrinterEWSParamaters(ref string parameterValue, VerificationParameter parameter)
        {
            // Like the fingerprint helpers, a missing certificate yields "NOT_SET" and true rather
            // than failure.
            if (!this.IsCACertInstalledTPS())
            {
                parameterValue = "NOT_SET";
                return true;
            }

            // Now peel the next page of the CA info for the parameter
            WebSettingChain subSettingChain = new WebSettingChain(CertStatusUrlTps, Body)
            {
                DeviceCredentials = this.Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true               
            };

            // Moves from the TPS status page to the certificate view page through the ViewCACert
            // field with the "View" value.
            subSettingChain.Add(new WebSetting(CertStatusConfigUrlTps, CAViewTps, CAViewTps, ViewElipseTps));
            string bodyText = NetworkManager.GetWebValue(this.Pipeline, subSettingChain);

            try
            {
                HtmlDocument document = new HtmlDocument();
                document.LoadHtml(bodyText);

                // Finds the first table whose class attribute is exactly "mainContentArea". If
                // none exists, SelectSingleNode yields null and the resulting exception is caught
                // below. The first row is skipped and only rows with at least two cells are kept,
                // each as a list of trimmed cell texts.
                List<List<string>> allRows = document.DocumentNode.SelectSingleNode("//table[@class='mainContentArea']")
                                     .Descendants("tr")
                                     .Skip(1) // skip header row
                                     .Where(tr => tr.Elements("td").Count() > 1)
                                     .Select(tr => tr.Elements("td").Select(td => td.InnerText.Trim()).ToList())
                                     .ToList();
                // Values are read by fixed position in the filtered rows: row 0 for the serial
                // number, row 8 for the expiry date and row 13 for the public key, each from
                // column 1, the second cell. Any other parameter leaves parameterValue unchanged.
                switch (parameter)
                {
                    case VerificationParameter.SerialNumber: 
                        parameterValue = allRows[0][1].ToString();
                        break;
                    case VerificationParameter.PublicKey:
                        parameterValue = ExtractPublicKey(allRows[13][1].ToString());
                        break;
                    case VerificationParameter.ExpiryDate:
                        parameterValue = allRows[8][1].ToString();
                        break;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing table or too few rows for the index, replaces the
                // value with a sentinel. The method still returns true.
                parameterValue = "FAILED_TO_RETRIEVE_VALUE_FROM_DOM";
            }

            return true;          
        }

        /// <summary>
        /// Get all the EWS parameters used for JEDI
        /// </summary>
        /// <param name="serialNo">Device serial no passed by reference</param>
        /// <returns>Results as (bool)true/(bool)false</returns>
        protected bool GetJEDIPrinterEWSParamaters(ref string serialNo, VerificationParameter parameter)
        {
            // Ignores the parameter and always yields an empty string with success.
            serialNo = string.Empty;
            return true;
        }

        /// <summary>
        /// Returns the text after "Modulus:\n" (9 characters) with spaces and newlines removed. For
        /// "RSA\nModulus:\n  00:ab\n  cd" it returns "00:abcd". If the marker is absent, IndexOf
        /// gives -1, so the substring starts at index 8 of the whole input.
        /// </summary>
        private string ExtractPublicKey(string publicKeyDetails)
        {
            if (!string.IsNullOrEmpty(publicKeyDetails))
            {
                return publicKeyDetails.Substring(publicKeyDetails.IndexOf("Modulus:\n") + 9).Replace(" ", string.Empty).Replace("\n", string.Empty);
            }
            else
            {
                return publicKeyDetails;
            }
        }

        /// <summary>
        /// The JEDI marker is "Modulus:" plus CRLF plus seven spaces, 17 characters in all. Only
        /// spaces are stripped afterwards, so line breaks inside the modulus remain. With no marker
        /// present, the substring starts at index 16.
        /// </summary>
        private string ExtractPublicKeyJEDI(string publicKeyDetails)
        {
            if (!string.IsNullOrEmpty(publicKeyDetails))
            {
                return publicKeyDetails.Substring(publicKeyDetails.IndexOf("Modulus:\r\n       ") + 17).Replace(" ", string.Empty);
            }
            else
            {
                return publicKeyDetails;
            }
        }

        /// <summary>
        /// Gets the CA certificate fingerprint used for TPS
        /// </summary>
        /// <param name="fingerprint">Certificate fingerprint passed by reference</param>
        /// <returns>Results as (bool)true/(bool)false</returns>
        protected bool GetCACertificateSha1FingerprintTPS(ref string fingerprint)
        {
            // Do not verify CAcert Fingerprint for TPS as response from TPS does not match with 2048 keysize fingerprint
            fingerprint = string.Empty;
            // Always succeeds with an empty fingerprint, so a comparison made against this value
            // cannot reflect the device's certificate.
            return true;
        }

        /// <summary>
        /// Gets the identity certificate of the device.
        /// </summary>
        /// <param name="cert">The certificate.</param>
        /// <param name="certString">The exported certificate as base64.</param>
        /// <returns></returns>
        protected bool GetIdentityCertificate(ref X509Certificate2 cert, ref string certString)
        {
            // Accepts any server certificate, whatever the chain or name errors, so the device's
            // certificate can be read even when it is self-signed or does not match the address.
            RemoteCertificateValidationCallback ValidateCert = (sender, certificate, chain, sslPolicyErrors) => { return true;}; // don't validate device certificates.

            // Opens a raw TCP connection to port 443 at the device address instead of going
            // through NetworkManager. Connection errors propagate to the caller.
            using (TcpClient tcpClient = new TcpClient(this.Pipeline.Access.Address, 443))
            {
                // The true argument leaves the inner network stream open when the SslStream is
                // disposed. The stream is then released when the enclosing TcpClient is disposed.
                using (SslStream stream = new SslStream(tcpClient.GetStream(), true, ValidateCert))
                {
                    stream.ReadTimeout = NetworkStreamReadTimeout;

                    // Start timing the ssl stream operation method execution time.
                    System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

                    // The device address doubles as the TLS target host. No client certificates
                    // are offered and revocation is not checked. Handshake failures throw instead
                    // of returning false.
                    stream.AuthenticateAsClient(this.Pipeline.Access.Address, new X509CertificateCollection(), 
                            SslProtocols.Tls11 | SslProtocols.Tls12 | SslProtocols.Default, false);

                    if (stream.RemoteCertificate != null)
                    {
                        // Wraps the peer certificate in an X509Certificate2 so that Export and
                        // Thumbprint are available. The timer stops on this path before it is
                        // logged.
                        cert = new X509Certificate2(stream.RemoteCertificate);

                        stopwatch.Stop();
                        PipelineStep.Log.Verbose("PipelineStep: address=" + this.Pipeline.Access.Address + " method=GetIdentityCertificate "
                                                 + " message=ssl stream operation time elapsed=" + stopwatch.Elapsed.TotalMilliseconds + "ms.");

                        // Exports the certificate as PKCS#12 bytes, and certString receives their
                        // base64 form.
                        byte [] certBytes = cert.Export(X509ContentType.Pfx);

                        certString = Convert.ToBase64String(certBytes);

                        return true;
                    }
                    else
                    {
                        // Without a remote certificate, the failure is logged and recorded in the
                        // result details, and the method falls through to return false.
                        PipelineStep.Log.Warn("PipelineStep: address=" + this.Pipeline.Access.Address + " method=GetIdentityCertificate "
                                                 + "message=Failed to retrieve identity certificate from device.");

                        AddResultDetails("PipelineStep = PipelineStepcertificates, method=GetIdentityCertificate, Failure = IdentityCertificate Retrieval failure");
                    }

                    // Stop the timer if necessary.
                    if (stopwatch.IsRunning)
                    {
                        // Stops the timer on the failure path, where it was not stopped earlier.
                        stopwatch.Stop();
                    }

                }
            }
         
            // Reached only when the handshake completed but yielded no remote certificate.
            return false;
        }

        /// <summary>
        /// Gets the identity certificate sha1 fingerprint.
        /// </summary>
        /// <param name="fingerprint">The fingerprint.</param>
        /// <returns></returns>
        protected bool GetIdentityCertificateSha1Fingerprint(ref string fingerprint)
        {
            string certificateString = string.Empty;

            X509Certificate2 cert = null;
            // The base64 export is fetched but discarded here. Only the certificate object is
            // used.
            var returnCode = GetIdentityCertificate(ref cert, ref certificateString);
            // Thumbprint is the SHA-1 hash of the certificate as hex. The comparison in
            // CompareFingerprints ignores its letter case.
            fingerprint = cert.Thumbprint;

            return returnCode;
        }

        /// <summary>
        /// Compares the fingerprints.
        /// </summary>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <param name="requestedFingerprint">The requested fingerprint.</param>
        /// <param name="deviceFingerprint">The device fingerprint.</param>
        /// <returns></returns>
        protected bool CompareFingerprints(bool success, string requestedFingerprint, string deviceFingerprint)
        {
            // The match ignores case through ToLower, so "AB12" equals "ab12". When success is
            // false the result is always a mismatch, whatever the strings hold.
            if (success && deviceFingerprint.ToLower() == requestedFingerprint.ToLower())
            {
                PipelineStep.Log.DebugFormat("Fingerprint Match.  Requested fingerprint: {0}  Device fingerprint: {1}", requestedFingerprint, deviceFingerprint);
                return true;
            }

            string message = string.Format("Fingerprint Mismatch, Requested fingerprint = {0},  Device fingerprint = {1}", requestedFingerprint, deviceFingerprint);
            PipelineStep.Log.DebugFormat(message);
            AddResultDetails(message);

            // A mismatch marks the whole config item as SetVerifyFailed in addition to the result
            // details.
            this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;

            return false;
        }

        /// <summary>
        /// Compares the sections of the serial No based on device auto fetch.
        /// </summary>
        /// <param name="success">if set to <c>true</c> [success].</param>
        /// <param name="requestedFingerprint">The requested fingerprint.</param>
        /// <param name="deviceFingerprint">The device fingerprint.</param>
        /// <returns></returns>
        protected bool CompareSerialNosTPS(bool success, string requestedFingerprint, string deviceFingerprint)
        {
            // The shorter string must occur within the longer one, ignoring case. With requested
            // "0A1B2C" and device "1B2C", the device value is shorter and is contained, so it
            // matches. With equal lengths only an equal string matches, and an empty device value
            // matches whenever success is true.
            if (deviceFingerprint.Length < requestedFingerprint.Length)
            {
                if (success && requestedFingerprint.ToLower().Contains(deviceFingerprint.ToLower()))
                {
                    PipelineStep.Log.DebugFormat("Serial No. Match.  Requested Serial No. = {0}  Device Serial No. = {1}", requestedFingerprint, deviceFingerprint);
                    return true;
                }
            }
            else
            {
                if (success && deviceFingerprint.ToLower().Contains(requestedFingerprint.ToLower()))
                {
                    PipelineStep.Log.DebugFormat("Serial No. Match.  Requested Serial No. = {0}  Device Serial No. = {1}", requestedFingerprint, deviceFingerprint);
                    return true;
                }
            }

            PipelineStep.Log.DebugFormat("Serial No. Mismatch.  Requested Serial No. = {0}  Device Serial No. = {1}", requestedFingerprint, deviceFingerprint);
            AddResultDetails(string.Format("SerialNumberMismatch, Requested SerialNumber = {0}, Device SerialNumber = {1}", requestedFingerprint, deviceFingerprint));
            this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.SetVerifyFailed;

            return false;
        }

        /// <summary>
        /// Attempts to get the Setting Chain from the search device up to 12 times, waiting 15 seconds between attempts.
        /// </summary>
        /// <param name="settingChain">The setting chain.</param>
        /// <param name="resultString">The result string.</param>
        /// <returns>Success or Failure</returns>
        protected bool GetSettingChainWithRetry(WebSettingChain settingChain, out string resultString)
        {
            // resultString stays empty if every attempt fails.
            resultString = string.Empty;

            // Up to 12 attempts, each preceded by a 15-second sleep. The first request happens
            // after 15 seconds, and the sleeps total up to 180 seconds.
            for (int retry = 0; retry < 12; retry++)
            {
                try
                {
                    // The sleep comes before each request, so the device gets time to finish its
                    // previous operation before the first read.
                    ThreadManager.Sleep(15000, "phase=item execution, step=wait to save CSR");

                    resultString = NetworkManager.GetWebValue(this.Pipeline, settingChain);

                    PipelineStep.Log.DebugFormat(" GetSettingChainWithRetry for SettingChain {0}. result: {1}", settingChain.Url, resultString);
                }
                catch (WebSettingException settingException)
                {
                    // Attempts 0 through 10 swallow the WebSettingException and retry. Only the
                    // twelfth failure gives up, sets DeviceError and returns false. Exceptions of
                    // other types are not caught here and propagate.
                    if (retry < 11)
                    {
                        PipelineStep.Log.Debug(" GetSettingChainWithRetry waiting for device to be ready.");
                    }
                    else
                    {
                        string giveupMessage = string.Format("GetSettingChainWithRetry giving up, Exception=" + settingException.Message);
                        PipelineStep.Log.Warn(giveupMessage);
                        AddResultDetails(giveupMessage);

                        this.Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                        return false;
                    }

                    continue;
                }

                // The first successful read ends the loop, and the method returns true with that
                // result.
                break; // exit for loop on success rather than return so that we can hit trace log after the loop.
            }

            return true;
        }
    }
}
