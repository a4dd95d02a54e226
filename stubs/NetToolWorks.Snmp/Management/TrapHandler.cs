// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a TrapEventArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void TrapHandler(object sender, TrapEventArgs e);
}
