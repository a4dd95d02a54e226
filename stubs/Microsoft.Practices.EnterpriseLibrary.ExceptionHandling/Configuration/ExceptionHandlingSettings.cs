// Stand-in for Enterprise Library's ExceptionHandling.Configuration.ExceptionHandlingSettings: the
// policies, each a list of exception types with what to do for them.
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    public class ExceptionHandlingSettings : ConfigurationSection
    {
        public const string SectionName = "exceptionHandling";

        public Dictionary<string, List<ExceptionTypeData>> Policies { get; } = new Dictionary<string, List<ExceptionTypeData>>();
    }
}
