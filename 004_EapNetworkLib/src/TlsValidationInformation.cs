using System.Collections.Generic;

namespace EapNetworkLib
{
    /// <summary>
    /// TlsValidationInformation class holds the TLS Validation Data.
    /// </summary>
    public class TlsValidationInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TlsValidationInformation"/> class.
        /// </summary>
        /// <param name="enforce">Server certificate valdity check enforcement switch</param>
        /// <param name="subjectAlternativeNames">IP addresses/host-names for which the Certification Authority stated that may represent the server.</param>
        public TlsValidationInformation(bool enforce, IEnumerable<string> subjectAlternativeNames)
        {
            this.Enforce = enforce;
            // The list is copied, so later changes to the caller's sequence do not affect this
            // instance; null becomes an empty list.
            this.SubjectAlternativeNames = subjectAlternativeNames == null ? new List<string>() : new List<string>(subjectAlternativeNames);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TlsValidationInformation"/> class.
        /// </summary>
        /// <param name="tlsValidationInformation">The TlsValidationInformation to copy</param>
        public TlsValidationInformation(TlsValidationInformation tlsValidationInformation)
        {
            // A null source leaves Enforce false and SubjectAlternativeNames null, unlike the
            // other constructor, which never leaves the list null.
            if (tlsValidationInformation == null)
                return;

            this.Enforce = tlsValidationInformation.Enforce;
            // A separate list is made so the copy and the source can be changed independently.
            this.SubjectAlternativeNames = tlsValidationInformation.SubjectAlternativeNames == null ? new List<string>() : new List<string>(tlsValidationInformation.SubjectAlternativeNames);
        }

        /// <summary>
        /// Gets a value indicating whether or not ToServer TLS certificate validity should happen
        /// </summary>
        public bool Enforce { get; }

        /// <summary>
        /// Gets the subject alternative names; Multi-Name Certificate, where ALL host-names and ip-addresses that the Certification will represent have been given:
        ///     <para>Introductory Remark:</para>
        ///     <para>We need the Subject Alternative Name (SAN) Extension of Public Key Certificates (as of X.509v3)</para>
        ///     <para>as defined in RFC 5280, to lookup the SAN directly from the IPP device to flexibly verify hostname/IP/Multicast-hostname (.local) respectively.</para>
        ///     <para>Note:</para>
        ///     <para>CN (Common Name) is depriciated since 1999, but still implemented in some implementations including the .Net and especially .Net Core 1.0 </para>
        ///     <para>instead of SAN (Subject Alternative Name).</para>
        ///     <para>In special cases CN is even still relevant even in the presence of a SAN extension in the X.509v3 certificate, due to some a lack of consistency: </para>
        ///     <para>Example IP address that is contained in DNS list of SubjectAltName but not in the Common Name. Make sure that in this particular case is not problem,</para>
        ///     <para>   cause if appears that Chrome and cURL rely on the SubjectAltName before falling back on the CN in respect to the network address.</para>
        /// </summary>
        /// <value>The subject alternative names.</value>
        public List<string> SubjectAlternativeNames { get; }

    }
}
