/*
 * Manages solution packages on a device through its package-management web service as one pipeline
 * step. Execute picks a handler by the Operand string, and each handler reads its inputs from
 * Pipeline.Parameters, calls the device through XmlRest, and returns its outcome through
 * stepResult while recording result codes and details on the pipeline. Handlers that take a
 * package first run Extract, which unzips the Base64 cpkStream and fills instance fields that
 * later calls in the same handler read. Install and uninstall follow the Location header of a POST
 * and poll its state every ten seconds. Several handlers set portOverride to 443 and remove it in
 * a finally block.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Xml;
    using EapNetworkLib;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using MelteRo.Pipes;
    using EapXmlRepository;
    using log4net;
    using McoTranslation.Message;
    using ThreadManager = MelteRo.Pipes.ThreadManager;

    /// <summary>
    /// Implements a custom pipeline step that handles SmartUX operations.
    /// </summary>
    internal class PipelineStepSmartUX : PipelineStep
    {
        /// <summary>
        /// The XML REST facade set explicitly for this step.
        /// </summary>
        private INetworkManagerXmlRest xmlRest;

        /// <summary>
        /// The web client factory set explicitly for this step.
        /// </summary>
        private IEapWebClientFactory webClientFactory;

        /// <summary>
        /// Gets or sets the XML REST facade around the pipeline's network connection.
        /// </summary>
        internal INetworkManagerXmlRest XmlRest { private get { return this.xmlRest ?? this.NetworkManager; } set { this.xmlRest = value; } }

        /// <summary>
        /// The type of the connector file 
        /// </summary>
        internal const string ConnectorType = "ConnectorType";

        /// <summary>
        /// The operand action for PacMan availability check.
        /// </summary>
        internal const string IsPacManAvailable = "IsPacManAvailable";

        /// <summary>
        /// The operand action to upload and install a solution
        /// </summary>
        internal const string InstallSolution = "InstallSolution";

        /// <summary>
        /// Parameters needed for Installation of a connector via OxPd way.
        /// </summary>
        internal const string ParamsForOxPdInstall = "ParamsForOXPdInstall";

        /// <summary>
        /// The operand action to retrieve a list of installed solutions with PacMan.
        /// </summary>
        internal const string SolutionsList = "SolutionsList";

        /// <summary>
        /// The operand action to retrieve a list of installed solutions with Oxpd.
        /// </summary>
        internal const string SolutionsListOxpd = "SolutionsListOxpd";

        /// <summary>
        /// The operand action to retrieve the configuration of the solution.
        /// </summary>
        internal const string SolutionConfig = "SolutionConfig";

        /// <summary>
        /// The operand action to retrieve the configuration of the solution via OxPd.
        /// </summary>
        internal const string SolutionConfigOxPd = "SolutionConfigOXPd";

        /// <summary>
        /// The operand action to update the configuration of the solution.
        /// </summary>
        internal const string SetSolutionConfig = "SetSolutionConfig";

        /// <summary>
        /// The operand action to update the configuration of the solution via OxPd.
        /// </summary>
        internal const string SetSolutionConfigOxPd = "SetSolutionConfigOXPd";

        /// <summary>
        /// The operand action to retrieve all the Solution UUIDs installed with PacMan.
        /// </summary>
        internal const string ListSolutionIdentifiers = "ListSolutionIdentifiers";

        /// <summary>
        /// The operand action to retrieve all the Solution UUIDs installed with OxPd.
        /// </summary>
        internal const string ListSolutionIdentifiersOxPd = "ListSolutionIdentifiersOXPd";

        /// <summary>
        /// The operand action to delete a solution installed on the printer.
        /// </summary>
        internal const string DeleteSolution = "DeleteSolution";

        /// <summary>
        /// The operand action to install a solution via the Kick and Pull install approach.
        /// </summary>
        internal const string InstallSolutionKickPull = "InstallSolutionKickPull";

        /// <summary>
        /// The operand action to retrieve the state of a solution being installed via the Kick and Pull install approach.
        /// </summary>
        internal const string InstallSolutionKickPullState = "InstallSolutionKickPullState";

        /// <summary>
        /// The operand action to retrieve the install status of a solution being installed via the Kick and Pull install approach.
        /// </summary>
        internal const string InstallSolutionKickPullInstallStatus = "InstallSolutionKickPullInstallStatus";

        /// <summary>
        /// The operand action to retrieve the logs of installed solutions with PacMan.
        /// </summary>
        internal const string SolutionLogs = "SolutionLogs";

        /// <summary>
        /// The operand action to retrieve the configurations of installed solutions with PacMan.
        /// </summary>
        internal const string RetrieveSolutionsConfigs = "RetrieveSolutionsConfigs";

        /// <summary>
        /// The parameter key that contains the Base64 encoded HPK stream.
        /// </summary>
        internal const string Cpkstream = "cpkStream";

        /// <summary>
        /// The input parameters 
        /// </summary>
        internal const string Solutionconfig = "solutionConfig";
        /// <summary>
        /// The input parameter for key appId
        /// </summary>
        internal const string Appid = "appID";

        /// <summary>
        /// The parameter key in the hpk file that contains the <hpk><uuid></uuid></hpk> parameter.
        /// </summary>
        internal const string Uuid = "/hpk/uuid";

        /// <summary>
        /// The parameter key in the hpk file that contains the <hpk><platformType>LinkForWeb</platformType></hpk> parameter.
        /// </summary>
        internal const string PlatformType = "/hpk/platformType";

        /// <summary>
        /// The parameter key in the hpk file that contains the <hpk><installFile>abc.zip</installFile></hpk> parameter.
        /// </summary>
        internal const string InstallFile = "/hpk/installFile";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <LocalizedString><code>en-US</code></LocalizedString> parameter.
        /// </summary>
        internal const string titleLoc = "/FleetTopLevelButtonRecord/title/LocalizedString";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <LocalizedString><code>en-US</code></LocalizedString> parameter.
        /// </summary>
        internal const string locCode = "/LocalizedString/code";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <LocalizedString><value>en-US</value></LocalizedString> parameter.
        /// </summary>
        internal const string locValue = "/LocalizedString/value";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <description></<description>> parameter.
        /// </summary>
        internal const string descriptionLoc = "/FleetTopLevelButtonRecord/description/LocalizedString";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <requestedPosition></lrequestedPosition> parameter.
        /// </summary>
        internal const string requestedPosition = "/FleetTopLevelButtonRecord/requestedPosition";

        /// <summary>
        /// The parameter key in the install.xml file that contains the <initialPostQueryFormatString></initialPostQueryFormatString> parameter.
        /// </summary>
        internal const string initialPostQueryFormatString = "/FleetTopLevelButtonRecord/browserTarget/initialPostQueryFormatString";

        /// <summary>
        /// The parameter key in the hpk file that contains the <uri></uri> parameter.
        /// </summary>
        internal const string uri = "/FleetTopLevelButtonRecord/browserTarget/webApplication/uri";

        /// <summary>
        /// The parameter key in the hpk file that contains the <webApplication></webApplication> parameter.
        /// </summary>
        internal const string binding = "/FleetTopLevelButtonRecord/browserTarget/webApplication/binding";

        /// <summary>
        /// The parameter key in the hpk file that contains the <username></username> parameter.
        /// </summary>
        internal const string userName = "/FleetTopLevelButtonRecord/browserTarget/webApplication/networkCredentials/userName";

        /// <summary>
        /// The parameter key in the hpk file that contains the <webApplicationPassword></webApplicationPassword> parameter.
        /// </summary>
        internal const string pwd = "/FleetTopLevelButtonRecord/browserTarget/webApplication/networkCredentials/password";

        /// <summary>
        /// The parameter key in the hpk file that contains the <iconStream></iconStream> parameter.
        /// </summary>
        internal const string iconStream = "/FleetTopLevelButtonRecord/lookAndFeelSpecificIcons/lookAndFeelSpecificIcon[1]/icon";
        /// <summary>
        /// XPath into the XML passed in as the previous step's result, applied after namespaces are
        /// removed so the unqualified names can match. Each matched record is one installed OXPd
        /// solution, read by both GetSolutionListOxpd and GetSolutionUuidsOxPd.
        /// </summary>
        internal const string topLevelButton = "Body/GetTopLevelButtonRecordsResponse/GetTopLevelButtonRecordsResult/TopLevelButtonRecord";
        /// <summary>
        /// Maps a locale code to title text. Extract fills it from the install file and only adds
        /// or overwrites keys, so entries stay for the life of the instance.
        /// GetParamsForOxPdInstall turns each pair into a Locale/Text object.
        /// </summary>
        private readonly Dictionary<string, string> TitleLoc = new Dictionary<string, string>();
        /// <summary>
        /// Maps a locale code to description text. Extract fills it the same way as TitleLoc, and
        /// GetParamsForOxPdInstall emits it as the localizedApplicationDescriptions JSON parameter.
        /// </summary>
        private readonly Dictionary<string, string> DescriptionLoc = new Dictionary<string, string>();
        /// <summary>
        /// Variable to store UUID from HPK file.
        /// </summary>
        private string UUID { get; set; }

        /// <summary>
        /// Variable to store ConnectorName from HPK file.
        /// </summary>
        private string ConnectorName { get; set; }

        /// <summary>
        /// Variable to store RequestedPosition from install.xml file.
        /// </summary>
        private string RequestedPosition { get; set; }

        /// <summary>
        /// Variable to store InitialPostQueryString from hpk file.
        /// </summary>
        private string InitialPostQueryString { get; set; }

        /// <summary>
        /// Variable to store IconStream from hpk file.
        /// </summary>
        private string IconStream { get; set; }

        /// <summary>
        /// Variable to store Binding from hpk file.
        /// </summary>
        private string Binding { get; set; }

        /// <summary>
        /// Variable to store Uri from hpk file.
        /// </summary>
        private string Uri { get; set; }

        /// <summary>
        /// Variable to store Username from hpk file.
        /// </summary>
        private string Username { get; set; }

        /// <summary>
        /// Variable to store Password from hpk file.
        /// </summary>
        private string Password { get; set; }



        /// <summary>
        /// The web client factory that provides the clients used to talk to the device.
        /// </summary>
        internal IEapWebClientFactory WebClientFactory { private get { return this.webClientFactory ?? new EapWebClientFactory(); } set { this.webClientFactory = value; } }

        /// <summary>
        /// Background dispatcher task method.
        /// </summary>
        /// <returns>true if the line-item executes; false if something unexpected happened.</returns>
        protected override bool Execute(out object stepResult)
        {
            Log.Debug("Started executing PipelineStepSmartUX");
            string lastStepResult = string.Empty;
            // LastResult is the output of the previous step. It is handed as text to the two OXPd
            // handlers, which parse it as XML, and to UpdateUsingConfig. A missing result becomes
            // an empty string rather than null.
            if (this.Pipeline.LastResult != null)
            {
                lastStepResult = this.Pipeline.LastResult.ToString();
            }

            // An operand that matches no case leaves stepResult empty and returns false, and no
            // result code or detail is recorded for it.
            stepResult = string.Empty;
            bool operationSuccess = false;

            switch (this.Operand)
            {
                case ConnectorType:
                    // The connector type check reports OXPd as true and everything else as false
                    // in stepResult. The return value separates a readable package from invalid
                    // input.
                    operationSuccess = this.CheckOxpdConnectorType(out stepResult);
                    break;
                case IsPacManAvailable:
                    operationSuccess = this.CheckPacManAvailability(out stepResult);
                    break;
                case PipelineStepSmartUX.ParamsForOxPdInstall:
                    operationSuccess = this.GetParamsForOxPdInstall(out stepResult);
                    break;
                case PipelineStepSmartUX.SolutionsList:
                    // The PacMan listing comes from the device's package list merged with the
                    // licenses in the DeviceLicense parameter. The OXPd listing instead parses the
                    // XML from the previous step.
                    operationSuccess = this.GetSolutionList(out stepResult);
                    break;
                case PipelineStepSmartUX.SolutionsListOxpd:
                    operationSuccess = this.GetSolutionListOxpd(lastStepResult, out stepResult);
                    break;
                case PipelineStepSmartUX.InstallSolution:
                    operationSuccess = this.InstallExternalSolution(out stepResult);
                    break;
                case PipelineStepSmartUX.DeleteSolution:
                    operationSuccess = this.UninstallSolution(out stepResult);
                    break;
                case PipelineStepSmartUX.SolutionConfig:
                    operationSuccess = this.GetSolutionConfig(out stepResult);
                    break;
                // RetrieveSolutionsConfigs shares GetSolutionConfig with SolutionConfig. That
                // method checks Operand itself to decide whether the UUID parameter holds a JSON
                // list or a single id.
                case PipelineStepSmartUX.RetrieveSolutionsConfigs:
                    operationSuccess = this.GetSolutionConfig(out stepResult);
                    break;
                case PipelineStepSmartUX.SetSolutionConfig:
                    // Only the PacMan route is wired here. UpdateUsingConfig throws
                    // EapItemNotSupportedException for any other type string.
                    operationSuccess = this.UpdateUsingConfig("PacMan", lastStepResult, out stepResult);
                    break;
                case PipelineStepSmartUX.ListSolutionIdentifiers:
                    operationSuccess = this.GetSolutionUuiDs(out stepResult);
                    break;
                case PipelineStepSmartUX.ListSolutionIdentifiersOxPd:
                    operationSuccess = this.GetSolutionUuidsOxPd(lastStepResult, out stepResult);
                    break;
                // The three kick-and-pull operands are separate requests. InstallSolutionKickPull
                // returns a queueId, InstallSolutionKickPullState reads a queueId parameter, and
                // InstallSolutionKickPullInstallStatus reads a UUID and an optional version.
                case PipelineStepSmartUX.InstallSolutionKickPull:
                    operationSuccess = this.InstallSolutionForJALinkApp(out stepResult);
                    break;
                case PipelineStepSmartUX.InstallSolutionKickPullState:
                    operationSuccess = this.GetInstallSolutionKickPullState(out stepResult);
                    break;
                case PipelineStepSmartUX.InstallSolutionKickPullInstallStatus:
                    operationSuccess = this.GetInstallSolutionKickPullInstallStatus(out stepResult);
                    break;
                case PipelineStepSmartUX.SolutionLogs:
                    operationSuccess = this.GetSolutionLogs(out stepResult);
                    break;
            }
            // The flag only says whether the handler succeeded. Any failure code and detail have
            // already been written to the pipeline by the handler itself.
            return operationSuccess;
        }

        /// <summary>
        /// Checks the Connector type property.
        /// </summary>
        /// <returns>ConnectorType.</returns>
        private bool CheckOxpdConnectorType(out object stepResult)
        {
            Log.Debug("Begin CheckConnectorType");
            // stepResult stays false unless the package proves to be OXPd. An Android package
            // therefore returns true with stepResult false, while a missing stream or an
            // undetermined type returns false.
            stepResult = false;
            object cpkBase64Stream;
            // TryGetValue leaves cpkBase64Stream null when the key is absent, and that is the only
            // input check. An empty string passes it and then fails later in Extract.
            this.Pipeline.Parameters.TryGetValue(Cpkstream, out cpkBase64Stream);
            if (cpkBase64Stream == null)
            {
                stepResult = "Base64 HPK stream not supplied";
                Log.Warn("Base64 HPK stream not supplied. Exiting operation.");
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                this.AddResultDetails(stepResult.ToString());
                return false;
            }
            // Convert.FromBase64String throws FormatException on text that is not valid Base64.
            // Nothing in this method or in Execute catches it, so it propagates out of the step.
            byte[] cpkstreambyte = Convert.FromBase64String(cpkBase64Stream.ToString());
            ConnectrType connectorTypeEnum = ConnectrType.NotDetermined;
            // Extract also fills UUID, ConnectorName and, for OXPd, the localized and web fields
            // as a side effect, even though only the type is used here.
            bool success = this.Extract(cpkstreambyte, out connectorTypeEnum);
            Log.Info($"Connector Type of the hpk file : {connectorTypeEnum}");
            // Two cases end here: an extraction that threw, and a platformType other than
            // linkforweb or linkfordevice. Extract returns false for both.
            if (!success || connectorTypeEnum == ConnectrType.NotDetermined)
            {
                stepResult = "Not a valid connector file";
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                this.AddResultDetails(stepResult.ToString());
                return false;
            }
            if (connectorTypeEnum == ConnectrType.OXPd)
            {
                stepResult = true;
            }

            return true;
        }

        // Check if PacMan service is available on device

        /// <summary>
        /// Checks if PacMan service is available on Device
        /// </summary>
        /// <param name="stepResult">String object representing the PackMan is available or not.</param>
        private bool CheckPacManAvailability(out object stepResult)
        {
            // The device address is used only in the log line below.
            string deviceIp = this.Pipeline.Access.Address;

            stepResult = false;
            // These are the installer states, in lower case, that count as available. The device
            // value is lower-cased before the comparison, so insIdle and INSBUSY both match, while
            // any other state gives false.
            string[] installerState = { "insidle", "insbusy" };
            string methodName = "CheckPacManAvailability";
            try
            {
                // portOverride is set to 443 only for the duration of this call. The finally block
                // removes it whatever the outcome, so it does not carry into later steps.
                this.Pipeline.Parameters.Add("portOverride", 443);
                EapHttpResponseMessage<string> apiResponse = this.XmlRest.GetRawData(this.Pipeline, "/hp/device/webservices/ext/pkgmgt/installer");
                // An empty body leaves stepResult false, but the method still returns true. An
                // absent answer is reported as not available rather than as a step failure.
                if (string.IsNullOrEmpty(apiResponse.Content))
                {
                    Log.Debug($"Failed getting response from PackMan url '/hp/device/webservices/ext/pkgmgt/installer'");
                }
                else
                {
                    Log.Debug($"Response from device on Packman service url[GET] {apiResponse}");
                    // The indexer returns null when the state property is missing, so ToString
                    // throws NullReferenceException. The general catch records that exception and
                    // rethrows it.
                    string state = JObject.Parse(apiResponse.Content)["state"].ToString().ToLowerInvariant();
                    stepResult = installerState.Contains(state);

                    Log.Debug($"Is PackMan Service available on device {deviceIp} : {stepResult}");
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                // Authorization failures are recorded and rethrown, so they leave Execute as
                // exceptions instead of a false result.
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException)
            {
                // A not-found answer means the package service is absent. stepResult stays false,
                // a result detail is added, and the step still returns true.
                Log.Info("The resource '/hp/device/webservices/ext/pkgmgt/installer' is not present, so it is not a PacMan device.");
                this.AddResultDetails("PacMan service is not available");
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }
            finally
            {
                this.Pipeline.Parameters.Remove("portOverride");
            }

            // This line is reached on success, on an empty body and on not-found alike. Only the
            // rethrown exceptions prevent a true return.
            return true;
        }

        // extractions params
        /// <summary>
        /// Retrieves parameter values for installing via OXPD.
        /// </summary>
        /// <param name="stepResult">The parameters for install oxpd.</param>
        /// <returns>The success/failure.</returns>
        private bool GetParamsForOxPdInstall(out object stepResult)
        {
            Log.Debug("Begin extracting parameters for OXPD way");
            // The outputs go into the pipeline parameters for later steps. stepResult only carries
            // a status or error string.
            stepResult = null;
            // Each list entry is a two-key dictionary, so the serialized titles look like
            // [{"Locale":"en-US","Text":"Scan"}].
            List<Dictionary<string, string>> titleLocList = new List<Dictionary<string, string>>();
            List<Dictionary<string, string>> descriptionLocList = new List<Dictionary<string, string>>();

            object cpkBase64Stream;
            this.Pipeline.Parameters.TryGetValue(Cpkstream, out cpkBase64Stream);
            if (cpkBase64Stream == null)
            {
                stepResult = "Base64 HPK stream not supplied.";
                Log.Error("Base64 HPK stream not supplied. Exiting operation.");
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                this.AddResultDetails(stepResult.ToString());
                return false;
            }
            // Decoding is not guarded here either, so invalid Base64 throws FormatException out of
            // the step.
            byte[] cpkstreambyte = Convert.FromBase64String(cpkBase64Stream.ToString());
            ConnectrType connectorTypeEnum = ConnectrType.NotDetermined;
            // A failed extraction is reported as an invalid connector file, so no parameters are
            // passed on.
            if (!this.Extract(cpkstreambyte, out connectorTypeEnum))
            {
                stepResult = "Not a valid connector file";
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                this.AddResultDetails(stepResult.ToString());
                return false;
            }
            // Extract never clears TitleLoc, so it can still hold locales from an earlier
            // extraction on this instance. Every entry present is emitted.
            foreach (KeyValuePair<string, string> pair in this.TitleLoc)
            {
                titleLocList.Add(new Dictionary<string, string>
                                     {
                                         { "Locale", pair.Key },
                                         { "Text", pair.Value }
                                     });
            }

            foreach (KeyValuePair<string, string> pair in this.DescriptionLoc)
            {
                descriptionLocList.Add(new Dictionary<string, string> { { "Locale", pair.Key }, { "Text", pair.Value } });
            }
           
            // Each value goes in through its own AddParameters call. appId is the package UUID
            // from hpk.xml, and the rest come from the install file named there. UninstallSolution
            // and GetSolutionLogs fall back to this appId key when appID is absent.
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "appId", this.UUID } });
            // Titles and descriptions are stored as JSON strings, not as objects, so a consumer
            // must parse them again.
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "localizedApplicationTitles", JsonConvert.SerializeObject(titleLocList) } });
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "localizedApplicationDescriptions", JsonConvert.SerializeObject(descriptionLocList) } });
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "requestedPosition", this.RequestedPosition } });
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "initialPostQueryFormatString", this.InitialPostQueryString } });
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "webBinding", this.Binding } });
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "webUri", this.Uri } });
            // IconStream is the text of the icon element of the first lookAndFeelSpecificIcon. It
            // is passed on unchanged.
            this.Pipeline.AddParameters(new Dictionary<string, object> { { "iconStream", this.IconStream } });
           
            stepResult = "success";
            Log.Debug("Successfully extracted parameters for OXPdInstall");
            return true;
        }
    

        /// <summary>
        /// Installs the solution.
        /// </summary>
        /// <param name="stepResult">Step result.</param>
        /// <returns> a boolean value </returns>
        public bool InstallExternalSolution(out object stepResult)
        {
          
            // The flag is returned on every path. It is false on the early invalid-input returns
            // and after a recorded not-found or network exception; otherwise it is the result of
            // the install.
            bool operationSuccess = false;
            string methodName = "InstallExternalSolution";

            Log.Debug("Begin InstallSolution in Packman way");

            try
            {
                // portOverride is set before any input check. The early returns inside the try
                // still pass through the finally block that removes it.
                this.Pipeline.Parameters.Add("portOverride", 443);
                object cpkStream;
                this.Pipeline.Parameters.TryGetValue(Cpkstream, out cpkStream);
                if (cpkStream == null)
                {
                    stepResult = "Base64 HPK stream not supplied.";
                    Log.Error("Base64 HPK stream not supplied. Exiting operation.");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());
                    return operationSuccess;
                }

                byte[] cpkstreambyte = Convert.FromBase64String(cpkStream.ToString());
                // UUID and ConnectorName are read from this package before
                // InstallWithPacManInstaller uses them.
                ConnectrType connectorTypeEnum;
                // Clearing both fields first makes the emptiness test below reflect this package
                // only, rather than values left by an earlier call on the same instance.
                this.UUID = null;
                this.ConnectorName = null;
                // The return value is not consulted; only the two fields decide. A package whose
                // platform type is neither web nor device still proceeds when hpk.xml names both a
                // UUID and an install file.
                this.Extract(cpkstreambyte, out connectorTypeEnum);
                if (string.IsNullOrEmpty(this.UUID) || string.IsNullOrEmpty(this.ConnectorName))
                {
                    stepResult = "Not a valid connector file";
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());
                    return operationSuccess;
                }

                // The whole package is uploaded, not just the install file. ConnectorName, which
                // is the installFile value from hpk.xml, becomes the multipart file name.
                operationSuccess = this.InstallWithPacManInstaller(cpkstreambyte);
                if (operationSuccess)
                {
                    // On success the package UUID becomes both the step result and the config item
                    // value, so later steps can find the installed solution.
                    stepResult = this.UUID;
                    this.Pipeline.ConfigItemRequest.Value = this.UUID;
                    Log.Debug("InstallWithPacManInstaller is successfull for UUID: " + this.UUID);
                }
                else
                {
                    // InstallWithPacManInstaller has already set the pipeline result code and
                    // added the raw status as a detail for this case.
                    stepResult = "There was a failure installing the Connector.";
                    Log.Error(stepResult.ToString());
                }

                return operationSuccess;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                // Not-found and network errors are recorded without a rethrow. The method then
                // falls through to return false with an empty stepResult.
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (EapNetworkException ex)
            {
                this.AddingNetworkException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }
            finally
            {
                this.Pipeline.Parameters.Remove("portOverride");
            }

            stepResult = string.Empty;
            return operationSuccess;
        }

        /// <summary>
        /// Read the Install.xml file for UUID.
        /// </summary>
        /// <param name="cpkBytes">The cpkbytes.</param>
        /// <param name="connectorType">Connector Type.</param>
        /// <returns>Boolean - the value indicating the UUID identified.</returns>
        private bool Extract(byte[] cpkBytes, out ConnectrType connectorType)
        {
            Log.Debug("Begin extraction of byte cpkBytes");
            // Maps the file name of every .xml entry in the zip, without its folder, to the
            // entry's text. Entries with other extensions are skipped.
            Dictionary<string, string> fileContentsDictionary = new Dictionary<string, string>();
            bool returnVal = false;
            // An exception after the platform switch below leaves connectorType already set while
            // the method returns false, so the return value must be checked as well as the type.
            connectorType = ConnectrType.NotDetermined;
            try
            {
                // The MemoryStream wraps the given array. leaveOpen true on the archive leaves
                // disposal of the stream to the outer using block.
                using (Stream stream = new MemoryStream(cpkBytes))
                {
                    using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            if (!entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            using (var sr = new StreamReader(entry.Open()))
                            {
                                // Only the last path segment is kept, so hpk.xml is found at any
                                // depth; for example, pkg/meta/hpk.xml is stored under hpk.xml.
                                // Two .xml entries with the same file name in different folders
                                // make Dictionary.Add throw, and the outer catch then returns
                                // false.
                                string entryKeyName = entry.FullName.Contains("/") ? entry.FullName.Split('/').Last() : entry.FullName;
                                fileContentsDictionary.Add(entryKeyName, sr.ReadToEnd());
                            }
                        }
                    }
                }

                // A package without hpk.xml throws KeyNotFoundException here, which the outer
                // catch records and turns into a false return.
                string hpkXml = XpathDataExtractor.RemoveAllNamespaces(fileContentsDictionary["hpk.xml"].ToString());
                this.UUID = XpathDataExtractor.GetXpathValue(hpkXml, Uuid);
                string installfilelocation = XpathDataExtractor.GetXpathValue(hpkXml, InstallFile);
                // ConnectorName is the installFile value exactly as written. For OXPd it is also
                // the key looked up below, so it must equal the bare file name of an .xml entry. A
                // value with a folder or another extension throws KeyNotFoundException.
                this.ConnectorName = installfilelocation;
                string platformType = XpathDataExtractor.GetXpathValue(hpkXml, PlatformType);
                string locCodeValue = string.Empty;
                // Matching is case-insensitive through ToLower, so LinkForWeb and linkforweb both
                // give OXPd.
                switch (platformType.ToLower())
                {
                    case "linkforweb":
                        connectorType = ConnectrType.OXPd;
                        break;
                    case "linkfordevice":
                        connectorType = ConnectrType.Android;
                        break;
                    default: connectorType = ConnectrType.NotDetermined;
                        break;
                }
                // ConnectrType.Android stops here with true. The install file is not read, and the
                // OXPd fields keep whatever values they already had.
                if (connectorType == ConnectrType.Android)
                {
                    return true;
                }
                if (connectorType == ConnectrType.OXPd)
                {
                    string installXml = XpathDataExtractor.RemoveAllNamespaces(fileContentsDictionary[installfilelocation]);
                    // Each matched LocalizedString node is read on its own through OuterXml, so
                    // the locCode and locValue paths are resolved against a document whose root is
                    // that LocalizedString.
                    XmlNodeList titleLocNodes = XpathDataExtractor.GetXmlNodeList(installXml, titleLoc);
                    foreach (XmlNode node in titleLocNodes)
                    {
                        // A failure on one node is logged at Info level and skipped, so one bad
                        // title entry does not abort the extraction.
                        try
                        {
                            string titlelocValues = node.OuterXml;
                            locCodeValue = XpathDataExtractor.GetXpathValue(titlelocValues, locCode);
                            string locValueValue = XpathDataExtractor.GetXpathValue(titlelocValues, locValue);

                            // When the same locale appears twice, the later text wins.
                            if (
                                this.TitleLoc.ContainsKey(locCodeValue))
                            {
                                this.TitleLoc[locCodeValue] = locValueValue;
                            }
                            else
                            {
                                this.TitleLoc.Add(
                                    locCodeValue,
                                    locValueValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info($"The details of the error occured for Extract method for node: {node}{ex}");
                        }
                    }

                    XmlNodeList descriptionLocNodes = XpathDataExtractor.GetXmlNodeList(installXml, descriptionLoc);

                    // Descriptions are read the same way as titles, one LocalizedString at a time,
                    // and per-node failures are logged and skipped.
                    foreach (XmlNode node in descriptionLocNodes)
                    {
                        try
                        {
                            string dscriptionLocValues = node.OuterXml;
                            locCodeValue = XpathDataExtractor.GetXpathValue(dscriptionLocValues, locCode);
                            string descriptionValue = XpathDataExtractor.GetXpathValue(dscriptionLocValues, locValue);

                            if (
                                this.TitleLoc.ContainsKey(locCodeValue))
                            {
                                this.DescriptionLoc[locCodeValue] = descriptionValue;
                            }
                            else
                            {
                                this.DescriptionLoc.Add(
                                    locCodeValue,
                                    descriptionValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Info($"The details of the error occured for Extract method for node: {node}, {ex}");
                        }
                    }

                    // The web and layout settings are read from the whole install document and
                    // kept in fields for GetParamsForOxPdInstall.
                    this.RequestedPosition = XpathDataExtractor.GetXpathValue(installXml, requestedPosition);
                    this.InitialPostQueryString = XpathDataExtractor.GetXpathValue(installXml, initialPostQueryFormatString);
                    this.IconStream = XpathDataExtractor.GetXpathValue(installXml, iconStream);
                    this.Binding = XpathDataExtractor.GetXpathValue(installXml, binding);
                    this.Uri = XpathDataExtractor.GetXpathValue(installXml, uri);
                    this.Username = XpathDataExtractor.GetXpathValue(installXml, userName);
                    this.Password = XpathDataExtractor.GetXpathValue(installXml, pwd);
                    Log.Debug("extraction of byte cpkBytes completed successfully");
                    // Only a fully read OXPd package sets true here. An undetermined type skips
                    // both branches and returns false.
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure in unzipping or parsing is added to the result details and turned
                // into false rather than thrown.
                this.AddingExceptionToResultDetails(ex);
                Log.Error($"The details of the error occured during HPK file extraction: exception type={ex.GetType().Name}, exception message={ex.Message}");
                returnVal = false;
            }

            return returnVal;
        }

        /// <summary>
        /// Installs the solution with Packman installer.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>boolean</returns>
        private bool InstallWithPacManInstaller(byte[] bytes)
        {
            Log.Debug("Begin InstallSolution in InstallWithPacManInstaller");
            bool success = false;

            // UploadMultiPartData returns only after its polling ends. A status that stays
            // psInProgress therefore holds this call for about ten minutes.
            string installstatus = this.UploadMultiPartData("/hp/device/webservices/ext/pkgmgt/installer/install?clientId=ciJamc&installSource=isStandardRepository&acceptPermissions=true", bytes, this.ConnectorName);
            Log.Debug("Response from UploadMultiPartData: " + installstatus);
            // Only an exact psCompleted counts as success. A poll that ended still reporting
            // psInProgress, a psFailed status or an empty status maps to SetVerifyFailed; any
            // other text maps to Unknown.
            switch (installstatus)
            {
                case "psCompleted":
                    success = true;
                    Log.Debug("InstallWithPacManInstaller Successful for UUID: " + this.UUID);
                    break;
                default:
                    if (installstatus.Contains("psInProgress") || installstatus.Contains("psFailed") || string.IsNullOrEmpty(installstatus))
                    {
                        // The failure is written to Pipeline.Result rather than to
                        // ConfigItemResponse, and the raw status text is added as the detail.
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                        this.AddResultDetails(installstatus);
                        Log.Error("InstallWithPacManInstaller Failed with response:" + installstatus);
                    }
                    else
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.Unknown;
                        this.AddResultDetails(installstatus);
                        Log.Error("InstallWithPacManInstaller Failed with response:" + installstatus);
                    }

                    break;
            }

            return success;
        }

        /// <summary>
        /// Gets the solution list via Packman.
        /// </summary>
        /// <param name="stepResult">The result.</param>
        /// <returns>boolean</returns>
        public bool GetSolutionList(out object stepResult)
        {
            Log.Debug("Begin GetSolutionList via Packman");
            bool success = false;
            // The failure text is preset, so the not-found path, which does not rethrow, returns
            // it together with false.
            stepResult = "Failed retrieving the Solution List via PackMan";
            string methodName = "GetSolutionList";
            List<LicenseDetails> licenseDetailsList;

            List<PacManSolutionsList> getPacManSolutionsList;
            try
            {
                // portOverride applies to the package list request below and is removed in the
                // finally block.
                this.Pipeline.Parameters.Add("portOverride", 443);

                licenseDetailsList = new List<LicenseDetails>();
                object licenseList;
                // DeviceLicense holds license documents joined by the pipe character. A missing
                // parameter yields no licenses, and empty segments, such as one left by a trailing
                // pipe, are skipped.
                this.Pipeline.Parameters.TryGetValue("DeviceLicense", out licenseList);
                string[] deviceLicense = licenseList?.ToString().Split('|');
                if (deviceLicense != null)
                {
                    foreach (var license in deviceLicense)
                    {
                        if (!string.IsNullOrEmpty(license))
                        {
                            LicenseDetails licenseDetails = new LicenseDetails();
                            // Each segment is parsed as XML, converted to JSON and read as a
                            // License object. The License property of that object is the
                            // document's root element. For example,
                            // <License><licenseId>a_1.0</licenseId>…</License> gives LicenseId
                            // a_1.0.
                            licenseDetails = JsonConvert.DeserializeObject<License>(
                            JsonConvert.SerializeXmlNode(
                                EapXmlRepository.EapXDocument.CreateXmlDocument(license))).LicenseDetails;
                            // Only licenses whose type is exactly Solution are kept. A segment
                            // that fails to parse, or a license without a type, is not caught per
                            // segment; it reaches the outer handlers, which rethrow it.
                            if (licenseDetails.LicenseType.Equals("Solution"))
                            {
                                licenseDetailsList.Add(licenseDetails);
                            }
                        }
                    }
                }

                string responseContent = this.XmlRest.GetRawData(this.Pipeline, "/hp/device/webservices/ext/pkgmgt/packages").Content;
                getPacManSolutionsList = JsonConvert.DeserializeObject<List<PacManSolutionsList>>(
                    responseContent?.ToString());
                // Each installed package is marked present and matched to a license whose id is
                // uuid_version. For example, UUID abc and Version 1.2 match licenseId abc_1.2. The
                // end date is grantDate plus durationInDays days, formatted with the current
                // culture.
                getPacManSolutionsList.ForEach(
                    x =>
                        {
                            try
                            {
                                x.AppPresent = true;
                                var licensedetails = licenseDetailsList.FirstOrDefault(
                                    y =>
                                    string.Equals(x.UUID + "_" + x.Version, y.LicenseId));
                                if (licensedetails?.LicenseId != null)
                                {
                                    x.LicenseEndDate = DateTime.Parse(licensedetails.GrantDate)
                                        .AddDays(long.Parse(licensedetails.DurationInDays)).ToString();
                                }

                                // Removing the matched license leaves only licenses with no
                                // installed package in the list. When there is no match, nothing
                                // is removed.
                                licenseDetailsList.Remove(licensedetails);
                            }
                            catch (Exception ex)
                            {
                                // A date or number that fails to parse is recorded for that
                                // package only; the rest of the list is still processed.
                                this.AddingExceptionToResultDetails(ex);
                                Log.Error(
                                    $"The details of the error occured for GetSolutionList: :exception type={ex.GetType().Name}, exception message={ex.Message}");
                            }
                        });

                // The licenses left over describe solutions that are licensed but not installed.
                // They are added to the output with AppPresent false.
                licenseDetailsList.ForEach(
                    x =>
                        {
                            try
                            {
                                // The id must split on underscores into exactly two non-empty
                                // parts. abc_1.2 becomes UUID abc and Version 1.2, while a_b_1.0
                                // gives three parts and is dropped without a detail.
                                string[] license = x.LicenseId.Split(
                                    new[] { '_' },
                                    StringSplitOptions.RemoveEmptyEntries);
                                if (license.Length == 2)
                                {
                                    getPacManSolutionsList.Add(
                                        new PacManSolutionsList
                                            {
                                                AppPresent = false,
                                                UUID = license[0],
                                                Version = license[1],
                                                LicenseEndDate = DateTime.Parse(x.GrantDate)
                                                    .AddDays(long.Parse(x.DurationInDays)).ToString()
                                            });
                                }
                            }
                            catch (Exception ex)
                            {
                                this.AddingExceptionToResultDetails(ex);
                                Log.Error(
                                    $"The details of the error occured for GetSolutionList: :exception type={ex.GetType().Name}, exception message={ex.Message}");
                            }
                        });

                // The JSON array uses the lower-case property names declared on
                // PacManSolutionsList, such as uuid and appPresent.
                stepResult = JsonConvert.SerializeObject(getPacManSolutionsList);
                success = true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                // Not-found is recorded and swallowed, leaving the preset failure text and a false
                // return.
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }
            finally
            {
                this.Pipeline.Parameters.Remove("portOverride");
            }

            return success;
        }

        /// <summary>
        /// Gets the solution list via Oxpd.
        /// </summary>
        /// <param name="lastStepResult">The last step resul.t</param>
        /// <param name="stepResult">The result.</param>
        /// <returns>boolean</returns>
        public bool GetSolutionListOxpd(string lastStepResult, out object stepResult)
        {
            bool success = false;
            stepResult = string.Empty;

            object ListPacMan;
            // ListPacMan, when present, must be a JSON array of solution objects. It is merged
            // with the OXPd entries below; otherwise the OXPd entries are returned alone.
            this.Pipeline.Parameters.TryGetValue("ListPacMan", out ListPacMan);
            try
            {
                // lastStepResult must be XML. Namespaces are removed first so the unqualified path
                // in topLevelButton can match.
                XmlNodeList filesNodeList = XpathDataExtractor.GetXmlNodeList(
                    XpathDataExtractor.RemoveAllNamespaces(lastStepResult),
                    topLevelButton);
                List<PacManSolutionsList> sList = new List<PacManSolutionsList>();
                foreach (XmlNode singleNode in filesNodeList)
                {
                    PacManSolutionsList getSlist = new PacManSolutionsList();
                    // A record without an id child gives a null UUID rather than an error.
                    getSlist.UUID = singleNode.SelectSingleNode("id")?.InnerText;
                    List<SolutionDetail> titletemplist = new List<SolutionDetail>();
                    // The descendant search collects every LocalizedString under title. The list
                    // is stored as a JSON string in Description with Code and Value keys, for
                    // example [{"Code":"en-US","Value":"Scan"}].
                    foreach (XmlNode locNode in singleNode.SelectNodes("title//LocalizedString"))
                    {
                        SolutionDetail getlist = new SolutionDetail();
                        getlist.code = locNode.SelectSingleNode("code")?.InnerText;
                        getlist.value = locNode.SelectSingleNode("value")?.InnerText;
                        titletemplist.Add(getlist);
                    }

                    string titlet = JsonConvert.SerializeObject(titletemplist);
                    getSlist.Description = titlet;
                    // OXPd records carry no version, so Version is an empty string. As a result,
                    // RemoveDuplicateApps treats OXPd entries with the same id as duplicates.
                    getSlist.Version = string.Empty;
                    getSlist.AppPresent = true;
                    // Name is the value of the first LocalizedString under title.
                    getSlist.Name = singleNode.SelectSingleNode("title/LocalizedString/value")?.InnerText;
                    sList.Add(getSlist);
                }

                // Serializing and reparsing turns the typed list into JObjects that carry the JSON
                // property names, which RemoveDuplicateApps looks up as uuid and version.
                JArray pacManList = JArray.Parse(JsonConvert.SerializeObject(sList));
                if (ListPacMan == null)
                {
                    stepResult = JsonConvert.SerializeObject(pacManList);
                }
                else
                {
                    JArray existingPacManList = JArray.Parse(ListPacMan.ToString());
                    // Union compares these JObjects by reference, so equal content survives it.
                    // The OXPd entries come first, and RemoveDuplicateApps keeps the first object
                    // of each uuid and version pair.
                    pacManList = new JArray(pacManList.Union(existingPacManList));
                    pacManList = this.RemoveDuplicateApps(pacManList);
                    stepResult = JsonConvert.SerializeObject(pacManList);
                }

                success = true;
            }
            catch (Exception ex)
            {
                this.AddingExceptionToResultDetails(ex);
                stepResult = "Failed retrieving the Solution List via OXPD";
                success = false;
                // On failure this method never returns false. A 403 in the inner message becomes
                // EapUnauthorizedAccessException, a 404 in the message becomes
                // EapItemNotSupportedException, and anything else is rethrown. The detail is added
                // to the result first in every case.
                if (ex.InnerException != null && ex.InnerException.Message.Contains("403"))
                {
                    throw new EapUnauthorizedAccessException("Admin Credentials not supplied.");
                }
                else if (ex.Message != null && ex.Message.Contains("404"))
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    Log.Error(
                        $"The details of the error occured while extracting Solutions List via OXPD:exception type={ex.GetType().Name}, exception message={ex.Message}");
                    throw;
                }
            }

            return success;
        }

        /// <summary>
        /// Returns a new array holding the first object for each uuid and version pair, in input
        /// order; for example, [a/1, a/1, a/2] gives [a/1, a/2]. Every element must be a JObject
        /// with both properties, otherwise the cast or Property(...).Value throws. Each input scans
        /// the kept list, so the cost grows with the square of the count.
        /// </summary>
        public JArray RemoveDuplicateApps(JArray strArray)
        {
            JArray listWothDuplicatesRemoved = new JArray();
            foreach (var t in strArray)
            {
                var currentJObj = (JObject)t;
                if (listWothDuplicatesRemoved.Children<JObject>().FirstOrDefault(
                        o => o["uuid"] != null && o["uuid"].ToString() == currentJObj.Property("uuid").Value.ToString()
                             && o["version"] != null
                             && o["version"].ToString() == currentJObj.Property("version").Value.ToString()) == null)
                {
                    listWothDuplicatesRemoved.Add(currentJObj);
                }
            }

            return listWothDuplicatesRemoved;
        }

        /// <summary>
        /// Gets the solution UUiDs via Packman.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>boolean</returns>
        public bool GetSolutionUuiDs(out object stepResult)
        {
            Log.Debug("Begin GetSolutionUuiDs via Packman");

            bool success = false;
            stepResult = string.Empty;

            string methodName = "GetSolutionUuiDs";

            try
            {
                // Unlike GetSolutionList, no portOverride is set for this request.
                string responseContent = this.XmlRest.GetRawData(this.Pipeline, "/hp/device/webservices/ext/pkgmgt/packages").Content;
                
                // A body that is not a JSON array throws here, and the general catch records and
                // rethrows it.
                JArray packAppList = JArray.Parse(responseContent);
                string uuiDs = string.Empty;

                // Every uuid property of every package object is appended with a trailing pipe.
                // For example, packages a and b give a|b|, and the last pipe is cut below to give
                // a|b.
                foreach (var prop in packAppList.Children<JObject>())
                {
                    foreach (var x in prop.Properties())
                    {
                        if (x.Name == "uuid")
                        {
                            uuiDs = uuiDs + x.Value + "|";
                        }
                    }
                }

                // With no packages the result stays empty, and the method returns false without
                // setting a result code or a detail.
                if (!string.IsNullOrEmpty(uuiDs))
                {
                    stepResult = uuiDs.Remove(uuiDs.LastIndexOf("|"));
                    Log.Debug("Successfully retieved SolutionUuiDs via Packman");
                    success = true;
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Gets the solution UUIDs via OXPd.
        /// </summary>
        /// <param name="lastStepResult">The last step result.</param>
        /// <param name="stepResult">The step result.</param>
        /// <returns>boolean</returns>
        public bool GetSolutionUuidsOxPd(string lastStepResult, out object stepResult)
        {
            Log.Debug("Begin GetSolutionUuids via OXPD");
            stepResult = string.Empty;
            bool success;
            try
            {
                // Reads the ids of the same top-level button records that GetSolutionListOxpd
                // lists.
                XmlNodeList filesNodeList = XpathDataExtractor.GetXmlNodeList(
                    XpathDataExtractor.RemoveAllNamespaces(lastStepResult), topLevelButton);
                foreach (XmlNode singleNode in filesNodeList)
                {
                    // A record without an id adds an empty segment. For example, ids a, none and b
                    // give a||b after the trailing pipe is cut.
                    stepResult = stepResult.ToString() +
                                 singleNode.SelectSingleNode("id")?.InnerText + "|";
                }

                // With no records, the result stays an empty string.
                int lastSeparator = stepResult.ToString().LastIndexOf("|", StringComparison.Ordinal);
                if (lastSeparator >= 0)
                {
                    stepResult = stepResult.ToString().Remove(lastSeparator);
                }
                Log.Debug("Successfully retieved SolutionUuids via OXPD");
                success = true;
            }
            catch (Exception ex)
            {
                stepResult = "Failed retrieving the SolutionUuids via OXPD";
                success = false;
                this.AddingExceptionToResultDetails(ex);
                Log.Error($"The details of the error occured while extracting Solution Uuids OxPd: exception type={ex.GetType().Name}, exception message={ex.Message}");
                // As in GetSolutionListOxpd, a failure is always thrown after it is recorded; the
                // 403 and 404 checks only choose which exception type.
                if (ex.InnerException != null && ex.InnerException.Message.Contains("403"))
                {
                    throw new EapUnauthorizedAccessException("Invalid Admin Credentials");
                }
                else if (ex.Message != null && ex.Message.Contains("404"))
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    throw;
                }
            }

            return success;
        }

        /// <summary>
        /// Uninstalls the solution.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <param name="appID">The appID.</param>
        /// <returns>boolean</returns>
        private bool UninstallSolution(out object stepResult, string appID = "")
        {
            Log.Debug("Begin Unsinstall Solution via PackMan service");
            bool success = false;
            // The preset failure text is what the caller receives when the status URL is missing,
            // because that path does not assign stepResult.
            stepResult = "Failed while un-registering a Connector.";
            string methodName = "UninstallSolution";
            try
            {
                this.Pipeline.Parameters.Add("portOverride", 443);

                // Execute passes no appID, so the id comes from the appID parameter and then from
                // appId, which is the key GetParamsForOxPdInstall writes.
                if (string.IsNullOrEmpty(appID))
                {
                    object appid;
                    if (!this.Pipeline.Parameters.TryGetValue(PipelineStepSmartUX.Appid, out appid))
                    {
                        this.Pipeline.Parameters.TryGetValue("appId", out appid);
                    }

                    // A key that is present with a null value also ends here. This early return
                    // skips setting ConfigItemRequest.Value at the end of the method.
                    if (appid == null)
                    {
                        string errorMsg = "Solution UUID needs to be supplied for un-registering a Connector.";
                        Log.Debug(errorMsg);
                        this.AddResultDetails(errorMsg);
                        this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                        this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                        return false;
                    }

                    Log.Debug("Parameter appId : " + appid.ToString());
                    appID = appid.ToString();
                }

                // Get status url from device using SmartUx
                this.Pipeline.Parameters["setOperation"] = "HttpPost";
                // setOperation is written with the indexer, so it replaces any earlier value, and
                // it stays in the parameters after this call.
                string statusUrl = string.Empty;

                IEnumerable<string> headerVal;
                // The POST body is empty; the uuid is URL-encoded and the ClientId suffix is
                // appended after it. Only the Location response header is used, and it names the
                // status resource that is polled next.
                bool statusSuccess = this.XmlRest.SetRawData(this.Pipeline,
                        "/hp/device/webservices/ext/pkgmgt/installer/uninstall?uuid=" + WebUtility.UrlEncode(appID)
                        + PipelineStepSmartUX.ClientId, string.Empty).Headers
                    .TryGetValue("Location", out headerVal);
                if (statusSuccess)
                {
                    statusUrl = headerVal?.FirstOrDefault();
                }

                Log.Debug($"address={this.Pipeline.Access.Address}, StatusUrl: {statusUrl}");

                // Without a Location value nothing is polled, and false is returned with no result
                // code or detail added.
                if (string.IsNullOrEmpty(statusUrl))
                {
                    Log.Error(
                        $"address={this.Pipeline.Access.Address}, msg=Failed to retrieve the solution status URL from the location header.");
                    return false;
                }

                // UninstallSolutionViaPacMan writes its own stepResult, which this method replaces
                // only on success.
                success = this.UninstallSolutionViaPacMan(out stepResult, statusUrl, appID);
                if (success)
                {
                    stepResult = "Successfully removed Connector with UUID :" + appID;
                    Log.Debug("Unsinstall Solution via PackMan service completed with status : " + success);
                    Log.Debug(stepResult.ToString());
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
                Log.Info("The details of the error occured for " + methodName + " : " + strException);
                // A not-found that wraps a 404 protocol error means the package is not installed
                // and maps to ValueNotPresent. Any other not-found maps to DeviceError, with the
                // exception text as the detail.
                var exception = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;
                if (exception != null && exception.Status == HttpStatusCode.NotFound)
                {
                    this.AddResultDetails("Uninstall Failed as appID :" + appID + " is not present");
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    Log.Debug("Uninstall Failed as appID :" + appID + " is not present");
                }
                else
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.DeviceError;
                    this.AddResultDetails(strException);
                }
            }
            catch (EapNetworkException ex)
            {
                this.AddingNetworkException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }
            finally
            {
                this.Pipeline.Parameters.Remove("portOverride");
            }

            // This line is reached after success and after swallowed not-found and network errors,
            // but not after the early returns above.
            this.Pipeline.ConfigItemRequest.Value = appID;
            return success;
        }

        /// <summary>
        /// Uninstalls the solution with Pac Man.
        /// </summary>
        /// <param name="stepResult">The result.</param>
        /// <param name="statusUrl">The status url.</param>
        /// <param name="uuid">The UUID.</param>
        /// <returns>boolean</returns>
        private bool UninstallSolutionViaPacMan(out object stepResult, string statusUrl, string uuid)
        {
            Log.Debug("Begin UninstallSolutionViaPacMan");
            bool success = false;
            // Only the two failure branches that log errors replace this text; the Not Found
            // branch leaves it unchanged.
            stepResult = "Success";

            // Post returns the last polled state, an empty string, or the Reason text of a caught
            // web exception. That Reason text is how Not Found can arrive here.
            string unInstallStatus = this.Post(statusUrl);

            Log.Debug("Uninstallation Response :" + unInstallStatus);

            // psCompleted is success. Not Found, in any letter case, maps to ValueNotPresent. An
            // empty status, a psInProgress left after the polling limit, or psFailed maps to
            // DeviceError, and any other text maps to Unknown.
            if (string.Equals("psCompleted", unInstallStatus))
            {
                success = true;
                Log.Debug("Uninstall Successful for appID :" + uuid);
            }
            else if (string.Equals("Not Found", unInstallStatus, StringComparison.OrdinalIgnoreCase))
            {
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                Log.Debug("Uninstall Failed as appID :" + uuid + " is not present");
            }
            else if (string.IsNullOrWhiteSpace(unInstallStatus) || string.Equals("psInProgress", unInstallStatus)
                     || string.Equals("psFailed", unInstallStatus))
            {
                stepResult = "UninstallSolutionViaPacMan Failed";
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
                this.AddResultDetails(unInstallStatus);
                Log.Error("UninstallSolutionViaPacMan Failed with response:" + unInstallStatus);
            }
            else
            {
                stepResult = "UninstallSolutionViaPacMan Failed";
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.Unknown;
                this.AddResultDetails(unInstallStatus);
                Log.Error("UninstallSolutionViaPacMan Failed with response:" + unInstallStatus);
            }

            return success;
        }

        /// <summary>
        /// Helper method to make calls using SmartUx
        /// </summary>
        /// <param name="statusUrl">api to be executed as part of pipeline</param>
        /// <returns>The status.</returns>
        private string Post(string statusUrl)
        {
            // Despite its name, this method only polls with GET requests; the caller has already
            // sent the POST.
            string status = string.Empty;

            // Polls are ten seconds apart, and the loop makes at most 61 requests. A status that
            // stays psInProgress is therefore returned after about ten minutes plus request time.
            int delay = 10000; // in millis
            int counter = 0;

            try
            {
                try
                {
                    // The Location value is reduced to a path that starts with a slash before it
                    // is passed to GetRawData. If parsing throws, the error is logged and the
                    // original string is used unchanged.
                    var statusUri = new Uri(statusUrl);
                    var statusRelativUrl = statusUri.IsAbsoluteUri ? statusUri.PathAndQuery : statusUri.OriginalString;
                    statusRelativUrl = statusRelativUrl.StartsWith("/") ? statusRelativUrl : "/" + statusRelativUrl;
                    statusUrl = statusRelativUrl;
                }
                catch (Exception ex)
                {
                    Log.Error($"address={this.Pipeline.Access.Address}, msg=Failed to format location Url , exception message {ex.Message}");

                }

                do
                {
                    Log.Debug($"Making request to address={this.Pipeline.Access.Address}, with StatusUrl: {statusUrl}");

                    EapHttpResponseMessage<string> messageResponse = this.XmlRest.GetRawData(this.Pipeline, statusUrl);

                    Log.Debug($"response statusCode: {messageResponse?.StatusCode}, content: {messageResponse?.Content}");
                    // An empty body ends polling at once and returns the status from the previous
                    // poll, which is empty on the first poll.
                    if (string.IsNullOrWhiteSpace(messageResponse?.Content))
                    {
                        Log.Info($"Failed retrieving the install status from device using header");
                        return status;
                    }

                    // A body without a state property gives null, which is not psInProgress, so
                    // the loop stops and returns null.
                    status = JObject.Parse(messageResponse.Content)["state"]?.ToString();

                    counter++;

                    Log.Debug($"Delaying {delay} millis");
                    // The wait also follows the final poll, so even an immediate psCompleted costs
                    // ten seconds. This method waits with Thread.Sleep, while UploadMultiPartData
                    // waits through ThreadManager.Sleep.
                    Thread.Sleep(delay);
                }
                while (status == "psInProgress" && counter <= 60);
            }
            catch (Exception ex)
            {
                string strException = string.Empty;
                // The exception type name is matched exactly. Only those two types contribute
                // their Reason; any other exception leaves the status empty. The failure is added
                // to the result details and is not thrown.
                switch (ex.GetType().Name)
                {
                    case "EapWebProtocolException":
                        strException = (ex as EapWebProtocolException)?.Reason;
                        break;
                    case "EapWebException":
                        strException = (ex as EapWebException)?.Reason;
                        break;
                }

                status = strException;
                string errorMsg = $"POST to endpoint: {statusUrl} failed with reason {strException}, exception message={ex.Message}, innerMessage={ex.InnerException?.Message}";
                Log.Error(errorMsg);
                this.AddResultDetails(errorMsg);
            }

            return status;
        }

        /// <summary>
        /// Gets the Multipart Form data.
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="connectorName">Name of the connector.</param>
        /// <returns>string</returns>
        private string UploadMultiPartData(string url, byte[] bytes, string connectorName)
        {
            // This value is passed to SetRawData as its timeout argument; its unit is whatever
            // that method expects.
            const int Timeout = 2700;
            string statusUrl = string.Empty;
            // The boundary is a run of dashes followed by the current tick count in hexadecimal,
            // so it changes with every call.
            string boundary = ("----------------------------" + DateTime.Now.Ticks.ToString("x"));

            var fileContent = new ByteArrayContent(bytes);
            // The package is sent as a single form field named file. ConnectorName is the file
            // name, or an empty name when it is null.
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "file",
                FileName = connectorName ?? ""
            };
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.hp.package-archive");

            var content = new MultipartFormDataContent(boundary) { fileContent };

            // setOperation is set to HttpPost before SetRawData and is not removed here.
            this.Pipeline.Parameters["setOperation"] = "HttpPost";
            EapHttpResponseMessage<string> r = this.XmlRest.SetRawData(
                this.Pipeline,
                url,
                Timeout,
                content);
            Log.Debug($"Begin UploadMultiPartData url={url} file={connectorName}");
            Log.Debug($"Finished UploadMultiPartData url={url} file={connectorName}");
            IEnumerable<string> headerVal;
            // Without a Location header the status URL stays empty. The parse below then fails and
            // is logged, and the empty path is polled.
            if (r.Headers.TryGetValue("Location", out headerVal))
            {
                statusUrl = headerVal?.FirstOrDefault();
            }

            try
            {
                var statusUri = new Uri(statusUrl);
                var statusRelativUrl = statusUri.IsAbsoluteUri ? statusUri.PathAndQuery : statusUri.OriginalString;
                statusRelativUrl = statusRelativUrl.StartsWith("/") ? statusRelativUrl : "/" + statusRelativUrl;
                statusUrl = statusRelativUrl;
            }
            catch (Exception ex)
            {
                Log.Error($"address={this.Pipeline.Access.Address}, msg=Failed to format location Url , exception message {ex.Message}");
            }

            // The polling rule is the same as in Post: ten-second waits, at most 61 requests, and
            // a stop on any state other than psInProgress. Unlike Post, exceptions and a missing
            // state property are not caught here; they reach the handlers in
            // InstallExternalSolution.
            int counter = 0;
            string status;
            const int delay = 10000; //10s * 1000
            do
            {
                EapHttpResponseMessage<string> messageResponse = this.XmlRest.GetRawData(this.Pipeline, statusUrl);
                // An empty status body returns an empty string, which InstallWithPacManInstaller
                // reports as SetVerifyFailed.
                if (string.IsNullOrEmpty(messageResponse.Content))
                {
                    Log.Info($"Failed retrieving the install status from device using header");
                    return string.Empty;
                }

                status = JObject.Parse(messageResponse.Content)["state"].ToString();

                counter++;

                Log.Debug($"Delaying {delay} millis");
                ThreadManager.Sleep(delay, "phase=item execution, step=waiting between operations in SmartUX");
            }
            while (status == "psInProgress" && counter <= 60);

            return status;
        }

        /// <summary>
        /// Gets the solution config via PacMan.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>boolean</returns>
        public bool GetSolutionConfig(out object stepResult)
        {
            Log.Debug("Begin GetSolutionConfig via Packman");
            bool success = false;
            List<ConfigSchemaPacman> pacmanConfigList = new List<ConfigSchemaPacman>();
            string content = string.Empty;
            string methodName = "GetSolutionConfig";

            try
            {
                object uuids;
                // UUID is optional. When present it must be a string, because the cast below
                // throws InvalidCastException for any other type.
                this.Pipeline.Parameters.TryGetValue("UUID", out uuids);
                // The package list is always fetched, even when UUIDs are supplied, but it is used
                // only when they are not.
                JArray arr = JArray.Parse(this.XmlRest.GetRawData(this.Pipeline, "/hp/device/webservices/ext/pkgmgt/packages").Content.ToString());

                if (arr != null)
                {
                    List<string> list = new List<string>();
                    if (!string.IsNullOrEmpty((string)uuids))
                    {
                        // For RetrieveSolutionsConfigs the parameter is a JSON array of ids, such
                        // as ["a","b"]. For SolutionConfig it is taken as one id.
                        if (this.Operand == PipelineStepSmartUX.RetrieveSolutionsConfigs)
                        {
                            list = JsonConvert.DeserializeObject<List<string>>(uuids?.ToString());
                        }
                        else
                        {
                            list.Add(uuids.ToString());
                        }
                    }
                    else
                    {
                        // When no ids are given, every uuid in the package list is queried.
                        foreach (var prop in arr.Children<JObject>())
                        {
                            foreach (var x in prop.Properties())
                            {
                                if (x.Name == "uuid")
                                {
                                    list.Add(x.Value.ToString());
                                }
                            }
                        }
                    }

                    foreach (string singlelist in list)
                    {
                        try
                        {
                            // The id is appended to the path without encoding and followed by
                            // DefaultConfig. Each response is read as a ConfigSchemaPacman, with
                            // its data kept as raw JSON.
                            string singlecontent = this.XmlRest.GetRawData(this.Pipeline, "/hp/device/webservices/ext/pkgmgt/packages/" + singlelist + DefaultConfig).Content;
                            pacmanConfigList.Add(JsonConvert.DeserializeObject<ConfigSchemaPacman>(singlecontent.ToString()));
                        }
                        catch (Exception x)
                        {
                            // A failed id is logged and reported as not present, and the loop
                            // moves on, so partial results are still returned as success.
                            Log.Info(string.Format("The details of the error occured for GetSolutionConfig for UUID:{0}, exception = {1}", singlelist, x));
                            this.AddResultDetails("UUID '" + singlelist + "' is not present on the device");
                        }
                    }
                }

                // Failure needs both no configs and a UUID parameter that is present; an empty
                // string counts as present. A missing parameter with no configs returns success
                // and the text [].
                if (pacmanConfigList.Count == 0 && uuids != null)
                {
                    stepResult = string.Empty;
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    return false;
                }

                content = JsonConvert.SerializeObject(pacmanConfigList);
                Log.Debug("Successfully retrieved SolutionConfig via Packman from device");
                success = true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }

            stepResult = content;
            return success;
        }

        /// <summary>
        /// Updates the connector using the config.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="lastStepResult">The last step result.</param>
        /// <param name="stepResult">The step result.</param>
        /// <returns>boolean</returns>
        public bool UpdateUsingConfig(string type, string lastStepResult, out object stepResult)
        {
            Log.Debug("Begin Update SolutionConfig");
            bool updateSuccess = false;
            List<string> list = new List<string>();
            string[] schemaArray = { "http://www.hp.com/schemas/imaging/oxpm/service/solutionregistration/2010/12/13", "http://www.hp.com/schemas/imaging/oxpd/service/solutionregistration/2017/03/23" };
            object solutionConfig;
            // solutionConfig is the input that is sent to the device; when it is missing, the
            // method returns false without setting a result code.
            this.Pipeline.Parameters.TryGetValue(Solutionconfig, out solutionConfig);
            if (solutionConfig == null)
            {
                stepResult = "Solution Config not uploaded.";
                this.AddResultDetails(stepResult.ToString());
                return false;
            }

            Log.Debug("Input Parameter solutionConfig supplied.");
            JArray jsonArr = new JArray();
            try
            {
                // A single JSON object is wrapped in an array, and an array is used as it is. Any
                // other token, or text that fails to parse, leaves the array empty, and the method
                // then ends with invalid input below.
                switch (JToken.Parse(solutionConfig.ToString()).Type)
                {
                    case JTokenType.Object:
                        jsonArr.Add(JToken.Parse(solutionConfig.ToString()));
                        break;
                    case JTokenType.Array:
                        jsonArr = JArray.Parse(solutionConfig.ToString());
                        break;
                }

                if (jsonArr.Count > 0)
                {
                    string schemaVal = jsonArr[0]["schema"].ToString().ToLowerInvariant();
                    schemaArray.Contains(schemaVal);
                }
            }
            catch (Exception ex)
            {
                string errorMsg = $"The details of the runtime error: {ex}";
                Log.Error(errorMsg);
                this.AddingExceptionToResultDetails(ex);
            }

            if (jsonArr.Count == 0)
            {
                stepResult = "Solution Config is not valid.";
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                this.AddResultDetails(stepResult.ToString());
                return false;
            }

            // Only the first element is sent: its uuid selects the package, and the whole element
            // is the request body, so for [a, b] only a is updated. A first element without a uuid
            // throws out of this method.
            if (type.Equals("PacMan"))
            {
                Log.Debug("Update using Packman");

                string uuid = jsonArr[0]["uuid"].ToString();

                // Get status url from device using SmartUx
                var result = this.UpdateConnectorWithConfigViaPacMan(this.Pipeline.Access.Address, uuid, jsonArr[0].ToString());
                list.Add(uuid);
                updateSuccess = result.IsSuccess;
            }
            else
            {
                throw new EapItemNotSupportedException();
            }

            // ConfigItemRequest.Value is a list holding the updated uuid and is set whether or not
            // the upload succeeded. stepResult echoes the input config.
            this.Pipeline.ConfigItemRequest.Value = list;
            stepResult = solutionConfig;

            if (updateSuccess)
            {
                Log.Debug("Successfully Updated SolutionConfig");
            }

            return updateSuccess;
        }

        /// <summary>
        /// This function upload solution configuration to device through Pacman service of OXPd1.3
        /// </summary>
        /// <param name="url">url to device</param>
        /// <param name="uuid">App UUID</param>
        /// <param name="data">Configuration</param>
        /// <returns>JsonResultModel</returns>
        private JsonResultModel UpdateConnectorWithConfigViaPacMan(string url, string uuid, string data)
        {
            Log.Debug("Begin UpdateConnectorWithConfigViaPacMan");

            var jsonResult = new JsonResultModel();
            string contentResponse = string.Empty;
            try
            {
                // Unlike the XmlRest calls, this request uses an absolute URI built from the
                // Scheme constant and the device address, and it is sent by a client from
                // WebClientFactory. The uuid is URL-encoded.
                string uploadSolutionUri = Scheme + url + "/hp/device/webservices/ext/pkgmgt/packages/"
                                           + WebUtility.UrlEncode(uuid) + DefaultConfig;
                // When no factory was assigned, the WebClientFactory getter creates a new
                // EapWebClientFactory on every access.
                IEapWebClient client = this.WebClientFactory.Create(this.Pipeline.Access.Address);

                var requestMessage = EapHttpRequestMessage.Create(
                    HttpMethod.Put,
                    uploadSolutionUri,
                    new NetLibDeviceCredentials(this.Pipeline.Access.Credentials.NetworkLibraryCredentials));
                // The config element is sent as a PUT with an application/json body and the device
                // credentials taken from the pipeline.
                requestMessage.Content = new StringContent(data, null, "application/json");

                requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                requestMessage.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
                requestMessage.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                requestMessage.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("deflate"));
                requestMessage.Headers.Connection.Add("Keep-Alive");

                EapHttpResponseMessage<string> responseMessage = client.UploadString(requestMessage);
                contentResponse = responseMessage?.Content;
            }
            catch (ArgumentException ex)
            {
                Log.Error($"HTTP_ERROR :: The second HttpWebRequest object has raised an Argument Exception as 'Connection' Property is set to 'Close' : exception type={ex.GetType().Name}, exception message={ex.Message}");
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                // An ArgumentException is recorded as invalid input and then falls through to an
                // unsuccessful result.
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
            }
            catch (EapWebProtocolException ex)
            {
                string message = $"httpstatus={ex.Status}, httpreason={ex.Reason}";
                message = ex.InnerException != null ? message + " InnerException= " + ex.InnerException.Message : message + ", message= " + ex.Message;
                Log.Error(message);
                // With Basic authentication, a 401, or a 403 with an empty body, is raised as
                // EapOAuthAccessException. A 403 with a body returns a failed result with
                // ValueNotPresent at once, skipping the detail below.
                if (ex.AuthenticationType == AuthenticationType.Basic)
                {
                    if (ex.Status == HttpStatusCode.Unauthorized)
                    {
                        throw new EapOAuthAccessException(ex.Message, ex);
                    }

                    if (ex.Status == HttpStatusCode.Forbidden)
                    {
                        if (string.IsNullOrEmpty(ex.Content))
                        {
                            throw new EapOAuthAccessException(message, ex);
                        }
                        else
                        {
                            this.Pipeline.Result = McoResultCode.Failed;
                            this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                            return jsonResult;
                        }
                    }
                }

                // Any other 401 becomes EapUnauthorizedAccessException. A 404 maps to
                // ValueNotPresent, a 400 maps to InvalidInput, and other codes are only logged
                // before the detail is added.
                if (ex.Status == HttpStatusCode.Unauthorized)
                {
                    Log.Info($"The details of the error occured while getting Solution Config:exception type={ex.GetType().Name}, exception message={ex.Message}");
                    throw new EapUnauthorizedAccessException("Invalid Admin Credentials");
                }

                if (ex.Status == HttpStatusCode.NotFound)
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                }
                else if (ex.Status == HttpStatusCode.BadRequest)
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                }
                else
                {
                    Log.Error($"The details of the error occured: exception type={ex.GetType().Name}, exception message={ex.Message}");
                }

                this.AddResultDetails(message);
            }
            catch (Exception ex)
            {
                Log.Error($"The details of the runtime error occured for GetSolutionConfig :exception type={ex.GetType().Name}, exception message={ex.Message}");
                this.AddingExceptionToResultDetails(ex);
                throw;
            }

            // Success means only that the response body is not blank. After a handled error the
            // body is empty, so IsSuccess stays false.
            jsonResult.Results = contentResponse;
            if (!string.IsNullOrWhiteSpace(contentResponse))
            {
                jsonResult.IsSuccess = true;
            }

            Log.Debug("End UpdateConnectorWithConfigViaPacMan");
            return jsonResult;
        }

        /// <summary>
        /// Install solution for jalink app.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>True if success</returns>
        private bool InstallSolutionForJALinkApp(out object stepResult)
        {
            stepResult = string.Empty;
            bool success = false;

            string requestBody = string.Empty;
            string queueId = string.Empty;
            try
            {
                object clientId;
                // clientId, installSource and dataSourceHref are all required. If any one is
                // missing, the method fails with InvalidInput before sending a request.
                this.Pipeline.Parameters.TryGetValue("clientId", out clientId);
                object installSource;
                this.Pipeline.Parameters.TryGetValue("installSource", out installSource);
                object dataSourceHref;
                this.Pipeline.Parameters.TryGetValue("dataSourceHref", out dataSourceHref);
                if (dataSourceHref == null || installSource == null || clientId == null)
                {
                    stepResult = "Parameters for request install solution not supplied.";
                    Log.Error("Parameters for request install solution not supplied. Exiting operation.");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());
                    return success;
                }
                Log.Debug($"Parameters passed for method InstallSolutionForJALinkApp, clientId:{clientId}; installSource:{installSource}; dataSourceHref:{dataSourceHref}");

                try
                {
                    // The body looks like {"clientId":…,"installSource":…,"dataSourceHref":…},
                    // with each value converted by Convert.ToString.
                    requestBody = JsonConvert.SerializeObject(
                        new RequestInstallDetails()
                            {
                                ClientId = Convert.ToString(clientId),
                                InstallSource = Convert.ToString(installSource),
                                DataSourceHref = Convert.ToString(dataSourceHref)
                            });
                    Log.Debug("InstallSolutionForJALinkApp payload:" + requestBody);
                }
                catch (Exception exception)
                {
                    Log.Debug($"Unable to parse jsonObject for InstallSolutionForJALinkApp: exception= {exception}");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    return success;
                }

                // Get status url from device using SmartUx
                this.Pipeline.Parameters["setOperation"] = "HttpPost";

                // The POST goes to the install queue path. The response must be JSON with a
                // queueId, which becomes both the step result and the config item value.
                string response = this.XmlRest.SetRawData(
                        this.Pipeline,
                        InstallUrlKickPull,
                        requestBody).Content;

                if (string.IsNullOrEmpty(response))
                {
                    Log.Error("Failed retrieving the install status from device using header for InstallSolutionForJALinkApp");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return success;
                }

                Log.Debug("Response from device for InstallSolution KickPull: " + response.ToString());
                // A response without queueId throws NullReferenceException, which the general
                // handler records and rethrows.
                queueId = JObject.Parse(response)["queueId"].ToString();
                stepResult = queueId;
                this.Pipeline.ConfigItemRequest.Value = queueId;
                success = true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                var strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;

                Log.Info($"The details of the error occured for InstallSolutionForJALinkApp : exception type={ex.GetType().Name}, exception message={ex.Message}");
                this.AddResultDetails(strException);

                // An authorization error whose message names Forbidden or Unauthorized returns
                // false with HttpAuthorizationFailed; any other authorization error is rethrown.
                if (ex.Message.Contains("Forbidden") || ex.Message.Contains("Unauthorized"))
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                }
                else
                {
                    throw;
                }

                stepResult = string.Empty;
                return false;
            }
            catch (EapResourceNotFoundException ex)
            {
                string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;

                Log.Info($"The details of the error occured for InstallSolutionForJALinkApp : exception type={ex.GetType().Name}, exception message={ex.Message}");
                this.AddResultDetails(strException);
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
            }
            catch (EapNetworkException ex)
            {
                string exceptionContent = (ex?.InnerException as EapWebProtocolException)?.Content;
                // The status code is empty when the inner exception is of another type.
                string exceptionStatusCode = (ex?.InnerException as EapWebProtocolException)?.Status.ToString() ?? string.Empty;
                var exceptionReason = (ex?.InnerException as EapWebProtocolException)?.Reason;

                Log.Info($"The details of the error occured for InstallSolutionForJALinkApp : exception type={ex.GetType().Name}, exception message={ex.Message}");
                if (!string.IsNullOrEmpty(exceptionContent))
                {
                    Log.Info(exceptionContent);
                    this.AddResultDetails(exceptionContent);
                }

                // Status codes are compared by their enum name, so a 400 shows as BadRequest and
                // maps to InvalidInput. Every other network failure maps to DeviceError and
                // returns false.
                if (exceptionStatusCode.Equals("BadRequest"))
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                    return false;
                }

                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
            }
            catch (Exception ex)
            {
                Log.Error($"An error occurred for InstallSolutionForJALinkApp: exception type={ex.GetType().Name}, exception message={ex.Message}");
                this.AddingExceptionToResultDetails(ex);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Gets the status of install solution for JALink app.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>True if success</returns>
        private bool GetInstallSolutionKickPullState(out object stepResult)
        {
            bool success = false;
            string state = string.Empty;
            string methodName = "GetInstallSolutionKickPullState";

            stepResult = string.Empty;

            this.WebClientFactory.Create(this.Pipeline.Access.Address);

            string api = string.Empty;

            try
            {
                object queueId;
                this.Pipeline.Parameters.TryGetValue("queueId", out queueId);
                // queueId must be a non-empty string. A value of another type makes the cast throw
                // InvalidCastException, which the general handler rethrows.
                if (string.IsNullOrEmpty((string)queueId))
                {
                    stepResult = "Input parameter QueueId is missing.";
                    Log.Error("Input parameter QueueId is missing. Exiting operation.");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());
                    return success;
                }
                Log.Debug($"GetInstallSolutionKickPullState queueId:{queueId}");

                //this get api for polling
                api = "/hp/device/webservices/ext/pkgmgt/installer/install/queues/" + queueId;

                // The queue id is appended to the path as given, without encoding.
                string responseContent = this.XmlRest.GetRawData(this.Pipeline, api).Content;
                if (string.IsNullOrEmpty(responseContent))
                {
                    Log.Error("Failed retrieving the install status for GetInstallSolutionKickPullState");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return success;
                }

                Log.Debug("Response from device for GetInstallSolutionKickPullState: " + responseContent.ToString());


                // psInDownloading becomes Downloading, psReadyForInstall becomes ReadyForInstall,
                // psFailed becomes Failed, psCompleted becomes Completed, and anything else
                // becomes Unknown. A missing queueState throws and is rethrown.
                state = JObject.Parse(responseContent)["queueState"].ToString();
                switch (state)
                {
                    case "psInDownloading":
                        state = "Downloading";
                        break;
                    case "psReadyForInstall":
                        state = "ReadyForInstall";
                        break;
                    case "psFailed":
                        state = "Failed";
                        break;
                    case "psCompleted":
                        state = "Completed";
                        break;
                    default:
                        state = "Unknown";
                        break;
                }

                JToken outError;
                JObject.Parse(responseContent).TryGetValue("error", out outError);

                // The device's error object is added to the details only when the mapped state is
                // Failed.
                if (outError != null && state == "Failed")
                {
                   this.AddResultDetails(outError.ToString());
                }

                // Reading the state succeeds whatever the state is, so a failed install still
                // returns true with Failed as its result.
                stepResult = state;
                this.Pipeline.ConfigItemRequest.Value = state;
                success = true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (Exception ex)
            {
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Gets the status of install solution for JALink app.
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>True if success</returns>
        private bool GetInstallSolutionKickPullInstallStatus(out object stepResult)
        {
            bool success = false;
            string state = string.Empty;
            string version = string.Empty;
            string methodName = "GetInstallSolutionKickPullInstallStatus";

            stepResult = string.Empty;

            WebClientFactory.Create(this.Pipeline.Access.Address);

            string api = string.Empty;

            try
            {
                object uuid;
                this.Pipeline.Parameters.TryGetValue("UUID", out uuid);
                object requestedVersion;
                this.Pipeline.Parameters.TryGetValue("version", out requestedVersion);
                // version is optional; a blank or missing value skips the comparison below.
                var versionToMatch = requestedVersion?.ToString();

                if (string.IsNullOrEmpty((string)uuid))
                {
                    stepResult = "Input parameter is missing.";
                    Log.Error("Input parameter is missing. Exiting operation.");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                    this.AddResultDetails(stepResult.ToString());
                    return success;
                }
                Log.DebugFormat("GetInstallSolutionKickPullInstallStatus parameters, uuid:{0} version:{1}", uuid, requestedVersion);

                api = "/hp/device/webservices/ext/pkgmgt/installer/install/" + uuid;
                string responseContent = this.XmlRest.GetRawData(this.Pipeline, api).Content;
                // A blank body, or a body without a non-blank state, is reported as DeviceError.
                JObject contentParsed = string.IsNullOrEmpty(responseContent)
                                            ? null
                                            : JObject.Parse(responseContent);
                JToken installState = null;
                contentParsed?.TryGetValue("state", out installState);
                if (string.IsNullOrWhiteSpace(installState?.ToString()))
                {
                    Log.Error("Failed retrieving the install status for GetInstallSolutionKickPullInstallStatus");
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.DeviceError;
                    return success;
                }

                Log.DebugFormat("Response from device for GetInstallSolutionKickPullInstallStatus: {0}", responseContent.ToString());

                version = string.IsNullOrEmpty(responseContent)
                              ? null
                              : (JObject.Parse(responseContent)["version"])
                                    ?.ToString();
                // Versions are compared as exact strings. For example, a request for 2.0 checked
                // against 2.0.0 on the device fails with ValueNotPresent.
                if (!string.IsNullOrWhiteSpace(versionToMatch)
                    && version != versionToMatch)
                {
                    this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                    this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.ValueNotPresent;
                    this.AddResultDetails($"version Mismatch." + $"version queried: {requestedVersion}" + $" version obtained from device: {version}");
                    return success;
                }

                state = string.IsNullOrEmpty(responseContent)
                            ? null
                            : (JObject.Parse(responseContent)["state"])?.ToString();
                // psInProgress becomes InProgress, psFailed and psPermissionsPrompt both become
                // Failed, psCompleted becomes Completed, and anything else becomes Unknown. Only
                // the psPermissionsPrompt case adds its own detail.
                switch (state)
                {
                    case "psInProgress":
                        state = "InProgress";
                        break;
                    case "psFailed":
                        state = "Failed";
                        break;
                    case "psCompleted":
                        state = "Completed";
                        break;
                    case "psPermissionsPrompt":
                        state = "Failed";
                        this.AddResultDetails("Failed with " + state);
                        break;
                    default:
                        state = "Unknown";
                        break;
                }

                JToken outError;
                // contentParsed cannot be null here, because the state check above returns when it
                // is null.
                contentParsed.TryGetValue("error", out outError);

                if (outError != null && state == "Failed")
                {
                    this.AddResultDetails(outError.ToString());
                }

                stepResult = state;
                this.Pipeline.ConfigItemRequest.Value = state;
                success = true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                Log.Error("Caught EapUnauthorizedAccessException in method GetInstallSolutionKickPullInstallStatus: " + ex.StackTrace);
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapResourceNotFoundException ex)
            {
                Log.Error("Caught EapResourceNotFoundException in method GetInstallSolutionKickPullInstallStatus: " + ex.StackTrace);
                this.AddingResourceNotFoundException(ex, methodName);
            }
            catch (Exception ex)
            {
                Log.Error("Caught general exception in method GetInstallSolutionKickPullInstallStatus: " + ex.StackTrace);
                this.AddingExceptionDetails(ex, methodName);
                throw;
            }

            return success;
        }

        /// <summary>
        /// Retrieving solution logs.
        /// </summary>
        /// <param name="stepResult">Log details given in Base64 encoded format.</param>
        /// <returns>A boolean value.</returns>
        public bool GetSolutionLogs(out object stepResult)
        {
            Log.Debug("Begin GetSolutionLogs");
            string methodName = "GetSolutionLogs";
            bool success = false;

            stepResult = string.Empty;

            Dictionary<string, string> content = new Dictionary<string, string>();
            object appId;
            // The appID key is tried first, then appId.
            if (!this.Pipeline.Parameters.TryGetValue(PipelineStepSmartUX.Appid, out appId))
            {
                this.Pipeline.Parameters.TryGetValue("appId", out appId);
            }
            if (appId == null)
            {
                string errorMsg = "Solution UUID needs to be supplied for getting logs.";
                Log.Debug(errorMsg);
                stepResult = "Input parameter appID is missing.";
                this.AddResultDetails(errorMsg);
                this.Pipeline.ConfigItemResponse.Result = McoResultCode.Failed;
                this.Pipeline.ConfigItemResponse.ResultReason = McoResultReason.InvalidInput;
                return success;
            }
            Log.Debug("SolutionLogs- Parameter appId : " + appId.ToString());
            try
            {
                // This GET API will return all the app logs urls as part of the response.
                EapHttpResponseMessage<string> solLogContent = this.XmlRest.GetRawData(this.Pipeline, PipelineStepSmartUX.SolutionLogsurl + appId?.ToString());
                // The appId is appended to the query without encoding. A blank body gives no
                // links.
                JToken diagnosticLogsData = string.IsNullOrEmpty(solLogContent?.Content) ? null : JToken.Parse(solLogContent.Content.ToString());
                // Only the links of the first member are used. SelectToken with errorWhenNoMatch
                // false returns null for a missing path, which becomes an empty array, while a
                // value that is not an array makes the cast throw.
                JArray members = (JArray)diagnosticLogsData?.SelectToken("members[0].links", false) ??
                                    new JArray();

                foreach (JToken member in members)
                {
                    // Each link other than self maps its rel to its href. Two links with the same
                    // rel make Add throw, and the general handler turns that into an Unknown
                    // failure.
                    if (!(member.SelectToken("rel", false)?.ToString()).Equals("self"))
                    {
                        content.Add(member.SelectToken("rel", false)?.ToString(), member.SelectToken("href", false)?.ToString());
                    }
                }

                // No log links leads to ValueNotPresent and a false return.
                if (content.Count == 0)
                {
                    string noDiagnosticAgents = "Given appId doesn’t have diagnosticAgents";
                    Log.Debug(noDiagnosticAgents);
                    this.AddResultDetails(noDiagnosticAgents);
                    stepResult = noDiagnosticAgents;
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                    return success;
                }

                // appId is cast to string here, so a parameter of another type fails in the
                // general handler.
                string encodedLogContent = this.GetSolutionSpecificLogs(content, (string)appId);
                stepResult = encodedLogContent;
                
                this.Pipeline.ConfigItemRequest.Value = encodedLogContent;
                success = true;
            }
            catch (EapResourceNotFoundException ex)
            {
                string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
                Log.Info("The details of the error occured for " + methodName + " : " + strException);
                var exception = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;
                if (exception != null)
                {
                    this.AddResultDetails("exception type : " + ex.GetType().Name + ", HttpStatusCode : " + exception.Status.ToString() + ", content : " + exception.Content);
                    // For the log listing, 404 means NotSupportedByFirmware and 503 means
                    // ItemNotSupportedByCurrentDeviceConfiguration; other codes map to
                    // DeviceError.
                    if (exception.Status == HttpStatusCode.NotFound)
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.NotSupportedByFirmware;
                    }
                    else if (exception.Status == HttpStatusCode.ServiceUnavailable)
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.ItemNotSupportedByCurrentDeviceConfiguration;
                    }
                    else
                    {
                        this.Pipeline.Result = McoResultCode.Failed;
                        this.Pipeline.ResultReason = McoResultReason.DeviceError;
                    }

                    if (!string.IsNullOrEmpty(exception.Content))
                    {
                        Log.Info(exception.Content);
                    }
                }
                else
                {
                    string resultDetails = ex.InnerException is EapWebException
                                               ? (((EapWebException)ex?.InnerException)?.UserMessage ?? "An error occured")
                                               : ex.Message;
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.DeviceError;
                    this.AddResultDetails(resultDetails);
                }
            }
            catch (EapUnauthorizedAccessException ex)
            {
                this.AddUnauthorizedExceptionDetails(ex, methodName);
                throw;
            }
            catch (EapNetworkException ex)
            {
                this.AddingNetworkException(ex, methodName);
            }
            catch (Exception ex)
            {
                // Unlike most handlers in this class, unexpected exceptions here are not rethrown;
                // they become an Unknown failure and a false return.
                string strException = ex.InnerException != null ? " InnerException= " + ex.InnerException.Message : ", message= " + ex.Message;
                stepResult = "Failed retrieving the solution logs";

                string resultDetails = ex.InnerException is EapWebException
                                           ? (((EapWebException)ex?.InnerException)?.UserMessage ?? "An error occured")
                                           : ex.Message;
                this.AddResultDetails(resultDetails);

                Log.Error($"The details of the runtime error occured for method GetSolutionLogs: {strException}, appId: {appId}, exception type={ex.GetType().Name}");
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.Unknown;
            }

            return success;
        }

        /// <summary>
        /// Retrieving individual solution logs 
        /// </summary>
        /// <param name="logPaths">URIs having logs for individual solutions</param>
        /// <param name="requestedAgentId">agentId for which we are requesting logs</param>
        /// <returns>Solution logs encoded in base64</returns>
        public string GetSolutionSpecificLogs(Dictionary<string, string> logPaths, string requestedAgentId)
        {
            // Builds one SolutionLog per link, in dictionary order, and returns them as a JSON
            // array. A failure on one link does not stop the loop.
            List<SolutionLog> solutionLogs = new List<SolutionLog>();
            string status;
            string errorMsg;

            WebClientFactory.Create(this.Pipeline.Access.Address);
            // With the one-second pause per link, n links take at least n seconds.
            foreach (KeyValuePair<string, string> path in logPaths)
            {
                //To avoid networkstream closed exception.
                Thread.Sleep(1000);

                // Type is the link's rel and AgentId is the requested id. The status starts as
                // Failure, so a request that throws keeps it.
                SolutionLog solutionLog = new SolutionLog { AgentId = requestedAgentId, Type = path.Key };
                status = "Failure";
                errorMsg = string.Empty;
                try
                {
                    // The content is fetched as bytes and Base64-encoded. For example, two links
                    // where the second fails give
                    // [{…,"Status":"Success"},{…,"Content":null,"Status":"Failure"}].
                    EapHttpResponseMessage<byte[]> content = this.XmlRest.GetRawDataByte(this.Pipeline, path.Value);
                    solutionLog.Content = Convert.ToBase64String(content.Content);
                    status = "Success";
                }
                catch (EapWebProtocolException ex)
                {
                    // The detail starts with agentId_type so the failed log can be identified.
                    errorMsg = $"{requestedAgentId}_{path.Key} : Failure Details, httpstatus ={ex.Status}, httpreason={ex.Reason}";
                    errorMsg = ex.InnerException != null ? errorMsg + " InnerException= " + ex.InnerException.Message : errorMsg + " Message= " + ex.Message;
                    this.AddResultDetails(errorMsg);
                    Log.Error($"The details of the runtime error occured for method GetSolutionLogDetails: {errorMsg}, exception type={ex.GetType().Name}");
                }
                catch (EapWebException ex)
                {
                    errorMsg = $"{requestedAgentId}_{path.Key} : Failure Details, httpstatus ={ex.Status}, httpreason={ex.Reason}";
                    errorMsg = ex.InnerException != null ? errorMsg + " InnerException= " + ex.InnerException.Message : errorMsg + " Message= " + ex.Message;
                    this.AddResultDetails(errorMsg);
                    Log.Error($"The details of the runtime error occured for method GetSolutionLogDetails: {errorMsg}, exception type={ex.GetType().Name}");
                }
                catch (Exception ex)
                {
                    errorMsg = $"{requestedAgentId}_{path.Key} : Failure Details, exception type=" + ex.GetType().Name + $", agentID={requestedAgentId}";
                    errorMsg = ex.InnerException != null ? errorMsg + " InnerException= " + ex.InnerException.Message : errorMsg + " Message= " + ex.Message;
                    this.AddResultDetails(errorMsg);
                    Log.Error($"The details of the runtime error occured for method GetSolutionLogDetails: {errorMsg}");
                }

                solutionLog.Status = status;
                solutionLogs.Add(solutionLog);
            }

            return JsonConvert.SerializeObject(solutionLogs);
        }

        /// <summary>
        /// Adds exception on Unauthorized access to ResultDetails.
        /// </summary>
        /// <param name="ex">The exception object.</param>
        /// <param name="methodName">Name of the method.</param>
        public void AddUnauthorizedExceptionDetails(EapUnauthorizedAccessException ex, string methodName)
        {
            // The result code changes only when the inner exception is an EapWebProtocolException,
            // which sets HttpAuthorizationFailed. Otherwise only a detail is added: the inner
            // UserMessage, a fallback text, or the message itself. Every caller in this class
            // rethrows afterwards.
            string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
            strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
            Log.Info("The details of the error occured for " + methodName + " : " + strException);
            var exception = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;
            if (exception != null)
            {
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.HttpAuthorizationFailed;
                this.AddResultDetails("exception type : " + ex.GetType().Name + ", HttpStatusCode : " + exception.Status.ToString() + ", content : " + exception.Content);
            }
            else
            {
                string resultDetails = ex.InnerException is EapWebException
                                           ? (((EapWebException)ex?.InnerException)?.UserMessage ?? "An error occured")
                                           : ex.Message;
                this.AddResultDetails(resultDetails);
            }
        }

        /// <summary>
        /// Adds exception on Resource not Found to ResultDetails.
        /// </summary>
        /// <param name="ex">The exception object.</param>
        /// <param name="methodName">Name of the method.</param>
        public void AddingResourceNotFoundException(EapResourceNotFoundException ex, string methodName)
        {
            // A wrapped 404 maps to ValueNotPresent, and every other case, wrapped or not, maps to
            // DeviceError. The result is always marked Failed.
            string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
            strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
            Log.Info("The details of the error occured for " + methodName + " : " + strException);
            var exception = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;
            if (exception != null)
            {
                this.AddResultDetails("exception type : " + ex.GetType().Name + ", HttpStatusCode : " + exception.Status.ToString() + ", content : " + exception.Content);
                if (exception.Status == HttpStatusCode.NotFound)
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.ValueNotPresent;
                }
                else
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.DeviceError;
                }

                if (!string.IsNullOrEmpty(exception.Content))
                {
                    Log.Info(exception.Content);
                }
            }
            else
            {
                string resultDetails = ex.InnerException is EapWebException
                                           ? (((EapWebException)ex?.InnerException)?.UserMessage ?? "An error occured")
                                           : ex.Message;
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
                this.AddResultDetails(resultDetails);
            }
        }

        /// <summary>
        /// Adds exception on Network exception to ResultDetails.
        /// </summary>
        /// <param name="ex">The exception object.</param>
        /// <param name="methodName">Name of the method.</param>
        public void AddingNetworkException(EapNetworkException ex, string methodName)
        {
            // A wrapped 400 maps to InvalidInput, and every other case maps to DeviceError. The
            // result is always marked Failed.
            string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
            strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
            Log.Info("The details of the error occured for " + methodName + " : " + strException);
            var exception = ex.InnerException != null && ex.InnerException is EapWebProtocolException ? (EapWebProtocolException)ex.InnerException : null;
            if (exception != null)
            {
                this.AddResultDetails("exception type : " + ex.GetType().Name + ", HttpStatusCode : " + exception.Status.ToString() + ", content : " + exception.Content);

                if (exception.Status == HttpStatusCode.BadRequest)
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                }
                else
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.DeviceError;
                }

                if (!string.IsNullOrEmpty(exception.Content))
                {
                    Log.Info(exception.Content);
                }
            }
            else
            {
                string resultDetails = ex.InnerException is EapWebException
                                           ? (((EapWebException)ex?.InnerException)?.UserMessage ?? "An error occured")
                                           : ex.Message;
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
                this.AddResultDetails(resultDetails);
            }
        }

        /// <summary>
        /// Adds exception to ResultDetails.
        /// </summary>
        /// <param name="ex">The exception object.</param>
        /// <param name="methodName">Name of the method.</param>
        public void AddingExceptionDetails(Exception ex, string methodName)
        {
            // Adds the type, message and inner message as a detail without touching the result
            // code; the callers in this class call it just before rethrowing.
            string strException = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
            strException = ex.InnerException != null ? strException + " InnerException= " + ex.InnerException.Message : strException;
            this.AddResultDetails(strException);
            Log.Info("The details of the error occured for " + methodName + " : " + strException);
        }

        /// <summary>
        /// JSON shape with uuid, schema and data properties; Schema defaults to a fixed schema
        /// identifier.
        /// </summary>
        internal class ConfigSchema
        {
            [JsonProperty(PropertyName = "uuid")]
            public string UUID { get; set; }

            [JsonProperty(PropertyName = "schema")]
            public string Schema { get; set; } = "http://www.hp.com/schemas/imaging/OXPm/service/solutionregistration/2010/12/13";

            [JsonProperty(PropertyName = "data")]
            public InnerData Data { get; set; }
        }

        /// <summary>
        /// Shape of one package's default config as read in GetSolutionConfig. Data is typed as
        /// object, so any JSON under data is kept and written back unchanged when the list is
        /// serialized.
        /// </summary>
        internal class ConfigSchemaPacman
        {
            [JsonProperty(PropertyName = "uuid")]
            public string UUID { get; set; }

            [JsonProperty(PropertyName = "schema")]
            public string Schema { get; set; }

            [JsonProperty(PropertyName = "data")]
            public object Data { get; set; }
        }

        /// <summary>
        /// Data block of ConfigSchema, with uri, username and password properties.
        /// </summary>
        internal class InnerData
        {
            [JsonProperty(PropertyName = "uri")]
            public string Uri { get; set; }

            [JsonProperty(PropertyName = "username")]
            public string Username { get; set; }

            [JsonProperty(PropertyName = "password")]
            public string Password { get; set; }
        }

        /// <summary>
        /// Set by Extract from the platformType in hpk.xml: linkforweb gives OXPd, linkfordevice
        /// gives Android, and anything else gives NotDetermined.
        /// </summary>
        public enum ConnectrType
        {
            OXPd,

            Android,

            NotDetermined
        }

        /// <summary>
        /// Result of UpdateConnectorWithConfigViaPacMan. IsSuccess is true only when the device
        /// returned a non-blank body, and Results holds that body.
        /// </summary>
        public class JsonResultModel
        {
            public bool IsSuccess { get; set; }

            public string Results { get; set; }
        }

        /// <summary>
        /// Solution record whose JSON names are capitalised (Id, Title and so on) and mapped onto
        /// lower-case properties.
        /// </summary>
        internal class OxpdSolutionsList
        {
            [JsonProperty(PropertyName = "Id")]
            public string id { get; set; }

            [JsonProperty(PropertyName = "Title")]
            public List<SolutionDetail> title { get; set; }

            [JsonProperty(PropertyName = "Description")]
            public List<SolutionDetail> description { get; set; }

            [JsonProperty(PropertyName = "RequestedPosition")]
            public string requestedPosition { get; set; }

            [JsonProperty(PropertyName = "BrowserTarget")]
            public List<BrowserTargetDetail> browserTarget { get; set; }

            [JsonProperty(PropertyName = "Icon")]
            public string icon { get; set; }
        }

        /// <summary>
        /// One localized string. GetSolutionListOxpd serializes lists of these, so they appear in
        /// its JSON with Code and Value keys.
        /// </summary>
        internal class SolutionDetail
        {
            [JsonProperty(PropertyName = "Code")]
            public string code { get; set; }

            [JsonProperty(PropertyName = "Value")]
            public string value { get; set; }
        }

        /// <summary>
        /// Browser target settings: the initial query format string and a list of web application
        /// entries.
        /// </summary>
        internal class BrowserTargetDetail
        {
            [JsonProperty(PropertyName = "InitialPostQueryFormatString")]
            public string initialPostQueryFormatString { get; set; }

            [JsonProperty(PropertyName = "WebApplication")]
            public List<WebApplicationDetail> webApplication { get; set; }
        }

        /// <summary>
        /// Web application entry; NetworkCredentials reuses this same type for its nested entries.
        /// </summary>
        internal class WebApplicationDetail
        {
            [JsonProperty(PropertyName = "Uri")]
            public string uri { get; set; }

            [JsonProperty(PropertyName = "Binding")]
            public string binding { get; set; }

            [JsonProperty(PropertyName = "NetworkCredentials")]
            public List<WebApplicationDetail> networkCredentials { get; set; }
        }

        /// <summary>
        /// Request body for the kick-and-pull install, serialized with camel-case names.
        /// </summary>
        internal class RequestInstallDetails
        {
            [JsonProperty(PropertyName = "clientId")]
            public string ClientId { get; set; }

            [JsonProperty(PropertyName = "installSource")]
            public string InstallSource { get; set; }

            [JsonProperty(PropertyName = "dataSourceHref")]
            public string DataSourceHref { get; set; }
        }

        /// <summary>
        /// Stores the individual solution log content.
        /// </summary>
        internal class SolutionLog
        {
            /// <summary>
            /// Gets or sets the identifier of the solution the logs belong to.
            /// </summary>
            public string AgentId { get; set; }

            /// <summary>
            /// Gets or sets the type of the log.
            /// </summary>
            public string Type { get; set; }

            /// <summary>
            /// Gets or sets the Base64 encoded log content.
            /// </summary>
            public string Content { get; set; }

            /// <summary>
            /// Gets or sets the retrieval status of the log.
            /// </summary>
            public string Status { get; set; }
        }

        /// <summary>
        /// One solution entry, used both to read the device's package list and to build the listing
        /// output. appPresent false marks a licensed solution that is not installed, and
        /// licenseEndDate is the grant date plus the duration.
        /// </summary>
        internal class PacManSolutionsList
        {
            [JsonProperty(PropertyName = "uuid")]
            public string UUID { get; set; }

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "version")]
            public string Version { get; set; }
            [JsonProperty(PropertyName = "description")]
            public string Description { get; set; }

            [JsonProperty(PropertyName = "appPresent")]
            public bool AppPresent { get; set; }

            [JsonProperty(PropertyName = "licenseEndDate")]
            public string LicenseEndDate { get; set; }

            [JsonProperty(PropertyName = "installDate")]
            public string InstallDate { get; set; }
        }

        /// <summary>
        /// License fields, all held as strings. GrantDate is parsed with DateTime.Parse and
        /// DurationInDays with long.Parse when an end date is computed.
        /// </summary>
        internal class LicenseDetails
        {
            [JsonProperty(PropertyName = "licenseId")]
            public string LicenseId { get; set; }

            [JsonProperty(PropertyName = "grantDate")]
            public string GrantDate { get; set; }

            [JsonProperty(PropertyName = "durationInDays")]
            public string DurationInDays { get; set; }

            [JsonProperty(PropertyName = "licenseType")]
            public string LicenseType { get; set; }
        }

        /// <summary>
        /// Wrapper whose License property receives the root element of a license XML document after
        /// it is converted to JSON.
        /// </summary>
        public class License
        {
            [JsonProperty(PropertyName = "License")]
            public LicenseDetails LicenseDetails { get; set; }
        }

        #region Constants

        /// <summary>
        /// Prefix for the absolute URI built in UpdateConnectorWithConfigViaPacMan.
        /// </summary>
        internal const string Scheme = "https://";

        //For Pac Man Service
        internal const string Externalurl = "/hp/device/webservices/ext";
        internal const string Installer = "/pkgmgt/installer";
        internal const string Packages = "/pkgmgt/packages";
        internal const string PackageMgmt = "/pkgmgt/packages/";
        internal const string UnInstallUrl = "/pkgmgt/installer/uninstall?uuid=";
        /// <summary>
        /// Suffix appended to a package path to address its default configuration, used both when
        /// reading and when updating it.
        /// </summary>
        internal const string DefaultConfig = "/defaultConfig";
        /// <summary>
        /// Query fragment appended after the uuid in the uninstall request. It starts with an
        /// ampersand because the uuid argument comes first.
        /// </summary>
        internal const string ClientId = "&clientId=ciJamc";
        internal const string Installurl =
                "/pkgmgt/installer/install?clientId=ciJamc&installSource=isStandardRepository&acceptPermissions=true";

        // For KickPull Install like JALink apps
        internal const string InstallUrlKickPull =
                "/hp/device/webservices/ext/pkgmgt/installer/install/queues";
        /// <summary>
        /// Base path for the per-package install status; GetInstallSolutionKickPullInstallStatus
        /// builds the same path from its own literal.
        /// </summary>
        internal const string InstallUrlKickPullInstallStatus =
                "/hp/device/webservices/ext/pkgmgt/installer/install";
        /// <summary>
        /// Path for the log listing; GetSolutionLogs appends the appId as the value of its
        /// selectSolutionId query.
        /// </summary>
        internal const string SolutionLogsurl =
                "/hp/device/cdm/common/solutionDiagnostics/v1/diagnosticAgents?selectSolutionId=";
        #endregion
    }
}
