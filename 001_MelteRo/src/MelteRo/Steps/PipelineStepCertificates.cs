/*
 * Installs and removes device certificates by driving the device's web configuration pages, and
 * computes or checks certificate properties. The set step reads the certificate from the previous
 * step's result and picks a routine by operand. Each routine builds a WebSettingChain of wizard
 * pages and writes it with NetworkManager.SetWebValue, then calls WebWriteBackCache and reads a
 * results page. It then checks the outcome, by matching SHA-1 thumbprints for installs or by
 * matching page text for the CA delete. The other steps build a pipe-joined subject alternative
 * name list over SNMP, compute thumbprints from CER or PFX input, and report whether a CSR has
 * alternative names.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using MelteRo.Metadata;
    using MelteRo.Pipes;
    using McoTranslation.Message;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Sets or deletes a certificate on the device, with the operand choosing between CA install,
    /// CA delete, identity install from a password-protected PFX, identity install from CSR output,
    /// and a CA install aimed at the DJ results page.
    /// </summary>
    internal class PipelineStepSetCertificate : PipelineStepCertBase
    {
        /// <summary>
        /// The input is Pipeline.LastResult cast to string, so a non-string previous result throws
        /// InvalidCastException. Whatever the chosen routine returns, stepResult is set back to
        /// that same input. Only the identity branch's validation failures replace it with an error
        /// code.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            string certificate = (string)Pipeline.LastResult;
            bool status;
            string password = null;
            object dJType = null;
            bool isAtlasBasedDJ = false;
            switch (Operand)
            {
                case CertDeviceCA:
                    status = InstallCACertificate(certificate, CertStatusUrl, CertResultsUrl);
                    break;
                case CertDeleteDeviceCA:
                    status = DeleteCACertificate();
                    break;
                case CertDeviceIdentity:
                    // Only the identity branch validates its input here; the CA and CSR branches
                    // pass a null or empty certificate straight to their routines.
                    if (string.IsNullOrEmpty(certificate))
                    {
                        stepResult = "ERROR_NULL_INPUT";
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        string details = string.Format("The certificate to set is null or empty.  Input Validation failed.");
                        Log.Error(details);
                        AddResultDetails("Input validation failed, NullOrEmpty Certificate");
                        return false;
                    }

                    // Get the password for this identity cert.
                    bool foundPassword = Pipeline.Parameters.TryGetValue(Password, out Object passwordObject);
                    password = (string)passwordObject;
                    // Only the presence of the key is checked, so a key mapped to null passes and
                    // a null password goes on to the import.
                    if (!foundPassword)
                    {
                        stepResult = "ERROR_MISSING_PARAMETER";
                        Pipeline.ResultReason = McoResultReason.InvalidInput;
                        string details = string.Format("Required parameter 'password' is missing.  Input Validation failed.");
                        Log.Error(details);
                        AddResultDetails("Input validation failed, Parameter missing");
                        return false;
                    }
                    isAtlasBasedDJ = false;
                    // DJType is optional, and only the exact string AtlasBasedDJ selects the DJ
                    // route. That route uses DJ page URLs, no login cookie and a fixed status page
                    // path.
                    if (Pipeline.Parameters.TryGetValue("DJType", out dJType))
                    {
                        if ((dJType != null) && (dJType.ToString() == "AtlasBasedDJ"))
                        {
                            isAtlasBasedDJ = true;
                        }
                    }
                    if(!isAtlasBasedDJ)
                        status = InstallIdentityCertificate(certificate, password, CertStatusUrl);
                    else
                        status = InstallIdentityCertificateDJ(certificate, password, "/cert_status1.html");
                    break;
                case CertInstallFromCSR:
                    status = InstallIdentityCertificateFromCSR(certificate);
                    break;
                case CertDeviceCADJ:
                    // Same CA install as above, but it starts from the fixed DJ status page and
                    // reads the DJ results URL; the wizard pages in the chain are the same as for
                    // CertDeviceCA.
                    status = InstallCACertificate(certificate, "/cert_status1.html", CertResultsUrlDJ);
                    break;
                default:
                    // An unknown operand fails the step, but stepResult still carries the
                    // unchanged input.
                    status = false;
                    AddResultDetails("Operand not recognizable");
                    break;

            }
            stepResult = Pipeline.LastResult;
            return status;
        }

        /// <summary>
        /// Uploads a CER-encoded CA certificate through the configuration wizard and checks it
        /// landed. The order is: parse the certificate to read its names, log in for a cookie,
        /// write the wizard chain, read the results page with retry, then compare thumbprints.
        /// Unauthorized-access errors are recorded and rethrown, while any other exception is
        /// logged and turned into a false result.
        /// </summary>
        private bool InstallCACertificate(string base64Cert, string certUrl, string certResultsUrl)
        {
            bool isSelfSigned = false;
            string issuerName = string.Empty;
            string subjectName = string.Empty;
            try
            {
                X509Certificate2 certToVerify = (X509Certificate2)TypeConverter.StringValueToTypedValue(base64Cert, Binding.ValueTypeType.X509CertificateCer);
                // Each comma-separated component that starts with CN or OU overwrites issuerName,
                // so the last such component wins; the same rule fills subjectName below.
                String[] issuer = certToVerify.IssuerName.Name.ToString().Split(',');
                if (issuer != null)
                {
                    issuer.ToList().ForEach(item =>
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

                String[] subject = certToVerify.SubjectName.Name.ToString().Split(',');
                if (subject != null)
                {
                    subject.ToList().ForEach(item =>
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

                // When at least one name was found and the two differ, the chain gets the extra
                // IntermediateCA step; equal names, or both empty, leave it out.
                if ((!string.IsNullOrEmpty(issuerName)) || (!string.IsNullOrEmpty(subjectName)))
                {
                    if (!issuerName.Equals(subjectName))
                    {
                        isSelfSigned = true;
                    }
                }


                Cookie cookie = GetCookieOnLogin();

                // The device is sent the base64 text itself as UTF-8 bytes, not the decoded DER
                // bytes.
                byte[] fileBytes = System.Text.Encoding.UTF8.GetBytes(base64Cert);

                WebSettingChain chain = new WebSettingChain(certUrl, Body, cookie)
                {
                    DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                    IsTagFormField = false,
                    AlwaysSet = true
                };

                // Settings are added in wizard order: open CA configuration, choose the install
                // option, optionally set the intermediate CA flag, then post the file and press
                // Finish.
                chain.Add(new WebSetting(CertStatusConfigUrl, CAConfigure, CAConfigure, ConfigureElipse, cookie));
                chain.Add(new WebSetting(CertOptionConfigUrl, CertOptions, Next, InstallCACert, cookie));
                if (isSelfSigned)
                {
                    chain.Add(new WebSetting(CertInstallConfigUrl, IntermediateCA, Finish, On, cookie));
                }
                chain.Add(new WebSettingStream(CertInstallConfigUrl, InstallFileNameHandle, fileBytes, MimeTypeCACert, Finish, cookie));

                // WebWriteBackCache follows each write and each results read in this class, so the
                // page reads and the fingerprint check come after the chain is flushed.
                NetworkManager.SetWebValue(Pipeline, chain);
                NetworkManager.WebWriteBackCache(Pipeline);

                // GetDelay 5 delays the read of the results page; pageResult is only logged here
                // and plays no part in the outcome.
                string pageResult = NetworkManager.GetWebValue(Pipeline, certResultsUrl, cookie, new WebFormParams() { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions() { GetDelay = 5 });
                WebSettingChain resultChain = new WebSettingChain(certResultsUrl, Body, cookie) { DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials, IsTagFormField = false, GetDelay = 5 };
                // The result chain has one setting on the status config page using the OK field
                // and labels, and it has no cookie of its own.
                resultChain.Add(new WebSetting(CertStatusConfigUrl, OkLowercase, OkLowercase, OkUppercase, null));

                string resultPageContent = "";
                // If the retried read of the result chain fails, the install is reported as failed
                // before any fingerprint check.
                if (!GetSettingChainWithRetry(resultChain, out resultPageContent))
                {
                    AddResultDetails("Failure in GetSettingChainWithRetry of PipelineStepCertificates");
                    return false;
                }

                NetworkManager.WebWriteBackCache(Pipeline);

                Log.DebugFormat("InstallCACertificate Page Result: {0}", pageResult);

                object jdiValue = null;
                // A JdiValue parameter containing J7934 or J7949E returns success without the
                // fingerprint comparison. A non-string value there throws InvalidCastException,
                // which the generic catch turns into false.
                if (Pipeline.Parameters.TryGetValue("JdiValue", out jdiValue))
                {
                    if (jdiValue != null)
                    {
                        if (((string)jdiValue).Contains("J7934") || ((string)jdiValue).Contains("J7949E"))
                        {
                            return true;
                        }
                    }
                }

                // The expected value is the thumbprint of the certificate parsed above, compared
                // with what the device reports at certUrl.
                return VerifyCAFingerprint(certToVerify.Thumbprint, certUrl);

            }
            catch (EapUnauthorizedAccessException ex)
            {
                AddingExceptionToResultDetails(ex);
                string logMsg = string.Format("PipelineStep SetCertificate throws UnauthorizedAccessException : {0} ", ((ex.InnerException != null) ? ex.InnerException.Message : ex.Message));
                Log.Error(logMsg);
                throw ex;
            }
            catch (Exception hpex)
            {
                string logMsg = string.Format("PipelineStep SetCertificate throws Exeception : {0} ", ((hpex.InnerException != null) ? hpex.InnerException.Message : hpex.Message));
                Log.Error(logMsg);
                AddResultDetails(logMsg);
                return false;
            }
        }

        /// <summary>
        /// Reads the installed CA's SHA-1 fingerprint from the device page at certUrl and leaves
        /// the verdict to CompareFingerprints, which also receives whether that read succeeded.
        /// </summary>
        private bool VerifyCAFingerprint(string requestedFingerprint, string certUrl)
        {
            string fingerprint = string.Empty;
            bool getSuccess = GetCACertificateSha1Fingerprint(ref fingerprint, certUrl);
            return CompareFingerprints(getSuccess, requestedFingerprint, fingerprint);
        }

        /// <summary>
        /// Removes the CA certificate through the wizard, and reports success at once when none is
        /// installed. Unlike the install there is no try/catch, so exceptions reach the caller. The
        /// write chain here uses IsTagFormField true.
        /// </summary>
        private bool DeleteCACertificate()
        {
            Cookie cookie = GetCookieOnLogin();

            if (!IsCACertInstalled(CertStatusUrl, cookie))
            {
                // we don't need to delete
                return true;
            }

            WebSettingChain chain = new WebSettingChain(CertStatusUrl, Body, cookie)
            {
                DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = true,
                AlwaysSet = true
            };

            chain.Add(new WebSetting(CertStatusConfigUrl, CAConfigure, CAConfigure, ConfigureElipse, cookie));
            chain.Add(new WebSetting(CertOptionConfigUrl, CertOptions, Next, DeleteCACert, cookie));
            chain.Add(new WebSetting(CertFinishConfigUrl, Finish, Finish, OkUppercase, cookie));

            NetworkManager.SetWebValue(Pipeline, chain);
            NetworkManager.WebWriteBackCache(Pipeline);

            // Success is decided only from this page's text, which is fetched before the OK step
            // of the result chain below is read.
            string pageResult = NetworkManager.GetWebValue(Pipeline, CertResultsUrl, cookie, new WebFormParams() { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions() { GetDelay = 5 });
            WebSettingChain resultChain = new WebSettingChain(CertResultsUrl, Body, null) { DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials, IsTagFormField = false };
            resultChain.Add(new WebSetting(CertStatusConfigUrl, OkLowercase, OkLowercase, OkUppercase, cookie));
            NetworkManager.GetWebValue(Pipeline, resultChain);

            NetworkManager.WebWriteBackCache(Pipeline);

            // The pattern is the literal sentence, where each period matches any character, so the
            // match succeeds if that sentence appears anywhere in the page.
            Regex r = new Regex("The CA certificate has been successfully deleted from the Jetdirect print server.");
            Match m = r.Match(pageResult);

            Log.DebugFormat("DeleteCACertificate Page Result: {0}", pageResult);

            return m.Success;
        }

        /// <summary>
        /// Installs an identity certificate from base64 PKCS#12 data protected by passwordIn.
        /// Invalid base64 throws FormatException and a wrong password throws
        /// CryptographicException. Neither is caught here, so both reach Execute's caller.
        /// </summary>
        private bool InstallIdentityCertificate(string stringIn, string passwordIn, string certUrl)
        {
            byte[] fileBytes = Convert.FromBase64String(stringIn);
            X509Certificate cert = new X509Certificate();
            // Exportable is needed so the private key can be written back out by Export as a PFX
            // with the same password.
            cert.Import(fileBytes, passwordIn, X509KeyStorageFlags.Exportable);
            byte[] exportedCert = cert.Export(X509ContentType.Pfx, passwordIn);  // convert the cert to a pfx type

            Cookie cookie = GetCookieOnLogin();

            WebSettingChain chain = new WebSettingChain(certUrl, Body, cookie)
            {
                DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true
            };

            chain.Add(new WebSetting(CertStatusConfigUrl, JDConfigure, JDConfigure, ConfigureElipse, cookie));
            chain.Add(new WebSetting(CertOptionConfigUrl, CertOptions, Next, ImportJDCert, cookie));
            // The PFX file is posted before the password field; both settings target the import
            // page and finish with Finish.
            chain.Add(new WebSettingStream(CertImportConfigUrl, ImportFileNameHandle, exportedCert, MimeTypePkcs12, Finish, cookie));
            chain.Add(new WebSetting(CertImportConfigUrl, Password, Finish, passwordIn, cookie));

            NetworkManager.SetWebValue(Pipeline, chain);
            NetworkManager.WebWriteBackCache(Pipeline);

            // pageResult is read but never examined; the outcome rests on the fingerprint check at
            // the end.
            string pageResult = NetworkManager.GetWebValue(Pipeline, CertResultsUrl, cookie, new WebFormParams() { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions() { GetDelay = 5 });
            WebSettingChain resultChain = new WebSettingChain(CertResultsUrl, Body, cookie) { DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials, IsTagFormField = false };
            resultChain.Add(new WebSetting(CertStatusConfigUrl, OkLowercase, OkLowercase, OkUppercase, cookie));
            NetworkManager.GetWebValue(Pipeline, resultChain);

            NetworkManager.WebWriteBackCache(Pipeline);

            // The thumbprint is computed from the imported certificate, so it should equal the one
            // the device reports for its identity certificate if the upload took.
            X509Certificate2 eapCert = new X509Certificate2(cert);
            string requestedFingerprint = eapCert.Thumbprint;
            bool verified = VerifyIdentityFingerprint(requestedFingerprint);
            return verified;
        }


        /// <summary>
        /// DJ variant of the identity install: it uses no login cookie anywhere, takes the DJ
        /// config and results URLs, and starts from the certUrl passed in. The results page is read
        /// and discarded before the same fingerprint check.
        /// </summary>
        private bool InstallIdentityCertificateDJ(string stringIn, string passwordIn, string certUrl)
        {
            byte[] fileBytes = Convert.FromBase64String(stringIn);
            X509Certificate cert = new X509Certificate();
            cert.Import(fileBytes, passwordIn, X509KeyStorageFlags.Exportable);
            byte[] exportedCert = cert.Export(X509ContentType.Pfx, passwordIn);  // convert the cert to a pfx type

            WebSettingChain chain = new WebSettingChain(certUrl, Body, null)
            {
                DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true
            };

            chain.Add(new WebSetting(CertStatusConfigUrlDJ, JDConfigure, JDConfigure, ConfigureElipse, null));
            chain.Add(new WebSetting(CertOptionConfigUrlDJ, CertOptions, Next, ImportJDCert, null));
            chain.Add(new WebSettingStream(CertImportConfigUrlDJ, ImportFileNameHandle, exportedCert, MimeTypePkcs12, Finish, null));
            chain.Add(new WebSetting(CertImportConfigUrlDJ, Password, Finish, passwordIn, null));

            NetworkManager.SetWebValue(Pipeline, chain);
            NetworkManager.WebWriteBackCache(Pipeline);

             NetworkManager.GetWebValue(Pipeline, CertResultsUrlDJ, null, new WebFormParams() { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions() { GetDelay = 5 });
            WebSettingChain resultChain = new WebSettingChain(CertResultsUrlDJ, Body, null) { DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials, IsTagFormField = false };
            resultChain.Add(new WebSetting(CertStatusConfigUrlDJ, OkLowercase, OkLowercase, OkUppercase, null));
            NetworkManager.GetWebValue(Pipeline, resultChain);

            NetworkManager.WebWriteBackCache(Pipeline);

            X509Certificate2 eapCert = new X509Certificate2(cert);
            string requestedFingerprint = eapCert.Thumbprint;
            bool verified = VerifyIdentityFingerprint(requestedFingerprint);
            return verified;
        }

        /// <summary>
        /// Shared final step of both identity install routes and the CSR route. It reads the
        /// identity certificate's SHA-1 fingerprint from the device and lets CompareFingerprints
        /// decide using the read status, the expected value and the read value.
        /// </summary>
        private bool VerifyIdentityFingerprint(string requestedFingerprint)
        {
            string fingerprint = string.Empty;
            string algorithm = string.Empty;
            // verify the cert landed in the device
            bool getSucceess = GetIdentityCertificateSha1Fingerprint(ref fingerprint);
            return CompareFingerprints(getSucceess, requestedFingerprint, fingerprint);
        }

        /// <summary>
        /// Uploads the base64-decoded certificate bytes as they are, with no password, using the
        /// install-file field and the PKCS12 MIME type. The results are read with retry, as in the
        /// CA install.
        /// </summary>
        private bool InstallIdentityCertificateFromCSR(string stringIn)
        {
            Cookie cookie = GetCookieOnLogin();
            WebSettingChain chain = new WebSettingChain(CertStatusUrl, Body, cookie)
            {
                DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials,
                IsTagFormField = false,
                AlwaysSet = true
            };

            chain.Add(new WebSetting(CertStatusConfigUrl, JDConfigure, JDConfigure, ConfigureElipse, cookie));
            chain.Add(new WebSetting(CertOptionConfigUrl, CertOptions, Next, InstallJDCert, cookie));
            byte[] cert = Convert.FromBase64String(stringIn);
            chain.Add(new WebSettingStream(CertImportConfigUrl, InstallFileNameHandle, cert, MimeTypePkcs12, Finish, cookie));

            NetworkManager.SetWebValue(Pipeline, chain);
            NetworkManager.WebWriteBackCache(Pipeline);

            string pageResult = NetworkManager.GetWebValue(Pipeline, CertResultsUrl, cookie, new WebFormParams() { FieldName = Body, IsTagFormField = false }, new HttpRequestOptions() { GetDelay = 5 });
            string resultPageContent = string.Empty;
            WebSettingChain resultChain = new WebSettingChain(CertResultsUrl, Body, cookie) { DeviceCredentials = Pipeline.Access.Credentials.NetworkLibraryCredentials, IsTagFormField = false };
            resultChain.Add(new WebSetting(CertStatusConfigUrl, OkLowercase, OkLowercase, OkUppercase, cookie));

            // A failed retried read ends the step with false before the certificate bytes are
            // parsed for verification.
            if (!GetSettingChainWithRetry(resultChain, out resultPageContent))
            {
                AddResultDetails($"PipelineStep = PipelineStepCertificates, While SettingChain failed with retry, So exiting");
                return false;
            }

            NetworkManager.WebWriteBackCache(Pipeline);

            // The same bytes are parsed to get the expected thumbprint; bytes X509Certificate2
            // cannot parse throw CryptographicException after the upload has already been sent.
            X509Certificate2 verifyCert = new X509Certificate2(cert);
            string requestedFingerprint = verifyCert.Thumbprint;
            bool verified = VerifyIdentityFingerprint(requestedFingerprint);

            return verified;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PipelineStepSetCertificate" /> class.
        /// </summary>
        public PipelineStepSetCertificate()
        { }
    }

    /// <summary>
    /// Collects host and domain names over SNMP and returns them pipe-joined in stepResult, reading
    /// either one pair of values or a count-indexed table depending on the operand.
    /// </summary>
    internal class PipelineStepGetCertSubjectAltName : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            // null check for operand, if found will return call will fail
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                Log.Error("PipelineStep AddSnmpVarbind operand is null.  An operand specifying the name of the list to modify must be provided.  Input Validation failed.");
                AddResultDetails("Null operand failure in PipelineStepCertificates");
                return false;
            }

            // The oid and oidtype parameters are used only past the NonUnified branch, and oidtype
            // defaults to OctetString. HostName, FQDN4 and FQDN6 hold OIDs, which act as templates
            // in the indexed path.
            Pipeline.Parameters.TryGetValue("oid", out Object oid);
            if (!Pipeline.Parameters.TryGetValue("oidtype", out Object oidtype))
            {
                oidtype = "OctetString";
            }
            Pipeline.Parameters.TryGetValue("HostName", out object hostname);
            Pipeline.Parameters.TryGetValue("FQDN4", out Object fqdn);
            Pipeline.Parameters.TryGetValue("FQDN6", out Object fqdn6);
            string hnValue = (string)hostname;
            string fqdnValue = (string)fqdn;
            string fqdn6Value = (string)fqdn6;

            // NonUnified reads one host name and one domain. Example: the replies printer1 and
            // lab.local give printer1|printer1.lab.local. If the host name already contains the
            // domain, the result is empty.
            if (Operand.Equals("NonUnified"))
            {
                string hnValue1 = NetworkManager.GetSnmpValue(Pipeline, hnValue, SnmpOidType.OctetString.ToString());
                string fqdnValue1 = NetworkManager.GetSnmpValue(Pipeline, fqdnValue, SnmpOidType.OctetString.ToString());
                if (!string.IsNullOrEmpty(hnValue1) && !string.IsNullOrEmpty(fqdnValue1) && !hnValue1.Contains(fqdnValue1))
                {
                    stepResult = string.Join("|", hnValue1, (hnValue1 + "." + fqdnValue1));
                    return true;
                }
                else
                {
                    // Missing or unusable values still count as success with an empty result, and
                    // the response code and reason are overwritten with Success and None.
                    stepResult = string.Empty;
                    Pipeline.ConfigItemResponse.Result = McoResultCode.Success;
                    Pipeline.ConfigItemResponse.ResultReason = McoResultReason.None;
                    string logMsg = string.Format($"  PipelineStep GetCertSubjectAltName returns empty string due to invalid/empty Hostname or FQDN(Domain name) for Non-Unified device");
                    Log.Error(logMsg);
                    AddResultDetails(logMsg);
                    return true;
                }
            }

            int indices = 0;
            SnmpManager sm = new SnmpManager();

            string oidStr = (string)oid;
            string oidType = (string)oidtype;
            // This value is the number of table rows to read; each row supplies one host name, one
            // IPv4 domain and one IPv6 domain.
            string indicesValue = NetworkManager.GetSnmpValue(Pipeline, oidStr, oidType);

            try 
            { 
                // A null reply converts to 0 without throwing, and non-numeric text throws and is
                // caught as 0, so no row OIDs are built.
                indices = Convert.ToInt32(indicesValue, CultureInfo.InvariantCulture); 
            }
            catch (Exception ex) 
            { 
                indices = 0; 
                Log.Warn("  PipelineStep GetCertSubjectAltName oid :" + oid?.ToString() + "has value 0 indices or invalid. Exception=" + ex.Message); 
            }

            List<SnmpSetting> snmpSettings = new List<SnmpSetting>();

            // Rows start at 1, and every x in each template is replaced with the row number. For
            // example, a count of 2 and a template prefix.x give prefix.1 and prefix.2, six
            // settings in all.
            for (int jj = 1; jj <= indices; jj++)
            {
                snmpSettings.Add(NetworkManager.CreateSnmpSetting(Pipeline, hnValue.Replace("x", jj.ToString()), SnmpOidType.OctetString.ToString()));
                snmpSettings.Add(NetworkManager.CreateSnmpSetting(Pipeline, fqdnValue.Replace("x", jj.ToString()), SnmpOidType.OctetString.ToString()));
                snmpSettings.Add(NetworkManager.CreateSnmpSetting(Pipeline, fqdn6Value.Replace("x", jj.ToString()), SnmpOidType.OctetString.ToString()));
            }

            // we only use 1 and 2c versions, evaluating the cert snmpV3 is useless we only need name info
            if (Pipeline.Access.Credentials.HasSnmpV3Credentials)
            {
                // With v3 credentials, SNMP v2c is used when v3 authentication succeeded or the v3
                // status is Reading; every other case uses v1. The projection changes each setting
                // object in place.
                if (Pipeline.DeviceResponse.AuthenticationResponses.SnmpV3Response == CredentialAuthenticationResponse.Success || Pipeline.Access.Credentials.NetworkLibraryCredentials.SnmpV3Status == EapNetworkLib.NetLibDeviceCredentials.NetLibCredentialStatus.Reading)
                {
                    snmpSettings = snmpSettings.Select(v => { v.Version = SnmpVersionType.SnmpVersion2C; return v; }).ToList();
                }
                else
                {
                    // device does not support snmpV3 :(
                    snmpSettings = snmpSettings.Select(v => { v.Version = SnmpVersionType.SnmpVersion1; return v; }).ToList();
                }
            }
            else
            {
                // device does not support snmpV3 :(
                snmpSettings = snmpSettings.Select(v => { v.Version = SnmpVersionType.SnmpVersion1; return v; }).ToList();
            }
            
            try
            {
                List<EapNetworkLib.SnmpSetting> snmpSetting = NetworkManager.GetSnmpVarbindValues(Pipeline, snmpSettings);
                
                // Drops replies typed Null or NoSuchInstance and blank values, removes duplicates
                // and joins with a pipe. For example, the values host, host.lab and host.lab give
                // host|host.lab.
                stepResult = string.Join("|", (from x in snmpSetting where (x.Oidtype != EapNetworkLib.SnmpOidType.Null && x.Oidtype != EapNetworkLib.SnmpOidType.NoSuchInstanceException && !string.IsNullOrWhiteSpace(x.Value)) select x.Value).Distinct());
                return true;
            }
            catch (Exception ot)
            {
                // On a read failure the exception message becomes stepResult and the step fails.
                indices = 0;
                string logMsg = string.Format($"  PipelineStep GetCertSubjectAltName encountered an exception=" + ot.Message);
                Log.Warn(logMsg);
                AddResultDetails(logMsg);
                stepResult = ot.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// Returns a certificate property, currently a thumbprint from CER or PFX input, chosen by
    /// operand; the certificate is the previous step's result.
    /// </summary>
    internal class PipelineStepCertificateProperties : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                string logMsg = string.Format($"PipelineStep CertificateProperties operand is null."
                    + "  An operand specifying the name of desired certificate property must be provided."
                    + "  Currently supported properties: ThumbprintFromCer and ThumbprintFromPfx.  Input Validation failed.");
                Log.Error(logMsg);
                AddResultDetails($"Pipeline = PipelineStepCertificates,{logMsg}");
                return false;
            }

            // The operand is matched without regard to case, so thumbprintFromPfx and
            // THUMBPRINTFROMPFX both select the PFX branch.
            switch (Operand.ToUpperInvariant())
            {
                case "THUMBPRINTFROMCER": // pipestep computes the thumbprint name from a CER.
                    // A non-string LastResult becomes null through as, and the helper then throws
                    // ArgumentNullException, which this step does not catch.
                    stepResult = CertificateProperties.ThumbprintFromBase64Cer(Pipeline.LastResult as string);
                    return true;
                case "THUMBPRINTFROMPFX": // pipestep computes the thumbprint name from a PFX.
                    // The key here is the lowercase password. Only its presence is checked, so a
                    // null or non-string value reaches the helper as null and is rejected there
                    // with ArgumentException.
                    if (Pipeline.Parameters.TryGetValue("password", out Object password))
                    {
                        stepResult = CertificateProperties.ThumbprintFromBase64Pfx(Pipeline.LastResult as string, password as string);
                        return true;
                    }
                    stepResult = "ERROR_MISSING_PARAMETER";
                    Pipeline.ResultReason = McoResultReason.InvalidInput;
                    string logmsg = string.Format($"Required parameter 'password' is missing.  Input Validation failed.");
                    Log.Error(logmsg);
                    AddResultDetails($"Input validation failed, Parameter missing");
                    return false;
                default:
                    break;
            }

            stepResult = "ERROR_UNKNOWN_OPERAND";
            string logMsg1 = string.Format($"PipelineStep CertificateProperties operand is not a supported property value."
                    + "  An operand specifying the name of desired certificate property must be provided."
                    + "  Currently supported properties: Thumbprint.  Input Validation failed.");
            Log.Error(logMsg1);
            AddResultDetails($"Input Validation failed, Unknown Operand");
            return false;
        }
    }

    /// <summary>
    /// Stateless helpers that return a certificate's SHA-1 thumbprint as the uppercase hex string
    /// given by X509Certificate2.Thumbprint.
    /// </summary>
    internal static class CertificateProperties
    {
        /// <summary>
        /// Null input throws ArgumentNullException and blank input throws ArgumentException. Parse
        /// errors from TypeConverter are not wrapped and pass to the caller as they are.
        /// </summary>
        public static String ThumbprintFromBase64Cer(string base64EncodedCerCertificate)
        {
            if (base64EncodedCerCertificate == null)
                throw new ArgumentNullException("base64EncodedCerCertificate", "base 64 encoded CER certificate string cannot be null");
            if (string.IsNullOrWhiteSpace(base64EncodedCerCertificate))
                throw new ArgumentException("base 64 encoded CER certificate string cannot be empty or whitespace", "base64EncodedCerCertificate");

            var cert = (X509Certificate2)TypeConverter.StringValueToTypedValue(base64EncodedCerCertificate,
                            Binding.ValueTypeType.X509CertificateCer);
            return cert.Thumbprint;
        }

        /// <summary>
        /// Generates the THUMBPRINT (the Sha1 fingprint of the cert from Base64 PFX encoding.
        /// </summary>
        /// <param name="base64EncodedPfxCertificate">The base64 encoded PFX certificate.</param>
        /// <param name="password">The password.</param>
        /// <returns>a thumbprint which is a string</returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException">
        /// </exception>
        public static String ThumbprintFromBase64Pfx(string base64EncodedPfxCertificate, string password)
        {
            if (base64EncodedPfxCertificate == null)
                throw new ArgumentNullException("base64EncodedPfxCertificate", "base 64 encoded PFX certificate string cannot be null");
            if (string.IsNullOrWhiteSpace(base64EncodedPfxCertificate))
                throw new ArgumentException("base 64 encoded PFX certificate string cannot be empty or whitespace", "base64EncodedPfxCertificate");
            // Only a null password is rejected; an empty string is passed to Import as is.
            if (password == null)
                throw new ArgumentException("The password cannot be null", "password");

            try
            {
                byte[] fileBytes = Convert.FromBase64String(base64EncodedPfxCertificate);
                X509Certificate2 cert = new X509Certificate2();
                // Exportable matches the identity install's import flags; only the thumbprint is
                // read afterward.
                cert.Import(fileBytes, password, X509KeyStorageFlags.Exportable);
                return cert.Thumbprint;
            }
            catch (Exception ex)
            {
                // Any failure, including FormatException from invalid base64, is rethrown as
                // CryptographicException with only the original message. The original exception is
                // not kept as the inner exception.
                throw new System.Security.Cryptography.CryptographicException(ex.Message);
            }
        }
    }

    /// <summary>
    /// Reports in stepResult, always as a boolean, whether the CSR text in the previous step's
    /// result carries subject alternative names.
    /// </summary>
    internal class PipelineStepDecodeSanInCsr : PipelineStep
    {
            protected override bool Execute(out object stepResult)
        {
            string input = Pipeline.LastResult as string;

            // A non-string LastResult also becomes null here and is rejected with false.
            if(input == null)
            {
                stepResult = false;
                string logMsg = string.Format($"PipelineStep DecodeSanInCsr operand is null."
                    + "  An operand specifying the name of desired certificate property must be provided."
                    + "  Currently supported properties: CSR Response from the DummyCSR request.  Input Validation failed.");
                Log.Error(logMsg);
                AddResultDetails($"PipelineStep = DecodeSanInCsr, operand null failure");
                return false;
            }

            try
            {
                // Any exception from the CSR parser is logged and gives false for both stepResult
                // and the return value.
                stepResult = CertificateSigningRequest.HasSubjectAlternativeNames(input);
                return true;
            }
            catch (Exception hpex)
            {
                stepResult = false;
                string logMsg = string.Format("PipelineStep DecodeSanInCsr throws Exeception : {0} ", ((hpex.InnerException != null) ? hpex.InnerException.Message : hpex.Message));
                Log.Error(logMsg);
                AddResultDetails(logMsg);
                return false;
            }
        }
    }
}
