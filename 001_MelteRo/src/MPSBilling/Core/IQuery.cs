/*
 * Declares a query that can be read as text or as sbyte arrays, with separate next and get-next
 * reads, a debug string and a timeout in milliseconds. QueryFields holds the "Object" key, the
 * public community name and value-type codes 0 to 9.
 */
using System;

namespace MPSBilling.Core
{
  public interface IQuery
  {
    String Read();
    sbyte[] ReadBytes();
    sbyte[] ReadGetNextBytes();
    String ReadNext();
    String DebugString();
    int GetQueryTimeoutMillis();
  }

  public struct QueryFields
  {
    public const String KOid = "Object";
    public const String KSnmpPublicCommunityName = "public";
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
