using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Logging facade specific to the CloudProxy
    /// </summary>
    public class CloudProxyAuditLogger : ICloudProxyAuditLogger
    {
        /// <summary>
        /// Logger name passed to the tracer created by the public constructor.
        /// </summary>
        private const string AuditLoggerName = "CloudProxyAuditLogger";

        // Instrumentation fields
        private ITracingHelper helper;
        /// <summary>
        /// Fixed at construction and attached to every entry, as are hostname and the component
        /// name.
        /// </summary>
        private Guid proxyId;
        private string hostname;

        /// <summary>
        /// Construct a new instance of CloudProxyAuditLogger
        /// </summary>
        /// <param name="cloudProxyData">Cloudproxy data to get information about the proxy</param>
        public CloudProxyAuditLogger(ICloudProxyData cloudProxyData)
            : this(new TracingHelper(InstrumentationFactory.CreateTracer(AuditLoggerName, typeof(CloudProxyAuditLogger))),
                  cloudProxyData, new LocalNetworkInfo().HostName)
        {
        }

        /// <summary>
        /// Construct a new instance of CloudProxyAuditLogger
        /// </summary>
        /// <param name="helper">Instrumentation helper object</param>
        /// <param name="cloudProxyData">Cloudproxy data to get information about the proxy</param>
        internal CloudProxyAuditLogger(ITracingHelper helper, ICloudProxyData cloudProxyData, string hostname)
        {
            Guard.ArgumentNotNull(helper, "helper");
            this.helper = helper;

            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            // ConnectorGuid is read once here, so later changes to cloudProxyData are not
            // reflected in entries.
            this.proxyId = cloudProxyData.ConnectorGuid;

            // Rejected when null because it is written into every entry.
            Guard.ArgumentNotNull(hostname, "hostname");
            this.hostname = hostname;
        }

        /// <summary>
        /// Construct a new instance of CloudProxyAuditLogger
        /// </summary>
        /// <param name="helper">Instrumentation helper object</param>
        /// <param name="proxyId">Proxy id</param>
        /// <param name="hostname">Host machine name</param>
        internal CloudProxyAuditLogger(ITracingHelper helper, Guid proxyId, string hostname)
        {
            Guard.ArgumentNotNull(helper, "helper");
            this.helper = helper;

            Guard.ArgumentNotNull(hostname, "hostname");
            this.hostname = hostname;

            // A Guid cannot be null, so no guard is needed here; an empty Guid is accepted as
            // given.
            this.proxyId = proxyId;
        }

        /// <summary>
        /// Logs an action
        /// </summary>
        /// <param name="action">The action being logged</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "common logger library")]
        public void LogAction(string componentName, string action)
        {
            this.LogAction(componentName, action, null);
        }

        /// <summary>
        /// Logs an action
        /// </summary>
        /// <param name="action">The action being logged</param>
        /// <param name="data">Additional information to log with the action</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "common logger library")]
        public void LogAction(string componentName, string action, IDictionary<string, object> data)
        {
            // A null or empty action writes nothing, and the data is then dropped too.
            if (!string.IsNullOrEmpty(action))
            {
                // The action is logged as an "Action" field with no message text.
                this.WriteLogWithCommonData((d) => helper.LogInfo(null, d), componentName, new KeyValuePair<string, string>("Action", action), data);
            }
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="msg">Message to log</param>
        public void LogError(string componentName, string msg)
        {
            this.LogError(componentName, msg, null, null);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="ex">Exception to log</param>
        public void LogError(string componentName, string msg, Exception ex)
        {
            this.LogError(componentName, msg, null, ex);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="data">Additional information to log with the error</param>
        public void LogError(string componentName, string msg, IDictionary<string, object> data)
        {
            this.LogError(componentName, msg, data, null);
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        /// <param name="msg">Message to log</param>
        /// <param name="data">Additional information to log with the error</param>
        /// <param name="ex">Exception to log</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "common logger library")]
        public void LogError(string componentName, string msg, IDictionary<string, object> data, Exception ex)
        {
            // A null or empty message writes nothing, even when an exception is given.
            if (!string.IsNullOrEmpty(msg))
            {
                this.WriteLogWithCommonData((d) => helper.LogError(null, ex, d), componentName, new KeyValuePair<string, string>("Error", msg), data);
            }
        }

        /// <summary>
        /// Logs general information about the proxy.
        /// </summary>
        /// <param name="msg">Message to log</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "common logger library")]
        public void LogInfo(string componentName, string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                // The message is the entry text here. The default label has a null key, so no
                // label field is added.
                this.WriteLogWithCommonData((d) => helper.LogInfo(msg, d), componentName, new KeyValuePair<string, string>(), null);
            }
        }

        /// <summary>
        /// Writes a log with the common additional proxy data (hostname, proxyId, and componentName).
        /// </summary>
        /// <param name="action">Logging action to execute</param>
        /// <param name="component">The component name</param>
        /// <param name="label">The label and message to use</param>
        /// <param name="data">Additional data to log</param>
        private void WriteLogWithCommonData(Action<IDictionary<string, object>> action, string component, KeyValuePair<string, string> label, IDictionary<string, object> data)
        {
            // A null component name is logged as "CloudProxy".
            Dictionary<string, object> commonData = new Dictionary<string, object>() {
                    { "Component", component ?? "CloudProxy" },
                    { "Hostname", hostname },
                    { "ProxyId", proxyId }
                };

            // A label cannot replace Component, Hostname or ProxyId, and a label with a null key
            // is skipped.
            if (label.Key != null && !commonData.ContainsKey(label.Key))
            {
                commonData.Add(label.Key, label.Value);
            }

            action(TracingHelper.Merge(commonData, data));
        }
    }
}
