/*
 * Runs a diagnostic request with its correlation data and returns the test response
 * asynchronously.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public interface IDiagnosticTestWorkExecutor
    {
        Task<DiagnosticTestResponse> DiagnosticTestAsync(IDictionary<string, string> correlationData, DiagnosticRequest request);
    }
}
