using IXVEVO.Ralvidor.Common.Diagnostic;

using IXVEVO.Ralvidor.Common.Http;

using IXVEVO.Ralvidor.Common.Utility;

using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Writes audit entries through one tracer named by AuditLoggerName. Entries from the common
    /// path carry Component, Hostname and ProxyId fields, and communication entries carry none of
    /// them.
    /// </summary>
    public class CommunicationAuditLogger : ICommunicationAuditLogger
    {
        /// <summary>
        /// 将配置改为与正常日志一致（即“CommunicationAuditLogger”）
        /// </summary>
        private const string AuditLoggerName = "CommunicationAuditLogger";
        private ITracingHelper helper;
        private Guid proxyId;
        private string hostname;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationAuditLogger"/> class.
        /// </summary>
        /// <param name="cloudProxyData">The cloud proxy data.</param>
        public CommunicationAuditLogger(ICloudProxyData cloudProxyData)
            : this(new TracingHelper(InstrumentationFactory.CreateTracer(AuditLoggerName, typeof(CommunicationAuditLogger))), cloudProxyData, new LocalNetworkInfo().HostName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationAuditLogger"/> class.
        /// </summary>
        /// <param name="helper">The helper.</param>
        /// <param name="cloudProxyData">The cloud proxy data.</param>
        /// <param name="hostname">The hostname.</param>
        internal CommunicationAuditLogger(ITracingHelper helper, ICloudProxyData cloudProxyData, string hostname)
        {
            Guard.ArgumentNotNull(helper, "helper");
            this.helper = helper;

            Guard.ArgumentNotNull(cloudProxyData, "cloudProxyData");
            // The connector id is read once here, so every later entry carries the value held at
            // construction.
            this.proxyId = cloudProxyData.ConnectorGuid;

            // A null host name is rejected at construction rather than being written as a missing
            // Hostname field on every entry.
            Guard.ArgumentNotNull(hostname, "hostname");
            this.hostname = hostname;
        }


        #region ICommunicationAuditLogger Members

        /// <summary>
        /// 记录动作.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="action">The action.</param>
        public void LogAction(string componentName, string action)
        {
            LogAction(componentName, action, null);
        }

        /// <summary>
        /// 记录动作.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="action">The action.</param>
        /// <param name="data">The data.</param>
        public void LogAction(string componentName, string action, IDictionary<string, object> data)
        {
            // A null or empty action writes nothing at all; the same rule holds for the message in
            // LogError, LogInfo and LogInfoWithoutCommonData.
            if (!string.IsNullOrEmpty(action))
            {
                // The message argument is null here, so the action text appears only as the
                // "Action" field of the entry.
                WriteLogWithCommonData(d => helper.LogInfo(null, d), componentName, new KeyValuePair<string, string>("Action", action), data);
            }
        }

        /// <summary>
        /// 错误日志.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="msg">The error message.</param>
        public void LogError(string componentName, string msg)
        {
            LogError(componentName, msg, null, null);
        }

        /// <summary>
        /// 错误日志.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="msg">The error message.</param>
        /// <param name="ex">The exception.</param>
        public void LogError(string componentName, string msg, Exception ex)
        {
            LogError(componentName, msg, null, ex);
        }

        /// <summary>
        /// 错误日志.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="msg">The error message.</param>
        /// <param name="data">The data.</param>
        public void LogError(string componentName, string msg, IDictionary<string, object> data)
        {
            LogError(componentName, msg, data, null);
        }

        /// <summary>
        /// 错误日志.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="msg">The error message.</param>
        /// <param name="data">The data.</param>
        /// <param name="ex">The exception.</param>
        public void LogError(string componentName, string msg, IDictionary<string, object> data, Exception ex)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                // The exception is passed on even when null, but nothing is logged unless msg has
                // text.
                WriteLogWithCommonData(d => helper.LogError(null, ex, d), componentName, new KeyValuePair<string, string>("Error", msg), data);
            }
        }

        /// <summary>
        /// 信息日志.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="msg">The message.</param>
        public void LogInfo(string componentName, string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                // A default KeyValuePair has a null Key, so no label field is added and the text
                // travels as the message itself.
                WriteLogWithCommonData(d => helper.LogInfo(msg, d), componentName, default(KeyValuePair<string, string>), null);
            }
        }

        /// <summary>
        /// 记录通信日志
        /// </summary>
        /// <param name="msg"></param>
        public void LogInfoWithoutCommonData(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                WriteLogWithoutCommonData(d => helper.LogInfo(msg, d), default(KeyValuePair<string, string>), null);
            }
        }
        /// <summary>
        /// 记录HTTP通信日志
        /// </summary>
        /// <param name="componentName"></param>
        /// <param name="address"></param>
        /// <param name="action"></param>
        /// <param name="payload"></param>
        public void LogHttpCommunication(string componentName, string address, string action, string payload)
        {
            // With address "a", action "GET" and payload "x" this gives "HTTP
            // Communication:Address=a:Action=GET:Payload=x". A null part renders as an empty
            // string.
            var msg = $"HTTP Communication:Address={address}:Action={action}:Payload={payload}";
            // This goes through the path without common fields, so the entry carries no Component,
            // Hostname or ProxyId.
            LogInfoWithoutCommonData(msg);
        }
        #endregion

        private void WriteLogWithCommonData(Action<IDictionary<string, object>> action, string component, KeyValuePair<string, string> label, IDictionary<string, object> data)
        {
            IDictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "Component", component ?? "CloudProxy" },
                { "Hostname", this.hostname },
                { "ProxyId", this.proxyId },

            };
            // The label is skipped when its key matches one of the common keys, so a label can
            // never replace Component, Hostname or ProxyId.
            if (label.Key != null && !dictionary.ContainsKey(label.Key))
            {
                dictionary.Add(label.Key, label.Value);
            }

            // Caller data is combined with the common fields by TracingHelper.Merge before the
            // entry is written.
            action(TracingHelper.Merge(dictionary, data));
        }

        /// <summary>
        /// Static because it uses no instance state; no host name or connector id can reach these
        /// entries.
        /// </summary>
        private static void WriteLogWithoutCommonData(Action<IDictionary<string, object>> action, KeyValuePair<string, string> label, IDictionary<string, object> data)
        {
            IDictionary<string, object> dictionary = new Dictionary<string, object>();
            if (label.Key != null && !dictionary.ContainsKey(label.Key))
            {
                dictionary.Add(label.Key, label.Value);
            }

            action(TracingHelper.Merge(new Dictionary<string, object>(), data));
        }
    }
}
