using System;

using MelteRo.Binding;
using MelteRo.Metadata;
using MelteRo.Pipes;

using EapNetworkLib;

using log4net;

namespace MelteRo.Steps
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// An EAP SDK pipeline step to check whether or not identity certificate has been uploaded to the printer.
    /// </summary>
    internal class PipelineStepCheckCertUsage : PipelineStepCertBase
    {
        #region Public Methods and Operators

        /// <summary>
        /// Pipeline step execution.  This method will checks whether or not identity certificate has been uploaded to the printer.
        /// </summary>
        /// <param name="stepResult">
        /// The step result.
        /// </param>
        /// <returns>
        /// True or False
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            string usage = "NOT_DEFINED";
            object passwordValue;
            // LastResult must be base64 PKCS#12 or certificate bytes; non-base64 text makes
            // FromBase64String throw, and nothing here catches it.
            var str = this.Pipeline.LastResult.ToString();
            
            // Get Certificate password value.
            this.Pipeline.Parameters.TryGetValue(Password, out passwordValue);

            // Convert Base64String to byte[] array
            var certBytes = Convert.FromBase64String(str);
           
            X509Certificate2 certificate = new X509Certificate2();
            // A missing Password parameter imports with a null password, which works only for
            // containers without a password.
            certificate.Import(certBytes, passwordValue != null ? passwordValue.ToString() : null, X509KeyStorageFlags.DefaultKeySet);

            X509ExtensionEnumerator extEnumerator = certificate.Extensions.GetEnumerator();

            while (extEnumerator.MoveNext())
            {
                X509Extension ext = extEnumerator.Current;
                if (ext.Oid.Value == "2.5.29.37")
                {
                    OidEnumerator oids = ((X509EnhancedKeyUsageExtension)ext).EnhancedKeyUsages.GetEnumerator();
                    while (oids.MoveNext())
                    {
                        if (oids.Current.Value == "1.3.6.1.5.5.7.3.1")
                        {
                            usage = "SERVER_AUTHENTICATION";
                            // This break leaves only the inner loop; the outer loop goes on, but
                            // the usage found is kept.
                            break;
                        }
                    }
                }
            }

            // A certificate with no EKU extension, or with an EKU lacking serverAuth, fails with a
            // usage-not-set reason.
            if (usage.Equals("NOT_DEFINED"))
            {
                this.Pipeline.ResultReason = McoTranslation.Message.McoResultReason.IdentityCertificateUsageNotSet;
                stepResult = str;
                this.AddResultDetails(string.Format("PipelineStep = {0}, Identity certificate usage not set", this.Pipeline.ExecuteNextOrderNumber));
                return false;
            }

            stepResult = str;

            return true;
        }
        #endregion
    }
}
