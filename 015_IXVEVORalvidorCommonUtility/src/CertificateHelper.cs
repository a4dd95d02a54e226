namespace IXVEVO.Ralvidor.Common.Utility
{
    using System.Collections.Specialized;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// The certificate helper.
    /// </summary>
    public static class CertificateHelper
    {
        /// <summary>
        /// The san extension oid.
        /// </summary>
        private const string SanExtensionOid = "2.5.29.17";

        /// <summary>
        /// The get certificate dns names from san.
        /// </summary>
        /// <param name="certificate">
        /// The certificate.
        /// </param>
        public static StringCollection GetCertificateDnsNamesFromSan(X509Certificate certificate)
        {
            var dnsNames = new StringCollection();

            if (certificate != null)
            {
                try
                {
                    var cert = new X509Certificate2(certificate);
                    // The subject simple name comes first, so it may appear twice if it is also in
                    // the SAN list.
                    dnsNames.Add(cert.GetNameInfo(X509NameType.SimpleName, false));
                    foreach (var ext in cert.Extensions)
                    {
                        if (ext.Oid.Value.Equals(SanExtensionOid))
                        {
                            var asnEncodedData = new AsnEncodedData(ext.Oid, ext.RawData);
                            var dnsinfo = asnEncodedData.Format(false);

                            // expecting something like this:
                            //
                            //  "DNS Name=hostname, DNS Name=hostname.contoso.com, DNS Name=hostname.fqdn.org, IP Address=10.20.30.40"
                            //
                            // so first split into name/value pairs
                            var nvpairs = dnsinfo.Split(',');
                            foreach (var nvpair in nvpairs)
                            {
                                // split again to get the name and value
                                var namevalue = nvpair.Split('=');
                                if (namevalue.Length == 2)
                                {
                                    // IP address values are added too, not only DNS names.
                                    dnsNames.Add(namevalue[1].Trim());
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // no-op and return whatever we got
                }
            }

            // Any exception leaves a partial list; a null certificate gives an empty list, never
            // null.
            return dnsNames;
        }
    }
}
