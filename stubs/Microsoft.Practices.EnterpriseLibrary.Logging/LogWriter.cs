// Stand-in for Enterprise Library's Logging.LogWriter: sends each entry to the listeners of its
// categories (each listener once), of the allEvents source, and of the notProcessed source for
// categories that have no source; a source's switchValue filters by severity. A failing listener
// is reported to the errors source.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriter : ILogWriter, IDisposable
    {
        private readonly LoggingSettings settings;
        private readonly Dictionary<string, TraceListener> listeners = new Dictionary<string, TraceListener>();

        public LogWriter(LoggingSettings settings)
        {
            this.settings = settings;
        }

        public void Write(LogEntry log)
        {
            var targets = new List<TraceListener>();
            var sources = new List<TraceSourceData>();
            foreach (string category in log.Categories)
            {
                TraceSourceData source = settings.FindCategorySource(category);
                sources.Add(source ?? settings.NotProcessed);
            }

            if (log.Categories.Count == 0 && settings.DefaultCategory != null)
            {
                sources.Add(settings.FindCategorySource(settings.DefaultCategory) ?? settings.NotProcessed);
            }

            sources.Add(settings.AllEvents);
            foreach (TraceSourceData source in sources)
            {
                if (source == null || !source.ShouldTrace(log.Severity))
                {
                    continue;
                }

                foreach (string listenerName in source.ListenerNames)
                {
                    TraceListener listener = GetListener(listenerName);
                    if (!targets.Contains(listener))
                    {
                        targets.Add(listener);
                    }
                }
            }

            foreach (TraceListener listener in targets)
            {
                try
                {
                    lock (listener)
                    {
                        listener.TraceData(new TraceEventCache(), string.Join(", ", log.Categories), log.Severity, log.EventId, log);
                        listener.Flush();
                    }
                }
                catch (Exception ex)
                {
                    ReportError(listener.Name, ex);
                }
            }
        }

        public void Dispose()
        {
            lock (listeners)
            {
                foreach (TraceListener listener in listeners.Values)
                {
                    listener.Dispose();
                }

                listeners.Clear();
            }
        }

        private TraceListener GetListener(string name)
        {
            lock (listeners)
            {
                TraceListener listener;
                if (!listeners.TryGetValue(name, out listener))
                {
                    TraceListenerData data = settings.TraceListeners.Get(name);
                    if (data == null)
                    {
                        throw new InvalidOperationException("No listener named \"" + name + "\" is configured.");
                    }

                    listener = data.BuildTraceListener(settings);
                    listeners[name] = listener;
                }

                return listener;
            }
        }

        private void ReportError(string listenerName, Exception ex)
        {
            TraceSourceData errors = settings.Errors;
            if (errors == null)
            {
                return;
            }

            var entry = new LogEntry
            {
                Severity = TraceEventType.Error,
                Title = "Logging error",
                Message = "The listener \"" + listenerName + "\" failed: " + ex
            };
            entry.Categories.Add(errors.Name);
            foreach (string name in errors.ListenerNames)
            {
                if (name == listenerName)
                {
                    continue;
                }

                try
                {
                    TraceListener listener = GetListener(name);
                    lock (listener)
                    {
                        listener.TraceData(new TraceEventCache(), errors.Name, TraceEventType.Error, 0, entry);
                        listener.Flush();
                    }
                }
                catch (Exception)
                {
                    // Nothing is left to report a failing error listener to.
                }
            }
        }
    }
}
