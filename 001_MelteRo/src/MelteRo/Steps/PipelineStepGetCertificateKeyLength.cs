/*
 * Decodes the previous step's base64 certificate, opened with the password parameter, and checks
 * its public key size before passing it on. .NET loads the container, and BouncyCastle re-parses
 * the raw certificate bytes to tell RSA keys from EC keys. RSA keys may be at most 4096 bits and
 * EC fields at most 521 bits. Any other key type gives a size of 0, which is rejected. On success
 * the original base64 string is the step result.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;





namespace MelteRo.Steps
{
    class PipelineStepGetCertificateKeyLength : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {          
            if (Pipeline.LastResult == null)
            {
                stepResult = "ERROR_NULL_INPUT";
                string msg = String.Format("pipeline.LastResult is null.  Previous pipeline step probably failed.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            try
            {                
                string errMsg = string.Empty;
                object pwd;
                Pipeline.Parameters.TryGetValue("password", out pwd);
                // A missing password parameter throws here inside the try, so it ends in the
                // generic catch without a result code being set.
                var password = pwd.ToString();
                if (string.IsNullOrEmpty(password))
                {
                    string msg = string.Format("The specified network password is null");
                    Log.Error(msg);
                    stepResult = string.Empty;
                    AddResultDetails(msg);
                    return false;
                }
                // UserKeySet stores any private key in the user's key store, not the machine's.
                X509Certificate2 x509 = new X509Certificate2(Convert.FromBase64String(Pipeline.LastResult.ToString()),
                                            password, X509KeyStorageFlags.UserKeySet);

                // The BouncyCastle parser reads the DER bytes only to learn the key type; the RSA
                // size still comes from the .NET certificate.
                var c = new X509CertificateParser();
                var cert = c.ReadCertificate(x509.GetRawCertData());               
                var publicKeyParameter = cert.GetPublicKey();
                int keySize = 0;
                string sigAlg = "RSA";
                if (publicKeyParameter is RsaKeyParameters)
                {
                    keySize = x509.PublicKey.Key.KeySize;
                    errMsg = string.Format("Certificate KeyLength exceeds beyond 4K.The PipelineStep exits.");
                }
                else if (publicKeyParameter is ECKeyParameters)
                {
                    sigAlg = "ECDSA";
                    // For EC keys the length is the curve's field size, for example 256 for P-256
                    // or 521 for P-521; 521 is allowed because the limit is inclusive.
                    keySize = ((ECKeyParameters)(publicKeyParameter)).Parameters.Curve.FieldSize;
                    errMsg = string.Format("Certificate KeyLength cannot be greater than 521. The PipelineStep exits.");

                    // Only the presence of the ECDSANotSupported parameter matters; its value is
                    // never read.
                    if (Pipeline.Parameters.Keys.Contains("ECDSANotSupported"))
                    {
                        Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                        Pipeline.ResultReason = McoTranslation.Message.McoResultReason.ValueNotSupported;
                        PipelineStep.Log.Error("ECDSA not supported by device");
                        stepResult = string.Empty;
                        AddResultDetails("ECDSA not supported by device");
                        return false;
                    }
                }
                // A key that is neither RSA nor EC leaves keySize at 0 and errMsg empty, so it
                // fails with InvalidInput and an empty detail text.
                if ((keySize == 0) || ((sigAlg.Equals("RSA") && keySize > 4096) || (sigAlg.Equals("ECDSA") && keySize > 521)))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;                   
                    PipelineStep.Log.Error(errMsg);                    
                    stepResult = string.Empty;
                    AddResultDetails(errMsg);
                    return false;
                }               
            }
            catch (Exception ex)
            {
                string msg = string.Format("Exception while converting certificate to X509Certificate {0}", (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                // Only the wrong-password message sets Failed and InvalidInput. Other exceptions
                // return false but leave Pipeline.Result as the earlier steps set it.
                if (ex.Message.Contains("The specified network password is not correct"))
                { 
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                }
                PipelineStep.Log.Debug(msg);
                stepResult = Pipeline.LastResult;
                AddResultDetails(msg);
                return false;
            }
            stepResult = Pipeline.LastResult.ToString();
            return true;
        }
    }
}
