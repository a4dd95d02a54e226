// Stand-in for NetToolWorks.Snmp: PDU kinds, valued by their BER context tags.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The SNMP PDU types.
    /// </summary>
    public enum PduType
    {
        Get = 0xA0,
        GetNext = 0xA1,
        Response = 0xA2,
        Set = 0xA3,
        Trap = 0xA4,
        GetBulk = 0xA5,
        Inform = 0xA6,
        V2Trap = 0xA7,
        Report = 0xA8
    }
}
