/*
 * Bootstraps a connector process by filling the dependency container's default modules, reading a
 * registration key and service location from the installer file name on the command line, and
 * copying the installer version and INI-file settings into the config store. It then resolves
 * every connector module and starts it on a background task. ResolveContainerModules drives the
 * flow, and each static helper scans the same args array on its own for its switch. The INI file
 * is parsed into a dictionary of upper-cased keys, mapped onto config item names, then renamed
 * with a .bak suffix, so GetInitializationFilePath no longer finds it on the next start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Diagnostic;
using System.IO;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base.Web.External;
using IXVEVO.Ralvidor.Common.DependencyInjection;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Connector.Base
{
    [Serializable]
    public class ContainerResolution : IContainerResolution, IDisposable
    {

        #region Fields
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(ContainerResolution));

        /// <summary>
        /// Command-line switches matched by case-insensitive prefix; the value of each is the
        /// argument that follows it.
        /// </summary>
        private const string InstallerParamFilename = "/installerfilename";
        private const string InstallerVersion = "/installerversion";
        private const string InstallerParamIniFile = "/configfile";
        #endregion

        /// <summary>
        /// Requires a non-null container; null or empty args fall back to the process command line.
        /// The returned RunningTask completes once StartAsync has been called on each module and
        /// yields those start tasks, not their completion.
        /// </summary>
        public IContainerResolutionData ResolveContainerModules(string[] args, IContainer container)
        {
            Guard.ArgumentNotNull(container, "container");
            tracer.InfoMsg("Starting with arg count: {0}", null, args?.Length ?? 0);

            container.AddDefaultModules();

            // CPData is resolved first so the argument parsing below can write the registration
            // key and location into it.
            var ret = new ContainerResolutionData()
            {
                CPData = container.Resolve<ICloudProxyData>()
            };

            container.Resolve<IWebAppConfig>().Container = container;
            container.Resolve<IWebApiConfig>().Container = container;

            if ((args == null) || (args.Length == 0))
            {
                tracer.InfoMsg("Command line args not found. Trying Environment.GetCommandLineArgs().");
                // Environment.GetCommandLineArgs includes the executable path as its first
                // element, so args is normally non-empty after this.
                args = Environment.GetCommandLineArgs();
            }

            if (args.Length != 0)
            {
                tracer.InfoMsg("Args list: " + string.Join(", ", args));

                var configFileProvider = container.Resolve<IConfigFile>();
                // GetRegistrationKeyAndRalvidorLocationFromArgs strips ".exe" from the file-name
                // value inside this same array, which the later scans then see.
                GetRegistrationKeyAndRalvidorLocationFromArgs(args, ret);
                UpdateInstallerVersionFromArgs(args, configFileProvider);
                var initializationFilePath = GetInitializationFilePath(args);
                if (initializationFilePath != null)
                {
                    var cmdLineArgs = ParseInstallConfigFile(initializationFilePath);

                    // INI values are written after the installer version, and only keys known to
                    // UpdateConfigFileWithArgs are applied.
                    UpdateConfigFileWithArgs(cmdLineArgs, configFileProvider);

                    // archive install.ini file
                    string oldFilename = initializationFilePath + ".bak";
                    // File.Delete does nothing when the file is absent and clears an older backup,
                    // because File.Move throws if the destination already exists.
                    File.Delete(oldFilename);
                    File.Move(initializationFilePath, oldFilename);
                    tracer.InfoMsg("Renamed ini file from {0} to {1}", null, initializationFilePath, oldFilename);
                }

            }
            else
            {
                tracer.InfoMsg("No command lines args found. Using default configuration.");
            }

            try
            {
                // A resolution failure is logged and not rethrown, so startup continues.
                ret.Modules = container.ResolveAll<IConnectorModule>();
                tracer.InfoMsg("ret.Modules.Count={0}", null, ret.Modules.Count());
            }
            catch (Exception exc)
            {
                tracer.ErrorMsg("Exception in container.ResolveAll, Install issue", exc);

            }

            // Modules are started on a thread-pool thread, so this method returns without waiting;
            // a module whose StartAsync throws synchronously is logged and skipped while the rest
            // still start.
            ret.RunningTask = Task.Run(() =>
            {
                var runningTask = new List<Task>();
                foreach (var mod in ret.Modules)
                {
                    try
                    {
                        tracer.InfoMsg("Starting {0} module", null, mod.GetType().Name);
                        runningTask.Add(mod.StartAsync());
                    }
                    catch (Exception exc)
                    {
                        tracer.ErrorMsg("Exception thrown while starting connector module: {0}", exc, mod.GetType().Name);
                    }
                }
                tracer.InfoMsg("All modules started");
                return runningTask;
            });
            tracer.InfoMsg("Started");
            return ret;
        }

        /// <summary>
        /// Uses the first "/installerversion" switch that has a following argument and stops there
        /// whether or not the value parses. Example: "/installerversion 5.2.1" writes "5.2.1". With
        /// no valid value, an empty existing InstallerVersion is set to the default, and a
        /// non-empty one is kept.
        /// </summary>
        public static void UpdateInstallerVersionFromArgs(string[] args, IConfigFile config)
        {
            if (config == null)
            {
                // don't log the need to return because it will make unit testing logs messy
                return;
            }
            if (args == null)
            {
                tracer.InfoMsg($"Installer arguments are null. Skipping code to update the installer version.");
                return;
            }

            string defaultVersion = "4.1.99999";
            var version = string.Empty;

            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith(InstallerVersion, StringComparison.OrdinalIgnoreCase) || i + 1 >= args.Length)
                {
                    continue;                    
                }
                var strVersion = args[i + 1];

                Version parsedVersion;

                if (Version.TryParse(strVersion, out parsedVersion))
                {
                    // Version.ToString normalises the text, so "05.2" is stored as "5.2".
                    version = parsedVersion.ToString().Trim();
                    break;
                }
                else
                {
                    tracer.WarningMsg($"Unable to parse version '{strVersion}' from args.");
                    break;
                }
            }
            var currentInstallerVersion = config.GetConfigItem("InstallerVersion", string.Empty);

            if (!string.IsNullOrWhiteSpace(version))
            {
                tracer.InfoMsg($"Updating the installer version from '{currentInstallerVersion}' to '{version}'");
                config.SetConfigItem("InstallerVersion", version);
            }
            else
            {
                tracer.InfoMsg("installer version not found.");
                if (string.IsNullOrEmpty(currentInstallerVersion))
                {
                    tracer.InfoMsg($"Updating the installer version from '{currentInstallerVersion}' to '{defaultVersion}'");
                    config.SetConfigItem("InstallerVersion", defaultVersion);
                }
                else
                {
                    tracer.InfoMsg($"Leaving installer version at '{currentInstallerVersion}'");
                }
            }
        }

        /// <summary>
        /// Looks for "/installerfilename" followed by a setup file name whose stem, after the
        /// prefix, is "&lt;guid&gt;_&lt;code&gt;". Example: prefix + "&lt;guid&gt;_XY.exe" loses
        /// ".exe", then the prefix, and splits into the guid, parsed as the registration key, and
        /// "XY", resolved to a URL by JamcFileNameUtilities. CPData is updated only for the values
        /// actually found.
        /// </summary>
        private static void GetRegistrationKeyAndRalvidorLocationFromArgs(string[] args, ContainerResolutionData crData)
        {
            tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() Enter.");

            bool gotRegKey = false;
            bool gotRalvidorLocation = false;
            Uri ralvidorLocationUri = null;
            Guid regKey = Guid.Empty;            

            try
            {
                if (args.Length > 0)
                {
                    tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() found cmd line args.");

                    // each element of args should contain one of the file naming tokens if
                    // the job we were called from.

                    for (int i = 0; i < args.Length; i++)
                    {
                        if (args[i] == null)
                        {
                            // eat the NULL elements
                            continue;
                        }

                        // Windows Installer file name containing reg key and RALVIDOR location?
                        //
                        if (args[i].StartsWith(InstallerParamFilename, StringComparison.CurrentCultureIgnoreCase))
                        {
                            tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() found /installerfilename argument.");

                            if (i + 1 < args.Length && args[i + 1] != null)
                            {
                                tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() found HP_JAMC_Setup_.. argument.");

                                // Remove the .exe
                                //
                                args[i + 1] = args[i + 1].Replace(".exe", "");

                                tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() split out HP_JAMC_Setup_*.exe argument.");

                                // grab the registration key & ralvidor stack code embedded in the file name
                                //
                                string regKeyAndStackCode;
                                if (args[i + 1].Contains("HP_JAMC_Setup_"))
                                {
                                    regKeyAndStackCode = args[i + 1].Trim().Remove(0, ("HP_JAMC_Setup_".Length));
                                }
                                else
                                {
                                    // When the name has no prefix, only its last '_' segment is
                                    // kept as the code. "noregkey" fills the key slot so the split
                                    // still yields two parts, and Guid.TryParse then fails,
                                    // leaving only the location obtainable. Example: "Setup_AB"
                                    // becomes "noregkey_AB".
                                    var splitFileName = args[i + 1].Trim().Split('_');
                                    regKeyAndStackCode = "noregkey_" + splitFileName.Last();
                                }

                                tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() remove HP_JAMC_Setup_ from argument.");
                                tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() reg key + stack code = " + regKeyAndStackCode);

                                string[] splitInfo = regKeyAndStackCode.Split('_');

                                // Any other part count skips this argument and the scan moves on
                                // to the next one.
                                if (splitInfo.Length == 2)
                                {
                                    // interogate the registration key
                                    //
                                    tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() split reg key and stack code");
                                    try
                                    {
                                        gotRegKey = Guid.TryParse(splitInfo[0], out regKey);
                                    }
                                    catch (Exception e)
                                    {
                                        tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs(): Error while parsing registration key. Setting to false instead of erroring out.", e);
                                        gotRegKey = false;
                                    }
                                    tracer.DebugMsg(gotRegKey ? "GetRegistrationKeyAndRalvidorLocationFromArgs() found reg key" : "GetRegistrationKeyAndRalvidorLocationFromArgs() reg key NOT FOUND");

                                    // interogate the stack code
                                    //
                                    var ralvidorLocationCode = splitInfo[1];
                                    if (string.IsNullOrEmpty(ralvidorLocationCode))
                                    {
                                        gotRalvidorLocation = false;
                                        // Each break here and below ends the whole scan at the
                                        // first well-formed file name, whether or not the location
                                        // resolved.
                                        break;
                                    }

                                    tracer.DebugMsg("Found ralvidorLocationCode " + ralvidorLocationCode);
                                    gotRalvidorLocation = true;

                                    // resolve the ralvidor location code to a url
                                    //
                                    ralvidorLocationUri = JamcFileNameUtilities.GetPublicWebUrlByPublicWebUrlCode(ralvidorLocationCode);
                                    // An unknown code yields null, so no location is reported.
                                    if (ralvidorLocationUri == null)
                                    {
                                        gotRalvidorLocation = false;
                                        break;
                                    }

                                    tracer.DebugMsg("Found ralvidorLocationUri " + ralvidorLocationUri);
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (args.Length == 0)
                {
                    tracer.WarningMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() args length == 0.");
                }

                tracer.DebugMsg("GetRegistrationKeyAndRalvidorLocationFromArgs() Exit.");
            }
            catch (ArgumentException argE)
            {
                tracer.ErrorMsg("An Error occurred while trying to parse Registration Key and RALVIDOR Location.", argE);
            }

            // Fields are written only on success, so values already in CPData stay when parsing
            // fails. Only ArgumentException is caught above, and flags set before one is thrown
            // still apply.
            if (gotRegKey)
            {
                tracer.InfoMsg("Found RegistrationKey. Setting CloudProxy.");
                // Guid.ToString gives the lowercase hyphenated form regardless of the case used in
                // the file name.
                crData.CPData.RegistrationKey = regKey.ToString();
            }
            else
            {
                tracer.WarningMsg("Did not find RegistrationKey from command line args.");
            }

            if (gotRalvidorLocation)
            {
                tracer.InfoMsg("Found RalvidorLocation = " + ralvidorLocationUri + ". Setting CloudProxy.");
                crData.CPData.RalvidorLocation = ralvidorLocationUri?.ToString();
            }
            else
            {
                tracer.WarningMsg("Did not find RalvidorLocation from command line args.");
            }
        }

        /// <summary>
        /// Returns the value after "/configfile", combined with the dynamic config directory, only
        /// if that file exists; otherwise returns null. A rooted value replaces the directory,
        /// because Path.Combine returns a rooted second argument as is.
        /// </summary>
        public static string GetInitializationFilePath(string[] args)
        {

            if (args == null)
            {
                tracer.InfoMsg($"Installer arguments are null. Skipping code to parse the file");
                return null;
            }

            string iniFileName = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith(InstallerParamIniFile, StringComparison.OrdinalIgnoreCase) || i + 1 >= args.Length)
                {
                    continue;
                }

                iniFileName = args[i + 1];
                break;
            }

            if(string.IsNullOrEmpty(iniFileName))
            {
                tracer.InfoMsg($"INI file path parameter not found. Skipping code to parse the file");
                return null;
            }

            var configDir = DirectoryFinder.GetDynamicConfigDirectory();
            string filePath = Path.Combine(configDir, iniFileName);

            tracer.InfoMsg("Ini file path: " + filePath);
            if (!File.Exists(filePath))
            {
                tracer.InfoMsg("INI file not found. Skipping code to parse the file");
                return null;
            }

            return filePath;
        }

        /// <summary>
        /// Reads key=value lines and skips blank lines and those starting with '#' or '='. Keys are
        /// trimmed and upper-cased and values trimmed. Splitting at most twice keeps later '=' in
        /// the value, so "a=b=c" gives key A with value "b=c", and "key=" gives an empty value. A
        /// read failure is logged and an empty dictionary is returned.
        /// </summary>
        public static Dictionary<string, string> ParseInstallConfigFile(string filePath)
        {
            var ret = new Dictionary<string, string>();
            try
            {
                var lines = File.ReadAllLines(filePath);

                foreach (var line in lines)
                {
                    tracer.InfoMsg("ini line: '{0}'", null, line);
                    var argumentPair = line.Trim();
                    if (string.IsNullOrWhiteSpace(argumentPair) || argumentPair.StartsWith("#", StringComparison.OrdinalIgnoreCase)
                        || argumentPair.StartsWith("=", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    var arguments = argumentPair.Split(new[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    var key = arguments[0].Trim().ToUpperInvariant();
                    var value = arguments.Length > 1 ? arguments[1].Trim() : string.Empty;
                    // The first occurrence of a key wins, and later duplicates are ignored.
                    if (ret.All(a => a.Key != key))
                    {
                        ret.Add(key, value);
                    }
                }
            }
            catch (Exception exc)
            {
                tracer.WarningMsg("Unable to parse ini file: {0}", exc, filePath);
            }
            return ret;
        }
        /// <summary>
        /// Maps known upper-cased INI keys to config item names and ignores unknown keys. Entries
        /// with a blank key or value are skipped, so they never clear a setting. An exception from
        /// SetConfigItem stops the remaining entries and is logged as a warning.
        /// </summary>
        private static void UpdateConfigFileWithArgs(Dictionary<string, string> installArgs, IConfigFile config)
        {
            try
            {
                string registrationKey = null;
                foreach (var arg in installArgs)
                {
                    if (string.IsNullOrWhiteSpace(arg.Key) || string.IsNullOrWhiteSpace(arg.Value))
                    {
                        continue;
                    }

                    string configKey = null;
                    string value = arg.Value;

                    switch (arg.Key)
                    {
                        case "ENABLEDEFAULTAUTODISCOVERY":
                            configKey = "EnableDefaultAutoDiscovery";
                            bool enableAutoDiscovery;
                            // Only a value that parses as true, case-insensitively, yields "True";
                            // "yes", "1" or invalid text all store "False".
                            value = (bool.TryParse(arg.Value, out enableAutoDiscovery) && enableAutoDiscovery) ? bool.TrueString : bool.FalseString;
                            break;
                        case "FMSLOCATION":
                            configKey = "RalvidorLocation";
                            break;
                        case "REGISTRATIONKEY":
                            // The registration key is held back and written once after the loop,
                            // so the last REGISTRATIONKEY entry is the one stored.
                            registrationKey = arg.Value;
                            break;
                        case "CUSTOMERSETSNMPRETRIES":
                            configKey = "CustomerSetSnmpRetries";
                            break;
                        case "CUSTOMERSETSNMPTIMEOUT":
                            configKey = "CustomerSetSnmpTimeout";
                            break;
                        case "CUSTOMERSETASKFORWORKINTERVAL":
                            configKey = "CustomerSetAskForWorkInterval";
                            break;
                        case "CUSTOMERSETPOSTWORKRESULTINTERVAL":
                            configKey = "CustomerSetPostWorkResultInterval";
                            break;
                        case "CUSTOMERSETINITIALPOLLINGSPREADINTERVAL":
                            configKey = "CustomerSetInitialPollingSpreadInterval";
                            break;
                        case "DEVICELISTURI":
                            configKey = "DeviceListUri";
                            break;
                        case "DEVICERESULTSURI":
                            configKey = "DeviceResultsUri";
                            break;
                        case "DEVICERESULTSURIINTERVAL":
                            configKey = "DeviceResultsUriInterval";
                            break;
                    }

                    if (configKey != null)
                    {
                        config.SetConfigItem(configKey, value);
                        tracer.InfoMsg("Updated config from INI file: {0} = {1}", null, configKey, value);
                    }
                    
                }
                if (!string.IsNullOrWhiteSpace(registrationKey))
                {
                    config.SetConfigItem("RegistrationKey", registrationKey);
                    tracer.InfoMsg("Updated registration key from INI file.");
                }
            }
            catch (Exception exc)
            {
                tracer.WarningMsg("Error trying to update config file", exc);
            }
        }

        #region IDisposable implemnentation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Holds no resources; disposal only writes a debug trace.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            tracer.DebugMsg("ContainerResolution Dispose()");
        }

        #endregion
    }
}
