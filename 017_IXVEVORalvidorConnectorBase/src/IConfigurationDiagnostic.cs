namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// A diagnostic of the connector's configuration.
    /// </summary>
    public interface IConfigurationDiagnostic : IDiagnostic
    {
    }
}
