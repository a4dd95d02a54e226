/*
 * Declares asynchronous SNMP reads against one device. Each call takes an address, credentials and
 * a batch of requests, and returns a task that yields one sequence of responses. The scalar
 * overloads progressively add a timeout and then a retry count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp.Composite
{
    public interface ICompositeSnmp
    {
        Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(DeviceAddress device, SnmpCredentials credentials, IEnumerable<SnmpGetRequest> snmpGetRequests);
        Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(DeviceAddress device, SnmpCredentials credentials, IEnumerable<SnmpGetRequest> snmpGetRequests, int timeout);
        Task<IEnumerable<SnmpGetResponse>> GetVariableBindingValuesAsync(DeviceAddress device, SnmpCredentials credentials, IEnumerable<SnmpGetRequest> snmpGetRequests, int timeout, int retryCount);
        /// <summary>
        /// Table reads have only this overload, so callers must always supply both a timeout and a
        /// retry limit.
        /// </summary>
        Task<IEnumerable<SnmpTableGetResponse>> GetTableValuesAsync(DeviceAddress device, SnmpCredentials credentials, IEnumerable<SnmpTableGetRequest> requests, int timeout, int maximumRetries);
    }
}
