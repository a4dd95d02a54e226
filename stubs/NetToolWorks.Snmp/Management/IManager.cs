// Stand-in for NetToolWorks.Snmp.Management: a synchronous SNMP manager (command generator) for one version.
using System;

namespace NetToolWorks.Snmp.Management
{
    /// <summary>
    /// Sends Get, GetNext and Set requests to agents and returns the answer's variable bindings.
    /// Overloads without a port use 161. Timeouts are in milliseconds.
    /// </summary>
    public interface IManager : IDisposable
    {
        SnmpVariableCollection Get(string host, string oid, int timeout);

        SnmpVariableCollection Get(string host, string[] oids, int timeout);

        SnmpVariableCollection Get(string host, int port, string[] oids, int timeout);

        SnmpVariableCollection GetNext(string host, string oid, int timeout);

        SnmpVariableCollection GetNext(string host, int port, string[] oids, int timeout);

        SnmpVariableCollection Set(string host, SnmpVariableCollection variables, int timeout);
    }
}
