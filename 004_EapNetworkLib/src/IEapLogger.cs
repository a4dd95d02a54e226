/*
 * Declares a levelled logger running from Verbose to Fatal. Each level has a plain method and a
 * Format variant that takes a format string and arguments. IsDebugEnabled reports whether debug
 * output is on, so callers can test it first.
 */
using System;

namespace EapNetworkLib
{
    public interface IEapLogger
    {
        void Debug(string message);
        void DebugFormat(string message, params object[] args);
        void Error(string message);
        void ErrorFormat(string message, params object[] args);
        void Fatal(string message);
        void FatalFormat(string message, params object[] args);
        void Info(String message);
        void InfoFormat(string message, params object[] args);
        bool IsDebugEnabled { get; }
        void Verbose(string message);
        void VerboseFormat(string message, params object[] args);
        void Warn(string message);
        void WarnFormat(string message, params object[] args);
    }
}
