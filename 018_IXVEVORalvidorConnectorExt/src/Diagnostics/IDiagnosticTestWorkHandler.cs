namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    using IXVEVO.Ralvidor.Connector.Base;

    /// <summary>
    /// The work handler that runs device diagnostic tests sent by the cloud.
    /// </summary>
    public interface IDiagnosticTestWorkHandler : IWorkHandler
    {
    }
}
