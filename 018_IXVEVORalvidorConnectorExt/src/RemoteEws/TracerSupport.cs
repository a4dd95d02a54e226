/*
 * Adapts the connector's tracer to the WPP library's ITracerSupport. It reports Debug level and
 * the machine's DNS host name, and writes every line at info level under the "WppClient" tracer.
 * LogWithFormatting is static and always false.
 */
using System.Net;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.JamServices.Libraries.Wpp;

namespace IXVEVO.Ralvidor.Connector.Ext.RemoteEws
{
    public class TracerSupport : ITracerSupport
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer("WppClient", typeof(TracerSupport));
        
        public TracerLevel Level
        {
            get { return TracerLevel.Debug; }
        }

        public static bool LogWithFormatting
        {
            get { return false; }
        }

        public string HostName
        {
            get { return Dns.GetHostName(); }
        }

        public void WriteLine(string msg)
        {
            Tracer.InfoMsg(msg);
        }
    }
}
