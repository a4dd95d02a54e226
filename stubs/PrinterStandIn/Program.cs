// Stands in for a network printer: runs PrinterStandIn (snmpd + LEDM over HTTP) on 127.0.0.1 until Enter or
// Ctrl-C. Usage: mono PrinterStandIn.exe [snmpPort [httpPort [rawPort [httpsPort]]]]  (0 or nothing: a free port). A line
// "event CATEGORY DETAILS" on its input logs an event on the printer.
using System;
using System.Threading;

namespace PrinterStandIn
{
    public static class Program
    {
        public const string DeviceAnnouncementPath = "/Management/DeviceAnnouncement.xml";

        public const string DeviceAnnouncement =
            "<an:DeviceAnnouncement xmlns:an=\"urn:ixvevo:ledm:deviceannouncement\"><an:Enable>Disabled</an:Enable><an:ConfigServer></an:ConfigServer></an:DeviceAnnouncement>";

        public static int Main(string[] args)
        {
            int snmpPort = 0;
            int httpPort = 0;
            int rawPort = 0;
            int httpsPort = 0;
            if ((args.Length > 0 && !int.TryParse(args[0], out snmpPort)) || (args.Length > 1 && !int.TryParse(args[1], out httpPort)) || (args.Length > 2 && !int.TryParse(args[2], out rawPort)) || (args.Length > 3 && !int.TryParse(args[3], out httpsPort)))
            {
                Console.Error.WriteLine("usage: PrinterStandIn.exe [snmpPort [httpPort [rawPort [httpsPort]]]]");
                return 2;
            }

            using (var printer = new PrinterStandIn())
            {
                printer.SetResource(DeviceAnnouncementPath, DeviceAnnouncement);
                printer.Start(snmpPort, httpPort, rawPort, httpsPort);
                Console.WriteLine("Printer stand-in '" + printer.Model + "' on 127.0.0.1: SNMP udp " + printer.SnmpPort + " (communities "
                    + printer.ReadCommunity + "/" + printer.WriteCommunity + "), HTTP " + printer.HttpPort
                    + ", raw " + printer.RawPort + ", HTTPS " + printer.HttpsPort + " (SNMP_PORT=" + printer.SnmpPort + " HTTP_PORT=" + printer.HttpPort + " RAW_PORT=" + printer.RawPort + ")");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null && line.StartsWith("event ", StringComparison.Ordinal) && line.Split(' ').Length > 2)
                    {
                        string[] parts = line.Split(new[] { ' ' }, 3);
                        Console.WriteLine("event " + parts[1] + " " + printer.AddEvent(parts[1], parts[2]));
                    }

                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.Wait();
            }

            return 0;
        }
    }
}
