using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System.IO;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class ConfigurationFileExistsDiagnostic : IConfigurationDiagnostic
    {
        /// <summary>
        /// Starts as Passed with error Unknown and is only downgraded when the configuration file
        /// is absent.
        /// </summary>
        public ConnectionDiagnosisResult RunTest()
        {
            //Create default result
            var result = new ConnectionDiagnosisResult()
            {
                Item = ConnectionDiagnosisItem.ConfigurationFile,
                Error = ConnectionDiagnosisResultError.Unknown,
                State = ConnectionDiagnosisResultState.Passed
            };

            //Check to see if the config file exists
            var configPath = DirectoryFinder.GetDynamicConfigDirectory(ConfigFile.PrimaryFileName);
            // A missing file does not fail the test; it reports ActionNeeded so setup can still
            // continue.
            if (!File.Exists(configPath))
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file not found.");
                result.Error = ConnectionDiagnosisResultError.ConfigurationFileNotFound;
                result.State = ConnectionDiagnosisResultState.ActionNeeded;
            }

            return result;
        }

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConfigurationFileExistsDiagnostic));
	}

}
