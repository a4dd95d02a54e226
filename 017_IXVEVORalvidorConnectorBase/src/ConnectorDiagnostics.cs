using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Connector diagnostics
    /// </summary>
    public class ConnectorDiagnostics : IConnectorDiagnostics
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConnectorDiagnostics));

        private readonly IEnumerable<IConnectionDiagnostic> connectionDiagnostics;
        private readonly IXmlFileLoader xmlFileLoader;
        private readonly ICloudProxyData cloudProxyData;

        /// <summary>
        /// Builds an instance of the ConnectorDiagnostics
        /// </summary>
        /// <param name="connectionDiagnostics">The connection diagnostics</param>
        /// <param name="xmlFileLoader">The config file loader</param>
        /// <param name="cloudProxyData">Registry data</param>
        public ConnectorDiagnostics(IEnumerable<IConnectionDiagnostic> connectionDiagnostics,
            IXmlFileLoader xmlFileLoader, ICloudProxyData cloudProxyData)
        {
            this.connectionDiagnostics = connectionDiagnostics;
            this.xmlFileLoader = xmlFileLoader;
            this.cloudProxyData = cloudProxyData;
            ConfigFileMaxRetries = 3;
            ConfigFileRetryInterval = 250;
        }

        #region IConnectorDiagnostics members
        /// <summary>
        /// Maximum number of times to retry loading the config file if it is locked.
        /// </summary>
        public int ConfigFileMaxRetries { get; protected set; }

        /// <summary>
        /// The interval time in milliseconds to attempt to load the config file if it is locked.
        /// </summary>
        public int ConfigFileRetryInterval { get; protected set; }

        /// <summary>
        /// Returns the first Failed result straight away. Otherwise it returns the last Warning, or
        /// the first result when no test warned. Returns null when tests is empty.
        /// </summary>
        private static  ConnectionDiagnosisResult RunTests(IEnumerable<IDiagnostic> tests)
        {
            ConnectionDiagnosisResult diagnosisResult = null;
            foreach (IDiagnostic test in tests)
            {
                ConnectionDiagnosisResult r = test.RunTest();

                // Return the first failure.
                if (r.State == ConnectionDiagnosisResultState.Failed)
                {
                    return r;
                }

                // Align to general PROXY cleint behavior - not to overwrite failure value with warning value.
                if (diagnosisResult == null || r.State == ConnectionDiagnosisResultState.Warning)
                {
                    diagnosisResult = r;
                }
            }

            return diagnosisResult;
        }

        /// <summary>
        /// Runs the configuration test.
        /// </summary>
        /// <returns></returns>
        public IList<ConnectionDiagnosisResult> ConfigurationTest()
        {
            Tracer.InfoMsg("ConnectorDiagnostics: entering ConfigurationTest.");
            IList<ConnectionDiagnosisResult> results = new List<ConnectionDiagnosisResult>();
            // A missing config file is only a Warning with NotFound, because the connector can run
            // without it.
            String path = DirectoryFinder.GetDynamicConfigDirectory("IXVEVO.JAMC.Config.xml");
            if(!File.Exists(path))
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file not found.");
                results.Add(new ConnectionDiagnosisResult
                {
                    Item = ConnectionDiagnosisItem.Config,
                    Error = ConnectionDiagnosisResultError.NotFound,
                    State = ConnectionDiagnosisResultState.Warning
                });
                return results;
            }

            XmlDocument doc = new XmlDocument();

            // An IOException usually means the file is locked. With the defaults the load is tried
            // 3 times with 250 ms sleeps in between, so it waits at most about 500 ms. If
            // ConfigFileMaxRetries is 0 the loop never runs and doc stays the empty XmlDocument.
            for (int retryAttempt = 0; retryAttempt < ConfigFileMaxRetries; retryAttempt++)
            {
                try
                {
                    doc = xmlFileLoader.Load(path) as XmlDocument;
                    if(doc == null)
                    {
                        Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - XmlFileLoader returned a null document.");
                        results.Add(new ConnectionDiagnosisResult
                        {
                            Item = ConnectionDiagnosisItem.Config,
                            Error = ConnectionDiagnosisResultError.CantLoad,
                            State = ConnectionDiagnosisResultState.Failed
                        });
                        return results;
                    }
                    //// File access didn't throw an IOException, so we are done and can continue.
                    break;
                }
                catch (IOException ex)
                {
                    // If last retry attempt failed, then notify user that file could not be accessed.
                    if (retryAttempt >= ConfigFileMaxRetries - 1)
                    {
                        Tracer.InfoMsg(string.Format("ConnectorDiagnostics: ConfigurationTest - Config file can not be loaded after {0} retries.", ConfigFileMaxRetries));
                        results.Add(new ConnectionDiagnosisResult
                        {
                            Item = ConnectionDiagnosisItem.Config,
                            Error = ConnectionDiagnosisResultError.CantLoad,
                            State = ConnectionDiagnosisResultState.CantConnect
                        });
                        return results;
                    }
                    Thread.Sleep(ConfigFileRetryInterval);
                }
                catch(XmlException ex)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file can not be loaded.", ex);
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantLoad,
                        State = ConnectionDiagnosisResultState.Failed
                    });
                    return results;
                }
            }

            Dictionary<string, string> values = new Dictionary<string, string>();
            
            XmlElement eConfig = doc.DocumentElement;
            // An empty document has no root element. This path returns an empty list, unlike the
            // other failures, which all return a Config result.
            if (eConfig == null)
            {
                Tracer.WarningMsg("eConfig is null, not able to parse in ConfigurationTest, returning empty list.");
                return new List<ConnectionDiagnosisResult>();
            }

            XmlNodeList propList = eConfig.SelectNodes("property");
            if(propList == null || propList.Count == 0)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file can not be loaded, proplist is null.");
                results.Add(new ConnectionDiagnosisResult
                {
                    Item = ConnectionDiagnosisItem.Config,
                    Error = ConnectionDiagnosisResultError.CantLoad,
                    State = ConnectionDiagnosisResultState.Failed
                });
                return results;
            }
            // Each property must hold exactly one type node and one value node. Missing nodes are
            // Failed, while extra nodes or a repeated name are only Warnings. Validation stops at
            // the first problem found.
            foreach(XmlElement eProp in propList)
            {
                string key = eProp.GetAttribute("name");
                XmlNodeList tlist = eProp.SelectNodes("type");
                XmlNodeList vlist = eProp.SelectNodes("value");
                if (tlist == null || tlist.Count == 0)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file can not be loaded, property " + key + " is missing type node.");
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantParse,
                        State = ConnectionDiagnosisResultState.Failed
                    });
                    return results;
                }
                if (vlist == null || vlist.Count == 0)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file can not be loaded, property " + key + " is missing value node.");
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantParse,
                        State = ConnectionDiagnosisResultState.Failed
                    });
                    return results;
                }
                if (tlist.Count != 1)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file has an invalid node - " + key);
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file has an invalid node - " + key + " it has zero or more than one type nodes");
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantParse,
                        State = ConnectionDiagnosisResultState.Warning
                    });
                    return results;
                }
                if (vlist.Count != 1)
                {
                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file has an invalid node - " + key + " it has zero or more than one value nodes");
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantParse,
                        State = ConnectionDiagnosisResultState.Warning
                    });
                    return results;
                }
                // The first occurrence of a name is stored. A repeat overwrites the value and then
                // stops validation with a Warning.
                if (!values.ContainsKey(key))
                {
                    values.Add(key, vlist[0].InnerText);
                }
                else
                {
                    values[key] = vlist[0].InnerText;

                    Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file has a duplicate entry - " + key);
                    results.Add(new ConnectionDiagnosisResult
                    {
                        Item = ConnectionDiagnosisItem.Config,
                        Error = ConnectionDiagnosisResultError.CantParse,
                        State = ConnectionDiagnosisResultState.Warning
                    });
                    return results;
                }
            }

            // Results is empty only when every property passed, because every problem returns
            // early.
            if (results.Count == 0)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: ConfigurationTest - Config file check successful");
                results.Add(new ConnectionDiagnosisResult
                {
                    Item = ConnectionDiagnosisItem.Config,
                    Error = ConnectionDiagnosisResultError.None,
                    State = ConnectionDiagnosisResultState.Passed
                });
            }

            Tracer.InfoMsg("ConnectorDiagnostics: exiting ConfigurationTest.");
            return results;
        }

        /// <summary>
        /// Runs the connection test.
        /// </summary>
        /// <returns></returns>
        public IList<ConnectionDiagnosisResult> ConnectionTest()
        {
            // Run the tests and return the first failure or warning.

            List<ConnectionDiagnosisResult> results = new List<ConnectionDiagnosisResult>();
            // The list always holds exactly one entry, and that entry is null if there are no
            // connection diagnostics.
            results.Add(RunTests(connectionDiagnostics));
            return results;
        }

        /// <summary>
        /// Registrations the test.
        /// </summary>
        /// <returns></returns>
        public IList<ConnectionDiagnosisResult> RegistrationTest()
        {
            Tracer.InfoMsg("ConnectorDiagnostics: entering RegistrationTest.");
            IList<ConnectionDiagnosisResult> results = new List<ConnectionDiagnosisResult>();
            if (cloudProxyData.IsRegistered)
            {
                Tracer.InfoMsg("ConnectorDiagnostics: RegistrationTest - IsRegistered is true");
                results.Add(new ConnectionDiagnosisResult
                {
                    Item = ConnectionDiagnosisItem.Enroll,
                    Error = ConnectionDiagnosisResultError.None,
                    State = ConnectionDiagnosisResultState.Passed
                });
            }
            else
            {
                Tracer.InfoMsg("ConnectorDiagnostics: RegistrationTest - IsRegistered is false");
                results.Add(new ConnectionDiagnosisResult
                {
                    Item = ConnectionDiagnosisItem.Enroll,
                    Error = ConnectionDiagnosisResultError.EnrollNeeded,
                    State = ConnectionDiagnosisResultState.Failed
                });
            }
            Tracer.InfoMsg("ConnectorDiagnostics: exiting RegistrationTest.");
            return results;
        }
        #endregion
    }
}
