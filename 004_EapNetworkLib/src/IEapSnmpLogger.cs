/*
 * Declares callback delegates that receive general event info and SNMP event info.
 */
using NetToolWorks.Snmp;

namespace EapNetworkLib
{
    public delegate void EventNotify(EventInfo info);
    public delegate void SnmpEventNotify(SnmpEventInfo info);
}
