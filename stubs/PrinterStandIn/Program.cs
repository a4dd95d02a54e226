// Stands in for a network printer: runs PrinterStandIn (snmpd + LEDM over HTTP) on 127.0.0.1 until Enter or
// Ctrl-C. Usage: mono PrinterStandIn.exe [snmpPort [httpPort]]  (0 or nothing: a free port)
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
            if ((args.Length > 0 && !int.TryParse(args[0], out snmpPort)) || (args.Length > 1 && !int.TryParse(args[1], out httpPort)))
            {
                Console.Error.WriteLine("usage: PrinterStandIn.exe [snmpPort [httpPort]]");
                return 2;
            }

            using (var printer = new PrinterStandIn())
            {
                printer.SetResource(DeviceAnnouncementPath, DeviceAnnouncement);
                printer.Start(snmpPort, httpPort);
                Console.WriteLine("Printer stand-in '" + printer.Model + "' on 127.0.0.1: SNMP udp " + printer.SnmpPort + " (communities "
                    + printer.ReadCommunity + "/" + printer.WriteCommunity + "), HTTP " + printer.HttpPort
                    + " (SNMP_PORT=" + printer.SnmpPort + " HTTP_PORT=" + printer.HttpPort + ")");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() => { Console.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }

            return 0;
        }
    }
}
