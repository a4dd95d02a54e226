using System;
using System.IO;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 022's logger and exception policies, writing through the listeners of App.config:
    /// GeneralLog to 022's DebugTraceListener file, AuditLog to a flat file; LogMode is RELEASE.
    /// </summary>
    public class ExceptionAndLoggingTests
    {
        private static string ReadLog(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, name);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        [Fact]
        public void ErrorsGoToTheAuditLogAndInformationIsDroppedOutsideDebugMode()
        {
            string error = "error-" + Guid.NewGuid();
            string info = "info-" + Guid.NewGuid();
            string trace = "trace-" + Guid.NewGuid();

            NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, error);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, info);
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.FunctionEntryExit, trace);

            string audit = ReadLog("nordavo-audit.log");
            Assert.Contains("[Error] AuditLog: " + error, audit);
            Assert.DoesNotContain(info, audit + ReadLog("nordavo-general.log"));
            Assert.DoesNotContain(trace, audit + ReadLog("nordavo-general.log"));
        }

        [Fact]
        public void PoliciesLogTheExceptionThenRethrowOrThrow()
        {
            var notified = new InvalidOperationException("notify-" + Guid.NewGuid());
            var thrown = new ArgumentException("throw-" + Guid.NewGuid());

            // Callers of other versions name the notify-rethrow policy otherwise (LogAndNotify).
            Assert.True(NordaVoExceptionAndLogger.HandleException(notified, NordaVoExceptionPolicy.LogAndNotify));
            Exception escaped = Assert.Throws<ArgumentException>(() => NordaVoExceptionAndLogger.HandleException(thrown, NordaVoExceptionPolicy.NordaVoThrowNewExceptionPolicy));

            Assert.Same(thrown, escaped);
            Assert.Contains(notified.Message, ReadLog("nordavo-general.log"));
            Assert.Contains(notified.Message, ReadLog("nordavo-audit.log"));
            Assert.Contains(thrown.Message, ReadLog("nordavo-audit.log"));
        }
    }
}
