/*
 * Declares disposable asynchronous SNMP get and get-next calls to a device, each bounded by a
 * timeout and returning NetToolWorks variable collections.
 */
using System;
using System.Threading.Tasks;
using NetToolWorks.Snmp;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    internal interface ISnmpUdpManager : IDisposable
    {
        Task<SnmpVariableCollection> GetAsync(DeviceAddress device, string oid, int timeout);
        Task<SnmpVariableCollection> GetAsync(DeviceAddress device, string[] oids, int timeout);
        Task<SnmpVariableCollection> GetNextAsync(DeviceAddress device, string oid, int timeout);
    }
}
