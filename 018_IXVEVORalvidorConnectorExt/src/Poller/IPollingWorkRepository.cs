/*
 * Saves a batch of polling instructions, with a flag asking the store to reset existing state.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy.Poller;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IPollingWorkRepository
    {
        Task SaveAsync(IEnumerable<PollingInstruction> pollingInstructions, bool resetState);
    }
}
