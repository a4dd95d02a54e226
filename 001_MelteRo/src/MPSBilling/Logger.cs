/*
 * Configures log4net from EapLogConfig.xml beside the module file on the first Logger
 * construction, and exposes one shared static ILog.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;

namespace MPSBilling
{
    public class Logger
    {
        public static readonly ILog mpsBillingLog = LogManager.GetLogger("EapMPSBillingNetworkLib");
        protected static bool loggingInitialized = false;
        const string log4NetFilename = "EapLogConfig.xml";

        public Logger()
        {
            // The flag is set only after configuration succeeds, so a missing file throws here and
            // a later Logger tries again.
            if (!loggingInitialized)
            {
                InitializeLogging();
                loggingInitialized = true;
            }
        }

        void InitializeLogging()
        {
            var path = GetModulePath(this);
            path = path + log4NetFilename;
            if (!File.Exists(path))
            {
                throw new EapMPSBillingNetworkException(
                        "Corrupted installation.  Can't find file: " + path);
            }
            XmlConfigurator.Configure(new FileInfo(path));
            mpsBillingLog.Info("Eap MPS Billing Network Library Initialized");
        }
        string GetModulePath(object caller)
        {
            var module = caller.GetType().Module;
            // With no backslash, -1 + 1 = 0 gives an empty directory, so the file is looked up by
            // its bare name.
            var last = module.FullyQualifiedName.LastIndexOf("\\", StringComparison.Ordinal);
            return module.FullyQualifiedName.Substring(0, last + 1);
        }
    }
}
