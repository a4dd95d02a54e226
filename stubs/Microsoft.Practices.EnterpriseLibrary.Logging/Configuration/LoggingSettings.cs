// Stand-in for Enterprise Library's Logging.Configuration.LoggingSettings: the "loggingConfiguration"
// section (listeners, formatters, categorySources, specialSources), read from its XML.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Logging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class LoggingSettings : ConfigurationSection
    {
        public const string SectionName = "loggingConfiguration";

        private readonly List<TraceSourceData> categorySources = new List<TraceSourceData>();
        private readonly Dictionary<string, ILogFormatter> formatters = new Dictionary<string, ILogFormatter>();

        public LoggingSettings()
        {
            TraceListeners = new TraceListenerDataCollection();
        }

        public TraceListenerDataCollection TraceListeners { get; }

        public string DefaultCategory { get; private set; }

        public TraceSourceData AllEvents { get; private set; }

        public TraceSourceData NotProcessed { get; private set; }

        public TraceSourceData Errors { get; private set; }

        public TraceSourceData FindCategorySource(string name)
        {
            return categorySources.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.Ordinal));
        }

        public ILogFormatter GetFormatter(string name)
        {
            ILogFormatter formatter;
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (!formatters.TryGetValue(name, out formatter))
            {
                throw new ConfigurationErrorsException("No formatter named \"" + name + "\" is configured.");
            }

            return formatter;
        }

        protected override void DeserializeSection(XmlReader reader)
        {
            XElement root = XElement.Load(reader);
            DefaultCategory = (string)root.Attribute("defaultCategory");
            XElement listeners = root.Element("listeners");
            if (listeners != null)
            {
                foreach (XElement add in listeners.Elements("add"))
                {
                    TraceListeners.Add(TraceListenerData.FromXml(add));
                }
            }

            XElement formatterElements = root.Element("formatters");
            if (formatterElements != null)
            {
                foreach (XElement add in formatterElements.Elements("add"))
                {
                    formatters[(string)add.Attribute("name")] = CreateFormatter(add);
                }
            }

            XElement categories = root.Element("categorySources");
            if (categories != null)
            {
                foreach (XElement add in categories.Elements("add"))
                {
                    categorySources.Add(new TraceSourceData(add));
                }
            }

            XElement special = root.Element("specialSources");
            if (special != null)
            {
                AllEvents = Special(special, "allEvents");
                NotProcessed = Special(special, "notProcessed");
                Errors = Special(special, "errors");
            }
        }

        private static TraceSourceData Special(XElement special, string name)
        {
            XElement element = special.Element(name);
            return element == null ? null : new TraceSourceData(element);
        }

        private static ILogFormatter CreateFormatter(XElement add)
        {
            string typeName = (string)add.Attribute("type");
            Type type = string.IsNullOrEmpty(typeName) ? typeof(TextFormatter) : Type.GetType(typeName, true);
            if (type == typeof(TextFormatter))
            {
                return new TextFormatter((string)add.Attribute("template"));
            }

            return (ILogFormatter)Activator.CreateInstance(type);
        }
    }
}
