// Stand-in for Enterprise Library's IConfigurationSource: configuration sections by name.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public interface IConfigurationSource
    {
        ConfigurationSection GetSection(string sectionName);

        void Add(string sectionName, ConfigurationSection configurationSection);
    }
}
