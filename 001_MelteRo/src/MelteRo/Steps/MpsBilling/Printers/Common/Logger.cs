/*
 * Sets up log4net once per process from EapLogConfig.xml, found in the folder of the module that
 * holds the instance's type, and exposes the shared mpsBillingLog logger. The first constructor
 * call reads the config and sets a static flag, so later instances skip the setup.
 */
using System;
using System.IO;
using System.Reflection;
using EapNetworkLib;
using log4net;


namespace MelteRo.Steps.MpsBilling.Printers.Common
{
    using System;
    using System.Xml.Serialization;




    /// <summary>Logger.cs</summary>

    public class Logger
    {

        protected static bool loggingInitialized = false;

        private const string log4NetFilename = "EapLogConfig.xml";

        public readonly static ILog mpsBillingLog = LogManager.GetLogger("EapMPSBillingNetworkLib");

        public Logger()
        {
            // Setup protocol logging only once
            if (!Logger.loggingInitialized)
            {
                this.InitializeLogging();
                Logger.loggingInitialized = true;
            }
        }

        /// <summary>
        /// Initialize logging for this namespace.
        /// </summary>
        private void InitializeLogging()
        {
            string configFilename = GetModulePath(this);
            configFilename += Logger.log4NetFilename;

            // A missing config file stops construction with EapMPSBillingNetworkException, and the
            // flag stays false, so the next constructor call tries again.
            if (!File.Exists(configFilename))
            {
                const string reason = "Corrupted installation.  Can't find file: ";
                throw new EapMPSBillingNetworkException(reason + configFilename);
            }
            log4net.Config.XmlConfigurator.Configure(new FileInfo(configFilename));
            mpsBillingLog.Info("Eap MPS Billing Network Library Initialized");
        }

        private string GetModulePath(object caller)
        {
            Module module = caller.GetType().Module;

            // Strip off the file name
            int start = module.FullyQualifiedName.LastIndexOf("\\", StringComparison.Ordinal);
            // Keeps everything up to and including the last backslash; with no backslash the index
            // is -1 and the folder part is empty.
            string fqn = module.FullyQualifiedName.Substring(0, start + 1);

            return fqn;
        }
    }
}
