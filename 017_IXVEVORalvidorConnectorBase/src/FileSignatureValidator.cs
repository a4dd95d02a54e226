/*
 * Checks the Authenticode signer of a file on disk. The signer certificate is extracted from the
 * file, its common name must equal one of two fixed values, and a chain is then built for it
 * through the injected chain operations. If that first build fails, the validation helper may
 * fetch further certificates, using the proxy it is given, and retry. After that come a
 * chain-length check and, when configured, a revocation check. An accepted signed marker file in
 * the dynamic config directory makes every call report a valid certificate, and both the marker
 * result and the revocation setting are cached for the instance's lifetime.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Base.Crypto;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;

    public class FileSignatureValidator : IFileSignatureValidator
    {
        private const StoreName s_StoreName = StoreName.CertificateAuthority;
        private const StoreLocation s_StoreLocation = StoreLocation.CurrentUser;
        /// <summary>
        /// Used as the chain policy for the first build. With IgnoreNotTimeValid set, certificates
        /// outside their validity period do not fail that build by themselves. The
        /// AllowUnknownCertificateAuthority bit tested later is clear in this initial value.
        /// </summary>
        private X509VerificationFlags VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
        /// <summary>
        /// Null means the marker file has not been checked yet. NoSigsFileExists sets it once, and
        /// later calls reuse the stored answer even if the file appears or disappears afterwards.
        /// </summary>
        private bool? noSigsFile;
        /// <summary>
        /// Null until the first revocation decision. The setting is then copied from the proxy data
        /// once and reused.
        /// </summary>
        private bool? checkCertificateRevocations;
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(FileSignatureValidator));
        private readonly IX509ChainOperations m_X509ChainOperations;
        private readonly ICertificateChainValidation m_CertificateChainValidation;
        private readonly IWebProxy m_WebProxy;
        private readonly ICloudProxyData cloudProxyData;
        /// <summary>
        /// Each dependency passes through Guard before it is stored. The proxy is read from the
        /// data object here, once, while the revocation setting is read later.
        /// </summary>
        public FileSignatureValidator(ICloudProxyData cpData, ICertificateChainValidation certificateChainValidation, IX509ChainOperations chainOperations)
        {
            Guard.ArgumentNotNull(cpData, "cpData");
            Guard.ArgumentNotNull(certificateChainValidation, "certificateChainValidation");
            Guard.ArgumentNotNull(chainOperations, "chainOperations");

            this.m_CertificateChainValidation = certificateChainValidation;
            this.m_X509ChainOperations = chainOperations;

            m_X509ChainOperations.ToString();

            // Captured at construction, so it is the proxy passed to both certificate acquisition
            // and revocation checking.
            this.m_WebProxy = cpData.WebProxy;
            this.cloudProxyData = cpData;
        }

        private bool NoSigsFileExists()
        {
            if (!noSigsFile.HasValue)
            {
                const string NoSigsFile = "NoSigs.txt.hpc";
                // The returned value is used directly as the full path of the marker file, which
                // is then checked with File.Exists.
                var noSigsFilename = DirectoryFinder.GetDynamicConfigDirectory(NoSigsFile);

                if (File.Exists(noSigsFilename))
                {
                    try
                    {
                        // CreateFromSignedFile throws CryptographicException when the file carries
                        // no signature, which the catch below turns into a false result.
                        X509Certificate noSigs509 = X509Certificate.CreateFromSignedFile(noSigsFilename);
                        X509Certificate2 noSigsCertificate = new X509Certificate2(noSigs509);

                        // Both tests must pass. Because of short-circuit evaluation, a marker
                        // signed under any other common name never reaches chain building.
                        if (CertificateSignedByHP(noSigsCertificate)
                        && VerifyCertificateChain(noSigsCertificate) == CertificateValidationStatus.ValidCertificate)
                        {
                            noSigsFile = true;
                        }
                        else
                        {
                            noSigsFile = false;
                        }
                    }
                    catch (System.Security.Cryptography.CryptographicException exception)
                    {
                        tracer.ErrorMsg("NoSigs File is not signed", exception);
                        noSigsFile = false;
                    }
                }
                else
                {
                    noSigsFile = false;
                }
            }

            return noSigsFile.Value;
        }

        private bool CheckCertificateRevocations()
        {
            if (!checkCertificateRevocations.HasValue)
            {
                // Copied on first use, so later changes to the proxy data are not seen by this
                // instance.
                checkCertificateRevocations = cloudProxyData.CheckCertificateRevocations;
            }
            return checkCertificateRevocations.Value;
        }

        /// <summary>
        /// Validates the digital signature on the pathAndFile file and returns success only if
        ///      the certificate chain is valid and the signing authority is the expected publisher
        /// </summary>
        /// <param name="pathAndFile">The path and file of the file to validate</param>
        public CertificateValidationStatus ValidateFileDigitalSignature(string pathAndFile)
        {
            // An empty or null path is rejected here, before the marker check.
            Guard.ArgumentNotNullOrEmpty(pathAndFile, "pathAndFile");

            // The marker check comes first, so when the marker is accepted even a path that does
            // not exist returns ValidCertificate.
            if (NoSigsFileExists())
            {
                tracer.DebugMsg("Not validating file signature because a NoSigs.txt file was found.");
                return CertificateValidationStatus.ValidCertificate;
            }

            // Statuses are checked in a fixed order: missing file, unreadable signature, wrong
            // signer, and finally the chain result.
            if (!File.Exists(pathAndFile))
            {
                tracer.ErrorMsg("The file " + pathAndFile + " could not be found.");
                return CertificateValidationStatus.NonexistentFileToValidate;
            }

            X509Certificate2 fileCertificate;

            try
            {
                // Extracts the signer certificate from the file's embedded signature. An unsigned
                // file lands in the catch below.
                X509Certificate signedCertificate = X509Certificate.CreateFromSignedFile(pathAndFile);
                fileCertificate = new X509Certificate2(signedCertificate);
            }
            catch (System.Security.Cryptography.CryptographicException exception)
            {
                tracer.ErrorMsg("The file " + pathAndFile + " could not generate a valid X509Certificate class. Exception: " + exception.Message);
                return CertificateValidationStatus.CryptographicException;
            }

            // The chain is never built for a signer whose common name does not match. Such a file
            // always yields SignerCommonNameMismatch.
            if (!CertificateSignedByHP(fileCertificate))
            {
                return CertificateValidationStatus.SignerCommonNameMismatch;
            }

            // return Status of verifying the cert chain
            return VerifyCertificateChain(fileCertificate);
        }

        /// <summary>
        /// Shared by file validation and the marker check. It returns ValidCertificate only after
        /// the first pass, or the extra-store retry, has succeeded, the length check (when run) has
        /// passed, and the revocation check (when enabled) has passed.
        /// </summary>
        private CertificateValidationStatus VerifyCertificateChain(X509Certificate2 fileCertificate)
        {
            // A fresh chain is built on each call, so policy changes made while tracing do not
            // leak into the next validation.
            X509Chain certificateChain = new X509Chain();
            IEnumerable<X509Certificate2> certificatesInAcquiredChain = null;

            // validate that the digital signature has not been tampered with
            // ----------------------------------------------------------------------
            certificateChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // Revocation is not checked while building. It is handled separately below through
            // ValidateCertificateChain, when configured.
            certificateChain.ChainPolicy.VerificationFlags = VerificationFlags;

            bool validCertificate = PerformFirstPassChainValidation(certificateChain, fileCertificate);

            if (!validCertificate)
            {
                tracer.ErrorMsg("A First Pass Chain Validation Error was detected - this is not necessarily a fatal error yet");
                bool validatedUsingExtraStore = false;
                // Only failures that the helper classifies as possibly correctable get a second
                // attempt. Any other failure goes straight to ChainValidationError.
                if (m_CertificateChainValidation.IsPossiblyCorrectableChainError(certificateChain))
                {
                    tracer.ErrorMsg("Detected a Possibly Correctable Certificate Chain Error. Attempting to acquire the certificate chain in order to re-validate");
                    // perform extra store verification
                    certificatesInAcquiredChain = m_CertificateChainValidation.AcquireCertificateChain(new X509Certificate2(fileCertificate),m_WebProxy);

                    // A null result and an empty result both mean no revalidation, so both end in
                    // ChainValidationError.
                    if (certificatesInAcquiredChain != null)
                    {
                        if (certificatesInAcquiredChain.Any())
                        {
                            tracer.ErrorMsg("Retrieved at least one certificate in the acquired certificate chain. Attempting to re-validate");

                            var validationResult = m_CertificateChainValidation.ValidateCertificateUsingExtraStore
                                (fileCertificate, certificateChain, certificatesInAcquiredChain);
                            // A null result is treated the same as an invalid one.
                            if (validationResult != null)
                            {
                                if (validationResult.IsCertificateValid)
                                {
                                    validatedUsingExtraStore = validationResult.IsCertificateValid;
                                    // Swaps in the chain from the retry, so the revocation check
                                    // below inspects that chain rather than the failed first
                                    // build.
                                    certificateChain = validationResult.ValidationChain;
                                }
                            }
                        }
                        else
                        {
                            tracer.ErrorMsg("Did not receive any certificates when attempting to acquire the certificate chain. Will not attempt to revalidate");
                        }
                    }
                }
                if (!validatedUsingExtraStore)
                {
                    tracer.ErrorMsg("Did not detect a way to correct the SSL Policy Error. Reporting Chain Validation Error");
                    return CertificateValidationStatus.ChainValidationError;
                }
            }

            // Masks out a single bit. Example: with the initial flags (IgnoreNotTimeValid only)
            // the AND gives NoFlag, which is not equal to AllowUnknownCertificateAuthority, so the
            // length check runs.
            var validationOption = (VerificationFlags & X509VerificationFlags.AllowUnknownCertificateAuthority);
            if (validationOption != X509VerificationFlags.AllowUnknownCertificateAuthority)
            {
                // The acquired certificates are still null when the first pass succeeded or when
                // no acquisition happened, so the helper receives null in those cases.
                bool validateChain = m_CertificateChainValidation.ValidateCertificateChainLength(fileCertificate, certificatesInAcquiredChain);
                if (!validateChain)
                {
                    tracer.ErrorMsg("Chain Length was invalid for certificate - failing validation");
                    return CertificateValidationStatus.InvalidCertificateChainLength;
                }
            }

            // The revocation decision is cached on first use by CheckCertificateRevocations.
            if (CheckCertificateRevocations())
            {
                // Checks that the certificate is not revoked
                var validCertChainCrl = m_CertificateChainValidation.ValidateCertificateChain(certificateChain, m_WebProxy);
                // A revoked or unverifiable chain reports ChainValidationError, the same status as
                // a failed build.
                if (!validCertChainCrl)
                {
                    return CertificateValidationStatus.ChainValidationError;
                }
            }

            return CertificateValidationStatus.ValidCertificate;
        }

        /// <summary>
        /// Builds the certificate chain using the chain operations provided.
        /// NOTE: In the event of a validation error - this routine will log a failed validation and then log
        /// the status with all possible validation conditions applied - this information may be helpful 
        /// for diagnosing just what has gone wrong with validation
        /// 
        /// Returns true if the chain build status reveals no errors and false otherwise
        /// </summary>
        /// <param name="chain">Chain to validate</param>
        /// <param name="certificate">Certificate to build the chain for</param>
        /// <returns>True if validation passed or false otherwise</returns>
        private bool PerformFirstPassChainValidation(X509Chain chain, X509Certificate2 certificate)
        {
            // Building goes through the injected operations rather than calling chain.Build
            // directly.
            var validationSucceeded = m_X509ChainOperations.Build(chain, certificate);

            if (!validationSucceeded)
            {
                tracer.ErrorMsg("First pass certificate chain validation failed with verification flags flags set to " + VerificationFlags);
                tracer.InfoMsg("The failure will be reported. We will now iterate through the possible validation flags to see if we can identify why the failure took place");
                // This rebuilds the same chain object with other flags. The chain handed back to
                // VerifyCertificateChain therefore carries the flags and build state of the last
                // trace iteration, and that state is what the correctable-error check then
                // inspects.
                TraceChainValidationWithAllOptions(chain, certificate);
                tracer.ErrorMsg("Chain validation Failed");
            }
            return validationSucceeded;
        }

        /// <summary>
        /// This routine will iterate through all possible validation flags for certificates
        /// while indicating whether or not the certificate passed validation for each iteration.
        /// It is explicitly called when a certificate fails validation.
        /// </summary>
        private void TraceChainValidationWithAllOptions(X509Chain chain, X509Certificate2 certificate)
        {
            // Enum.GetValues returns the members in ascending numeric order, so flags are added
            // from NoFlag upward and AllFlags comes last.
            var flagTypes = Enum.GetValues(typeof(X509VerificationFlags)).Cast<X509VerificationFlags>();

            string headerMessage = Environment.NewLine +
                "****************************************************************************************" + Environment.NewLine +
                "* Results for chain validation using other verification flags." + Environment.NewLine +
                "* Each iteration below gets progressively more permissive on its validation rules." + Environment.NewLine +
                "* Look for the first instance of a PASS instead of a fail." + Environment.NewLine +
                "* The newest validation flag added to that iteration was likely the flag that caused the origianl validation to fail (by it's omission) " + Environment.NewLine +
                "* For example. Consider the following log:" + Environment.NewLine +
                "* Chain Validation Failed with Validation Flags set to [NoFlag]" + Environment.NewLine +
                "* Chain Validation Failed with Validation Flags set to [IgnoreNotTimeValid]" + Environment.NewLine +
                "* Chain Validation Failed with Validation Flags set to [IgnoreNotTimeValid, IgnoreCtlNotTimeValid]" + Environment.NewLine +
                "* Chain Validation Failed with Validation Flags set to [IgnoreNotTimeValid, IgnoreCtlNotTimeValid, IgnoreNotTimeNested]" + Environment.NewLine +
                "* Chain Validation Failed with Validation Flags set to [IgnoreNotTimeValid, IgnoreCtlNotTimeValid, IgnoreNotTimeNested, IgnoreInvalidBasicConstraints]" + Environment.NewLine +
                "* Chain Validation Passed with Validation Flags set to [IgnoreNotTimeValid, IgnoreCtlNotTimeValid, IgnoreNotTimeNested, IgnoreInvalidBasicConstraints, AllowUnknownCertificateAuthority]" + Environment.NewLine +
                "* " + Environment.NewLine +
                "* Note that the newly added permissive rule of \"AllowUnknownCertificateAuthority\" allowed the certificate to pass. That means the original failure was likely due (at least in part)" + Environment.NewLine +
                "* by NOT having this rule - and by having an unknown certificate authority associated with the certificate. " + Environment.NewLine + Environment.NewLine +
                "* By comparing the output below with the output of the ruleset originally used (logged above) it's possible to determine what caused the original certificate validation to take place." + Environment.NewLine + Environment.NewLine +
                "* NOTE: Even though there may be log statement indicating the chain validation passed - this routine does NOT return chain validation status - it is a debugging routine only" + Environment.NewLine +
                "****************************************************************************************" + Environment.NewLine;
            tracer.InfoMsg(headerMessage);

            // Starting from NoFlag means the first iteration rebuilds with no relaxation at all.
            X509VerificationFlags validationFlags = X509VerificationFlags.NoFlag;
            foreach (var verificationFlag in flagTypes)
            {
                // Flags accumulate. Example: the iterations give 0, then IgnoreNotTimeValid (1),
                // then 1|IgnoreCtlNotTimeValid = 3, and so on. The final AllFlags pass adds
                // nothing new, so it repeats the previous result.
                validationFlags |= verificationFlag;
                chain.ChainPolicy.VerificationFlags = validationFlags;

                // The result is only logged. Nothing is returned to the caller.
                if (m_X509ChainOperations.Build(chain, certificate))
                {
                    tracer.InfoMsg("Chain Validation Passed with Validation Flags set to " + validationFlags);
                }
                else
                {
                    tracer.InfoMsg("Chain Validation Failed with Validation Flags set to " + validationFlags);
                }
            }
        }

        /// <summary>
        /// Matches on the subject's simple name only. The full subject name is used just for the
        /// warning text.
        /// </summary>
        private static bool CertificateSignedByHP(X509Certificate2 fileCertificate)
        {
            string certificateSubjectName = fileCertificate.SubjectName.Name;

            // The placeholder only fills the log message and plays no part in the match.
            if (String.IsNullOrEmpty(certificateSubjectName))
            {
                tracer.ErrorMsg("subject name of certificate was null or empty");
                certificateSubjectName = "subject name was null or empty";
            }

            const string oldHpSearchString = "CN=Velvito-Calmelix";
            const string newHpSearchString = "CN=IXVEVO Inc.";

            // Passing false reads the subject rather than the issuer. The "CN=" prefix is added so
            // the value can be compared against the two full search strings.
            string certificateCommonName = "CN=" + fileCertificate.GetNameInfo(X509NameType.SimpleName, false);
            // Ordinal comparison is an exact, case-sensitive match. A name that only contains
            // either string, or differs in case, fails.
            bool signerIsHP = String.Equals(certificateCommonName, oldHpSearchString, StringComparison.Ordinal) || String.Equals(certificateCommonName, newHpSearchString, StringComparison.Ordinal);

            if (!signerIsHP)
            {
                tracer.WarningMsg("Expected common name search string " + oldHpSearchString + " or " + newHpSearchString + " was not found in certificate's subject name " + certificateSubjectName);
                return false;
            }
            return true;
        }
    }
}
