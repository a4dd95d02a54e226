// Stand-in for NetToolWorks.Snmp.Management: handler of the TrapListener event that passes a NotificationUserEventArgs.
namespace NetToolWorks.Snmp.Management
{
    public delegate void NotificationUserHandler(object sender, NotificationUserEventArgs e);
}
