/*
 * Severity-specific logging that joins a message with key=value pairs from an optional dictionary;
 * error overloads also add the exception's type and message.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public interface ITracingHelper
    {
        ITracer Tracer { get; }
        void LogError(string msg,Exception ex);
        void LogError(string msg, Exception ex, IDictionary<string, object> data);
        void LogInfo(string msg);
        void LogInfo(string msg, IDictionary<string, object> data);
        void LogDebug(string msg);
        void LogDebug(string msg, IDictionary<string, object> data);
    }
}
