using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Utility
{
    // ITracer is designed to offer the Tracer just the interface of logging levels that are available
    // and that each logging level should contain a version that accepts a plain string, a string with an exception,
    // and a parameterized string with an exception.
    public interface ITracer
    {
        /// <summary>
        /// Check these flags before building expensive messages, so that no formatting work is done
        /// for disabled levels.
        /// </summary>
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
        /// The exception comes before the params array, so format arguments can never be mistaken
        /// for the exception.
        /// </summary>
        void FatalMsg(string format, Exception exception, params object[] parameters);

        /// <summary>
        /// Critical lies between Fatal and Error, and Verbose sits below Debug, giving seven levels
        /// in all.
        /// </summary>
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
