/*
 * SNMPv3 encryption choices; DES is first and therefore the default.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public enum SnmpV3PrivacyAlgorithm
    {
        DES,

        TripleDES,

        AES,

        AES128,

        AES192,

        AES256
    }
}
