// Stand-in for NetToolWorks.Snmp: base of the concrete PDU classes.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Base of the concrete PDUs.
    /// </summary>
    public abstract class PduBase : CommonPduBase
    {
        protected PduBase(PduType type) : base(type)
        {
        }
    }
}
