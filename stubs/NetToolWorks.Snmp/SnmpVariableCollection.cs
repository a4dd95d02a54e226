// Stand-in for NetToolWorks.Snmp: the ordered variable bindings of a PDU.
using System.Collections.ObjectModel;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Ordered list of variable bindings; the indexer throws ArgumentOutOfRangeException past the end.
    /// </summary>
    public class SnmpVariableCollection : Collection<SnmpVariable>
    {
    }
}
