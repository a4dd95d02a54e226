// Stand-in for Enterprise Library's ConfigurationSourceBuilder: sections built in code (through the
// fluent extensions of the other blocks) and then copied into a configuration source.
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class ConfigurationSourceBuilder
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

        public void AddSection(string sectionName, ConfigurationSection section)
        {
            sections[sectionName] = section;
        }

        public ConfigurationSection Get(string sectionName)
        {
            ConfigurationSection section;
            return sections.TryGetValue(sectionName, out section) ? section : null;
        }

        public void UpdateConfigurationWithReplace(IConfigurationSource configurationSource)
        {
            foreach (KeyValuePair<string, ConfigurationSection> section in sections)
            {
                configurationSource.Add(section.Key, section.Value);
            }
        }
    }
}
