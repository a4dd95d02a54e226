using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Base.Web.External;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.External
{
    /// <summary>
    /// A controller handling external access to the Sda V4 Software Version.  
    /// </summary>
    public class SoftwareVersionV4Controller : BaseExternalController
    {
        /// <summary>
        /// These three values are cached in statics for the life of the process, so the existence
        /// check runs once; a package installed or removed later is not seen until restart.
        /// </summary>
        static bool? JamcExist = null;
        static string JamcPath;
        static string RunningDirectory;

        /// <summary>
        /// Get the SDA V4 Software Version
        /// </summary>
        /// <returns>Software Version string</returns>
        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("v4/software/version")]
        [AllowAnonymousAccess]
        public string Get()
        {
            if (string.IsNullOrWhiteSpace(RunningDirectory))
            {
                RunningDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            if (string.IsNullOrWhiteSpace(JamcPath))
            {
                JamcPath = RunningDirectory +  @"\..\IXVEVO Smart Device Agent\v4\HPSmartDeviceAgentUpgrade.msi";
            }

            if (!JamcExist.HasValue)
            {
                // Computed once; later calls reuse the cached result even if the file appears
                // afterwards.
                JamcExist = File.Exists(JamcPath);
            }

            if (!JamcExist.Value)
            {
                Tracer.ErrorMsg("et=SDA, msg=Unable to find upgrade msi");
                // A missing package reports "1.0" instead of failing the request.
                return "1.0";
            }

            // The package is opened read-only and disposed on every call, so only the lookup, not
            // the version, is cached.
            using (QDatabase database = new QDatabase(JamcPath, DatabaseOpenMode.ReadOnly))
            {
                foreach (var prop in database.Properties)
                {
                    if (prop.Property == "ProductVersion")
                    {
                        return prop.Value;
                    }
                }

                // A package without a ProductVersion property also reports "1.0".
                return "1.0";
            }
        }
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareVersionController));
    }
}
