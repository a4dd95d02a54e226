// Stand-in for Enterprise Library's Logging.Configuration.TraceSourceData: a category (or special
// source), the level its switchValue lets through, and the names of its listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class TraceSourceData
    {
        private readonly SourceSwitch sourceSwitch;

        public TraceSourceData(XElement element)
        {
            Name = (string)element.Attribute("name");
            string level = (string)element.Attribute("switchValue");
            sourceSwitch = new SourceSwitch(Name ?? string.Empty)
            {
                Level = string.IsNullOrEmpty(level) ? SourceLevels.All : (SourceLevels)Enum.Parse(typeof(SourceLevels), level, true)
            };
            XElement listeners = element.Element("listeners");
            ListenerNames = listeners == null
                ? new List<string>()
                : listeners.Elements("add").Select(a => (string)a.Attribute("name")).ToList();
        }

        public string Name { get; }

        public IList<string> ListenerNames { get; }

        public bool ShouldTrace(TraceEventType eventType)
        {
            return sourceSwitch.ShouldTrace(eventType);
        }
    }
}
