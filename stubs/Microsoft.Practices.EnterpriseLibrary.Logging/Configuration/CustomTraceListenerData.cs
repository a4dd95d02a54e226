// Stand-in for Enterprise Library's Logging.Configuration.CustomTraceListenerData: a listener class
// of the application's own ("type"), given its other attributes and its formatter.
using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;

namespace Microsoft.Practices.EnterpriseLibrary.Logging.Configuration
{
    public class CustomTraceListenerData : TraceListenerData
    {
        protected override TraceListener CoreBuildTraceListener(LoggingSettings settings)
        {
            Type type = Type.GetType(TypeName, true);
            string initializeData = Attributes["initializeData"];
            var listener = (TraceListener)(string.IsNullOrEmpty(initializeData)
                ? Activator.CreateInstance(type)
                : Activator.CreateInstance(type, initializeData));
            foreach (string key in Attributes.AllKeys)
            {
                if (key != "initializeData" && key != "traceOutputOptions" && key != "filter")
                {
                    listener.Attributes[key] = Attributes[key];
                }
            }

            var custom = listener as CustomTraceListener;
            if (custom != null)
            {
                custom.Formatter = settings.GetFormatter(Formatter);
            }

            return listener;
        }
    }
}
