// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a TrapListenerNetworkErrorArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void TrapListenerNetworkErrorHandler(object sender, TrapListenerNetworkErrorArgs e);
}
