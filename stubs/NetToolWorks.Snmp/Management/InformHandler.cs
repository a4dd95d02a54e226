// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a InformEventArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void InformHandler(object sender, InformEventArgs e);
}
