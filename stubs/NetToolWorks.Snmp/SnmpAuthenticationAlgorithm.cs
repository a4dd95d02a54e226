// Stand-in for NetToolWorks.Snmp: the USM authentication protocols (RFC 3414, RFC 7860).
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// USM authentication protocols.
    /// </summary>
    public enum SnmpAuthenticationAlgorithm
    {
        noAuth = 0,
        MD5 = 1,
        SHA1 = 2,
        Sha1Authentication = SHA1,
        SHA256 = 3,
        SHA384 = 4,
        SHA512 = 5
    }
}
