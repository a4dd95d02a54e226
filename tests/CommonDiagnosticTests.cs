using System;
using System.Linq;
using IXVEVO.Ralvidor.Common.Diagnostic;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace Tests
{
    public class CommonDiagnosticTests
    {
        private static MemoryAppender Capture()
        {
            // The tracers write into the factory's own repository, as the services configure it.
            InstrumentationFactory.CreateTracer(typeof(CommonDiagnosticTests));
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(Log4NetTracerFactory.RepositoryName), appender);
            return appender;
        }

        // A format with arguments and no exception (the form the connector calls) is formatted
        // invariantly; a format that does not fit its arguments logs a warning instead of throwing,
        // and a team tracer prefixes its team.
        [Fact]
        public void Tracer_FormatsMessagesAndReportsBadFormats()
        {
            var appender = Capture();
            var tracer = InstrumentationFactory.CreateTracer("CommonDiagnosticTests", typeof(CommonDiagnosticTests));

            tracer.InfoMsg("PostJsonAsync base uri={0}, path={1}, elapsed={2}", "http://127.0.0.1:1/", "ProxyAPI/Proxies", 1.5);
            tracer.ErrorMsg("Did not find base address for JamServicesUri={0} {1}", "x");
            InstrumentationFactory.CreateTracer<CommonDiagnosticTests>(TDTeam.Dyno).WarningMsg("device={0}", 7);

            var events = appender.GetEvents().Where(e => e.LoggerName.EndsWith("CommonDiagnosticTests")).ToArray();
            Assert.Equal("PostJsonAsync base uri=http://127.0.0.1:1/, path=ProxyAPI/Proxies, elapsed=1.5", events[0].RenderedMessage);
            Assert.Equal("INFO", events[0].Level.Name);
            Assert.Equal("string.Format failed on trace message", events[1].RenderedMessage);
            Assert.Equal("WARN", events[1].Level.Name);
            Assert.Equal(3, events.Length);
            Assert.Equal("team=dyno, device=7", events[2].RenderedMessage);
        }

        // Trace values: blank and null are marked, values with spaces quoted, a correlation id cut to its last 12 characters.
        [Fact]
        public void TraceData_NormalizesValues()
        {
            Assert.Equal("host_name={empty}", TraceData.Host(" ").ToString());
            Assert.Equal("model={null}", TraceData.Model(null).ToString());
            Assert.Equal("model=\"Color LaserJet\"", TraceData.Model(" Color LaserJet ").ToString());
            Assert.Equal("cid=0123456789AB", TraceData.Custom("cid", new Guid("00000000-0000-0000-0000-0123456789ab")).ToString());
            Assert.Equal("ex=TimeoutException", TraceData.Exception(new TimeoutException("slow device")).ToString());
        }
    }
}
