namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// A diagnostic of the connection to the cloud, run by the connector diagnostics.
    /// </summary>
    public interface IConnectionDiagnostic : IDiagnostic
    {
    }
}
