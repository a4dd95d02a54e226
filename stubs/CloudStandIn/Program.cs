// Stands in for the connector's cloud service: runs CloudStandInServer on 127.0.0.1 until Enter
// or Ctrl-C. Usage: mono CloudStandIn.exe [port]  (0 or nothing: a free port)
using System;
using System.Threading;

namespace CloudStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: CloudStandIn.exe [port]");
                return 2;
            }

            using (var server = new CloudStandInServer(port))
            {
                server.Start();
                Console.WriteLine("Cloud stand-in listening on " + server.BaseAddress);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() => { Console.ReadLine(); stop.Set(); }) { IsBackground = true }.Start();
                stop.Wait();
            }

            return 0;
        }
    }
}
