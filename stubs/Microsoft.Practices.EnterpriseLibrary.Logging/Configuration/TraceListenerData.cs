// Stand-in for Enterprise Library's Logging.Configuration.TraceListenerData: one configured listener.
// The listenerDataType attribute names the data class, which builds the listener.
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Xml.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public abstract class TraceListenerData
    {
        public string Name { get; set; }

        public string TypeName { get; set; }

        public string Formatter { get; set; }

        public Type ListenerDataType
        {
            get { return GetType(); }
        }

        public NameValueCollection Attributes { get; } = new NameValueCollection();

        public static TraceListenerData FromXml(XElement add)
        {
            string dataTypeName = (string)add.Attribute("listenerDataType");
            if (string.IsNullOrEmpty(dataTypeName))
            {
                throw new System.Configuration.ConfigurationErrorsException("The listener \"" + (string)add.Attribute("name") + "\" has no listenerDataType.");
            }

            var data = (TraceListenerData)Activator.CreateInstance(Type.GetType(dataTypeName, true));
            foreach (XAttribute attribute in add.Attributes())
            {
                switch (attribute.Name.LocalName)
                {
                    case "name":
                        data.Name = attribute.Value;
                        break;
                    case "type":
                        data.TypeName = attribute.Value;
                        break;
                    case "formatter":
                        data.Formatter = attribute.Value;
                        break;
                    case "listenerDataType":
                        break;
                    default:
                        data.Attributes[attribute.Name.LocalName] = attribute.Value;
                        break;
                }
            }

            return data;
        }

        public TraceListener BuildTraceListener(LoggingSettings settings)
        {
            TraceListener listener = CoreBuildTraceListener(settings);
            listener.Name = Name;
            return listener;
        }

        protected abstract TraceListener CoreBuildTraceListener(LoggingSettings settings);
    }
}
