// Stand-in for Enterprise Library's DictionaryConfigurationSource: configuration sections held in memory.
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class DictionaryConfigurationSource : IConfigurationSource
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

        public ConfigurationSection GetSection(string sectionName)
        {
            ConfigurationSection section;
            lock (sections)
            {
                return sections.TryGetValue(sectionName, out section) ? section : null;
            }
        }

        public void Add(string sectionName, ConfigurationSection configurationSection)
        {
            lock (sections)
            {
                sections[sectionName] = configurationSection;
            }
        }

        public bool Contains(string sectionName)
        {
            lock (sections)
            {
                return sections.ContainsKey(sectionName);
            }
        }
    }
}
