using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Base.Web;
using IXVEVO.Ralvidor.Connector.Base.Web.External;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Deployment.WindowsInstaller.Linq;
using System.Web.Http.Description;

namespace IXVEVO.Ralvidor.Connector.Ext.Web.SDA.External
{
    /// <summary>
    /// Reports the ProductVersion property of the unversioned upgrade installer, or "1.0" when the
    /// file or the property is missing.
    /// </summary>
    public class SoftwareVersionController : BaseExternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(SoftwareVersionController));

        /// <summary>
        /// The path and the existence check are cached for the life of the process. An installer
        /// added or removed later is not noticed until a restart.
        /// </summary>
        static string RunningDirectory;
        static string JamcPath;
        static bool? JamcExist;

        [ApiExplorerSettings(IgnoreApi = true)]
        [HttpGet]
        [Route("software/version")]
        [AllowAnonymousAccess]
        public string Get()
        {
            if (string.IsNullOrWhiteSpace(RunningDirectory))
            {
                RunningDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            if (string.IsNullOrWhiteSpace(JamcPath))
            {
                JamcPath = RunningDirectory + @"\..\IXVEVO Smart Device Agent\HPSmartDeviceAgentUpgrade.msi";
            }

            if (!JamcExist.HasValue)
            {
                JamcExist = System.IO.File.Exists(JamcPath);
            }

            //if we don't find the upgrade file, we return a default version.
            if (!JamcExist.Value)
            {
                Tracer.ErrorMsg($"et=SDA, msg=Unable to find upgrade msi");
                return "1.0";
            }

            // The installer is opened read-only on every call, so each request reads the version
            // fresh while the file path stays cached.
            using (QDatabase db = new QDatabase(JamcPath, DatabaseOpenMode.ReadOnly))
            {
                foreach (var columnValue in db.Properties)
                {
                    if (columnValue.Property == "ProductVersion")
                    {
                        return columnValue.Value;
                    }
                }
                return "1.0";
            }
        }
    }
}
