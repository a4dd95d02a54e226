/*
 * Constants for SNMP queries: the OID field name, the community name "public", and integer
 * value-type codes. The codes run from 0 to 9 with no gaps, so a new type needs the next free
 * number.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    public struct QueryFields
    {
        public const string KOid = "Object";
        public const string KSnmpPublicCommunityName = "public";
        public const int KTypeOid = 0;
        public const int KTypeIpaddr = 1;
        public const int KTypeOctet = 2;
        public const int KTypeInt = 3;
        public const int KTypeFloat = 4;
        public const int KTypeBytes = 5;
        public const int KTypeString = 6;
        public const int KTypeAscii = 7;
        public const int KTypeCounter32 = 8;
        public const int KTypeFullstring = 9;
    }
}
