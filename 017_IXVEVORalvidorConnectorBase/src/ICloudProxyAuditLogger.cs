namespace IXVEVO.Ralvidor.Connector.Base
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the Cloud Proxy Audit Logger Interface.
    /// </summary>
    public interface ICloudProxyAuditLogger
    {
        /// <summary>
        /// Log Proxy Action Audit
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="action">action proxy took</param>
        void LogAction(string componentName, string action);

        /// <summary>
        /// Log Proxy Action Audit
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="action">action proxy took</param>
        /// <param name="data">extra data related to action</param>
        void LogAction(string componentName, string action, IDictionary<string, object> data);

        /// <summary>
        /// Log Proxy Error
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="msg">log message</param>
        void LogError(string componentName, string msg);

        /// <summary>
        /// Log Proxy Error
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="msg">log message</param>
        /// <param name="data">A dictionary of data to supplement a log message</param>
        void LogError(string componentName, string msg, IDictionary<string, object> data);

        /// <summary>
        /// Log Proxy Error
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="msg">log message</param>
        /// <param name="ex">error that caused this error</param>
        void LogError(string componentName, string msg, Exception ex);

        /// <summary>
        /// Log Proxy Error
        /// </summary>
        /// <param name="componentName">name of proxy or module</param>
        /// <param name="msg">log message</param>
        /// <param name="data">A dictionary of data to supplement a log message</param>
        /// <param name="ex">error that caused this error</param>
        void LogError(string componentName, string msg, IDictionary<string, object> data, Exception ex);

        /// <summary>
        /// Log Proxy information
        /// </summary>
        /// <param name="componentName">The component which had the information</param>
        /// <param name="msg">The message</param>
        void LogInfo(string componentName, string msg);
    }
}
