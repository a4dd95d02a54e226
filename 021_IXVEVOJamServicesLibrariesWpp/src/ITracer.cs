using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Level checks and message methods of the Wpp client's tracer.
    /// </summary>
    internal interface ITracer
    {
        bool IsVerboseEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }
        bool IsFatalEnabled { get; }

        void ErrorMsg(string msg);
        void ErrorMsg(string msg, Exception e);
        void WarningMsg(string msg);
        void InfoMsg(string msg);
        void DebugMsg(string msg);
        void VerboseMsg(string msg);
    }
}
