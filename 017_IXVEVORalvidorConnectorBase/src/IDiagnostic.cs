namespace IXVEVO.Ralvidor.Connector.Base
{
    using Common.Api.Proxy;

    /// <summary>
    /// An internal troubleshooting interface that defines an action
    /// that is to be taken on the Connector to diagnose some issue.
    /// </summary>
    public interface IDiagnostic
    {    
        /// <summary>
        /// Runs Diagnostics.
        /// </summary>
        /// <returns> You get back connection diagnosis results</returns>
        ConnectionDiagnosisResult RunTest();
    }
}
