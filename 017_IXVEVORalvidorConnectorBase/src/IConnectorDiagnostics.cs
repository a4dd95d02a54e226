namespace IXVEVO.Ralvidor.Connector.Base
{
    using System.Collections.Generic;
    using Common.Api.Proxy;

    /// <summary>
    /// Defines a set of diagnostics (troubleshooting) steps that can be executed on a
    /// Connector. Should be implemented by the Connector.
    /// </summary>
    public interface IConnectorDiagnostics
    {
        /// <summary>
        /// Gets the connector to run the configuration tests against.
        /// </summary>
        /// <returns>returns the list of diagnosis results</returns>
        IList<ConnectionDiagnosisResult> ConfigurationTest();

        /// <summary>
        /// Gets the connector to run the connection tests against.
        /// </summary>
        /// <returns>returns the list of diagnosis results</returns>
        IList<ConnectionDiagnosisResult> ConnectionTest();

        /// <summary>
        /// Gets the connector to run the registration tests against.
        /// </summary>
        /// <returns>returns the list of diagnosis results</returns>
        IList<ConnectionDiagnosisResult> RegistrationTest();
    }
}
