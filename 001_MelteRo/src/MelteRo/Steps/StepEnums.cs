/*
 * Enums for pipeline step options. CertificateType starts at 1, so its default value 0 matches no
 * member. VerificationParameter fixes its numbers at 0 to 2.
 */
namespace MelteRo.Steps
{
    public enum CertificateType
    {
        SelfSigned = 1,
        CaSigned = 2,
        RootCertificate = 3
    }
    public enum ProtectedMode
    {
        yes, no
    }
    public enum OperationType
    {
        configureone,
        setup
    };
    public enum SnmpV3AuthenticationProtocolType
    {
        MD5,
        SHA
    }
    public enum SnmpV3PrivacyProtocolType
    {
        DES,
        AES
    }
    public enum VerificationParameter
    {
        SerialNumber = 0, PublicKey = 1, ExpiryDate = 2
    }

    internal enum PseAlgorithm
    {
        Pse1,
        Pse2,
    }
}
