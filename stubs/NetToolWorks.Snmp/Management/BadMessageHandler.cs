// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a BadMessageEventArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void BadMessageHandler(object sender, BadMessageEventArgs e);
}
