// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a NotificationEventArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void NotificationHandler(object sender, NotificationEventArgs e);
}
