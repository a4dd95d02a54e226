/*
 * Disposable per-version SNMP client offering one multi-oid get and one get-next step.
 * CompositeSnmpClient checks its VersionType before falling back to v1.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface ISnmpProtocolManager : System.IDisposable
    {
        Task<IEnumerable<ISnmpVariable>> SnmpGetAsync(
            DeviceAddress device, 
            IEnumerable<string> objectIdentifiers, 
            int timeout);
        
        Task<ISnmpVariable> SnmpGetNextAsync(
            DeviceAddress device, 
            string objectIdentifier, 
            int timeout);
        
        SnmpVersion VersionType
        {
            get;
        }
    }
}
