// Stand-in for Enterprise Library's Logging.LogWriterFactory: a log writer from the application's
// "loggingConfiguration" section.
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriterFactory
    {
        public ILogWriter Create()
        {
            var settings = ConfigurationManager.GetSection(LoggingSettings.SectionName) as LoggingSettings;
            if (settings == null)
            {
                throw new ConfigurationErrorsException("The \"" + LoggingSettings.SectionName + "\" section is missing.");
            }

            return new LogWriter(settings);
        }
    }
}
