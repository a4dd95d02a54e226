/*
 * SNMPv3 authentication hashes; SHA is first, so it is the default.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpV3AuthenticationAlgorithm
    {
        SHA,

        MD5
    }
}
