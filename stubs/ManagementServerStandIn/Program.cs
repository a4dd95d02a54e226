// Stands in for the management server of the console client: runs ManagementServer on 127.0.0.1
// until end of input or Ctrl-C. Each line read is command XML handed out with the next heartbeat, or,
// when it starts with <ServerConfig, the server configuration GetTaskConfig answers from then on.
// Usage: mono ManagementServerStandIn.exe [port]  (default 8088, the port the client's config names)
using System;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;

namespace ManagementServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8088;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ManagementServerStandIn.exe [port]");
                return 2;
            }

            using (var server = new ManagementServer(port))
            {
                server.Received += what => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + what);
                server.Start();
                Console.WriteLine("Management server stand-in listening on " + server.BaseAddress);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.ReadLine()) != null)
                    {
                        if (line.Trim().StartsWith("<ServerConfig", StringComparison.Ordinal))
                        {
                            server.GiveTaskConfig(new TaskConfig { ServerConfig = line.Trim() });
                        }
                        else if (line.Trim().Length > 0)
                        {
                            server.GiveCommands(line.Trim());
                        }
                    }

                    stop.Set();
                }) { IsBackground = true }.Start();
                stop.Wait();
            }

            return 0;
        }
    }
}
