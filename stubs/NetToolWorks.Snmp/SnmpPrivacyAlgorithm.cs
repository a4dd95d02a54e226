// Stand-in for NetToolWorks.Snmp: the USM privacy protocols (RFC 3414 DES, 3DES-EDE, RFC 3826 AES).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// USM privacy protocols; AES is AES-128.
    /// </summary>
    public enum SnmpPrivacyAlgorithm
    {
        None = 0,
        noPriv = None,
        DES = 1,
        TripleDES = 2,
        AES128 = 3,
        AES = AES128,
        AesPrivacy = AES128,
        AES192 = 4,
        AES256 = 5
    }
}
