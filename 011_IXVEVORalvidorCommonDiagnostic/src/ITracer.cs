/*
 * Severity-level tracing contract with seven levels, from Fatal down to Verbose. Each level has an
 * enabled flag and three message overloads: plain text, text with an exception, and a format
 * string with an exception and arguments. Callers can read a flag before building a costly
 * message.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    using System;

    public interface ITracer
    {
        /// <summary>
        /// Team tag that Log4NetTracer puts in front of every message unless it is Unknown.
        /// </summary>
        TDTeam Team { get; }

        bool IsFatalEnabled { get; }
        bool IsCriticalEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsVerboseEnabled { get; }

        
        void FatalMsg(string nonLocalizedText);
        void FatalMsg(string nonLocalizedText, Exception exception);
        /// <summary>
        /// The exception may be null, and TracerExtensions relies on that for its format-only
        /// shortcuts.
        /// </summary>
        void FatalMsg(string format, Exception exception, params object[] parameters);

        void CriticalMsg(string nonLocalizedText);
        void CriticalMsg(string nonLocalizedText, Exception exception);
        void CriticalMsg(string format, Exception exception, params object[] parameters);

        void ErrorMsg(string nonLocalizedText);
        void ErrorMsg(string nonLocalizedText, Exception exception);
        void ErrorMsg(string format, Exception exception, params object[] parameters);

        void WarningMsg(string nonLocalizedText);
        void WarningMsg(string nonLocalizedText, Exception exception);
        void WarningMsg(string format, Exception exception, params object[] parameters);

        void InfoMsg(string nonLocalizedText);
        void InfoMsg(string nonLocalizedText, Exception exception);
        void InfoMsg(string format, Exception exception, params object[] parameters);

        void DebugMsg(string nonLocalizedText);
        void DebugMsg(string nonLocalizedText, Exception exception);
        void DebugMsg(string format, Exception exception, params object[] parameters);

        void VerboseMsg(string nonLocalizedText);
        void VerboseMsg(string nonLocalizedText, Exception exception);
        void VerboseMsg(string format, Exception exception, params object[] parameters);
    }
}
