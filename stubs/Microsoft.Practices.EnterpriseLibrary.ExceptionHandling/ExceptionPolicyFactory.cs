// Stand-in for Enterprise Library's ExceptionHandling.ExceptionPolicyFactory: an exception manager
// from the exception-handling section of a configuration source.
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class ExceptionPolicyFactory
    {
        private readonly IConfigurationSource configurationSource;

        public ExceptionPolicyFactory(IConfigurationSource configurationSource)
        {
            this.configurationSource = configurationSource;
        }

        public ExceptionManager CreateManager()
        {
            var settings = configurationSource.GetSection(ExceptionHandlingSettings.SectionName) as ExceptionHandlingSettings;
            if (settings == null)
            {
                throw new ConfigurationErrorsException("The \"" + ExceptionHandlingSettings.SectionName + "\" section is missing.");
            }

            var policies = new Dictionary<string, IList<ExceptionPolicyEntry>>();
            foreach (KeyValuePair<string, List<ExceptionTypeData>> policy in settings.Policies)
            {
                var entries = new List<ExceptionPolicyEntry>();
                foreach (ExceptionTypeData data in policy.Value)
                {
                    var handlers = new List<IExceptionHandler>();
                    if (data.LogCategories.Count > 0)
                    {
                        handlers.Add(new LoggingExceptionHandler(data.LogCategories));
                    }

                    entries.Add(new ExceptionPolicyEntry(data.ExceptionType, data.PostHandlingAction, handlers));
                }

                policies[policy.Key] = entries;
            }

            return new ExceptionManager(policies);
        }
    }
}
