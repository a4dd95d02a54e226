/*
 * Declares a tracing contract with seven severities, Fatal, Critical, Error, Warning, Info, Debug
 * and Verbose. Each severity has the same eight overloads: a plain message, a message with an
 * exception, formatted forms that take one to five arguments plus an exception, and a params form.
 * Each level has its own flag that reports whether it is enabled, and LoggingLevel is a string
 * that can be read or set.
 */
using System;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes an object that writes trace messages at several logging levels
	/// </summary>
	#endregion
    public interface ITracer
    {
		#region Public Properties

        /// <summary>
        /// Read-only name of the source that this tracer writes for.
        /// </summary>
        String Source { get; }

        /// <summary>
        /// There is one flag per severity method group, in the same order as the method groups
        /// below.
        /// </summary>
        bool IsFatalEnabled { get; }
        bool IsCriticalEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsVerboseEnabled { get; }

        /// <summary>
        /// This is typed as a string rather than an enum, so the implementation decides which
        /// values it accepts.
        /// </summary>
        String LoggingLevel { get; set; }

		#endregion

		#region Public Methods

        /// <summary>
        /// A call with only a string binds to this overload rather than the params form, because C#
        /// prefers the candidate that is not expanded.
        /// </summary>
        void Fatal(String message);
        void Fatal(String message, Exception err);
        /// <summary>
        /// In the formatted overloads the exception always comes last, after one to five format
        /// arguments.
        /// </summary>
        void Fatal(String format, object parm1, Exception err);
        void Fatal(String format, object parm1, object parm2, Exception err);
        void Fatal(String format, object parm1, object parm2, object parm3, Exception err);
        void Fatal(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Fatal(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        /// <summary>
        /// This overload has no exception slot. Calls bind here when the last argument is not typed
        /// as an Exception or when there are more than five format arguments, so in those calls an
        /// Exception is only another format argument.
        /// </summary>
        void Fatal(String format, params object[] parameters);

        /// <summary>
        /// Critical and every level after it repeat the Fatal overload set exactly, so the same
        /// binding rules apply to each of them.
        /// </summary>
        void Critical(String message);
        void Critical(String message, Exception err);
        void Critical(String format, object parm1, Exception err);
        void Critical(String format, object parm1, object parm2, Exception err);
        void Critical(String format, object parm1, object parm2, object parm3, Exception err);
        void Critical(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Critical(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Critical(String format, params object[] parameters);

        void Error(String message);
        void Error(String message, Exception err);
        void Error(String format, object parm1, Exception err);
        void Error(String format, object parm1, object parm2, Exception err);
        void Error(String format, object parm1, object parm2, object parm3, Exception err);
        void Error(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Error(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Error(String format, params object[] parameters);

        void Warning(String message);
        void Warning(String message, Exception err);
        void Warning(String format, object parm1, Exception err);
        void Warning(String format, object parm1, object parm2, Exception err);
        void Warning(String format, object parm1, object parm2, object parm3, Exception err);
        void Warning(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Warning(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Warning(String format, params object[] parameters);

        void Info(String message);
        void Info(String message, Exception err);
        void Info(String format, object parm1, Exception err);
        void Info(String format, object parm1, object parm2, Exception err);
        void Info(String format, object parm1, object parm2, object parm3, Exception err);
        void Info(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Info(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Info(String format, params object[] parameters);

        void Debug(String message);
        void Debug(String message, Exception err);
        void Debug(String format, object parm1, Exception err);
        void Debug(String format, object parm1, object parm2, Exception err);
        void Debug(String format, object parm1, object parm2, object parm3, Exception err);
        void Debug(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Debug(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Debug(String format, params object[] parameters);

        void Verbose(String message);
        void Verbose(String message, Exception err);
        void Verbose(String format, object parm1, Exception err);
        void Verbose(String format, object parm1, object parm2, Exception err);
        void Verbose(String format, object parm1, object parm2, object parm3, Exception err);
        void Verbose(String format, object parm1, object parm2, object parm3, object parm4, Exception err);
        void Verbose(String format, object parm1, object parm2, object parm3, object parm4, object parm5, Exception err);
        void Verbose(String format, params object[] parameters);

		#endregion
    }
}
