/*
 * Appends Enterprise Library log output to a text file in the application's base directory, named
 * by the listener's fileName attribute. TraceData stores the event cache, then passes the text to
 * WriteLine, which writes it followed by that cache's call stack, so TraceData must run before
 * WriteLine.
 */
using System;

using System.Diagnostics;

using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Logging;

using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

using Microsoft.Practices.EnterpriseLibrary.Logging.TraceListeners;



namespace IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging
{


    [ConfigurationElementType(typeof(CustomTraceListenerData))]

    public class DebugTraceListener : CustomTraceListener
    {

        private TraceEventCache TempEventCache { get; set; }



        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            this.TempEventCache = null;

            this.TempEventCache = eventCache;



            // LogEntry data uses the configured formatter only when one is set; any other data
            // falls back to ToString.
            if (data is LogEntry && this.Formatter != null)
            {

                WriteLine(this.Formatter.Format(data as LogEntry));

            }

            else
            {

                WriteLine(data.ToString());

            }

        }





        public override void Write(string message)
        {

            string exePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;



            // The path is plain concatenation, so fileName is read relative to the base directory;
            // AppendText creates a missing file.
            using (StreamWriter w = File.AppendText(exePath + this.Attributes["fileName"]))
            {

                w.Write(message);

                w.Flush();

                w.Close();

            }

        }





        public override void WriteLine(string message)
        {

            string exePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;



            using (StreamWriter w = File.AppendText(exePath + this.Attributes["fileName"]))
            {

                w.WriteLine(message);

                // The call stack comes from the event cache stored by TraceData.
                w.WriteLine(this.TempEventCache.Callstack);

                w.Flush();

                w.Close();

            }

        }

    }

}
