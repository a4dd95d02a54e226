// Stands in for the management server of the console client: runs ManagementServer on 127.0.0.1
// until end of input or Ctrl-C. Each line read is command XML handed out with the next heartbeat, or,
// when it starts with <ServerConfig, the server configuration GetTaskConfig answers from then on, or,
// when it is "SendMessage INSTANCEID TEXT", TEXT pushed on the duplex channel to that instance.
// Usage: mono ManagementServerStandIn.exe [port [duplexPort]]  (default 8088 and 8089, the ports the client's config names)
using System;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;

namespace ManagementServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8088, duplexPort = 8089;
            if ((args.Length > 0 && !int.TryParse(args[0], out port)) || (args.Length > 1 && !int.TryParse(args[1], out duplexPort)))
            {
                Console.Error.WriteLine("usage: ManagementServerStandIn.exe [port [duplexPort]]");
                return 2;
            }

            using (var server = new ManagementServer(port))
            {
                server.Received += what => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + what);
                server.Start();
                server.StartDuplex(duplexPort);
                Console.WriteLine("Management server stand-in listening on " + server.BaseAddress + ", duplex hub MgtSMCHub on " + server.DuplexAddress + "signalr");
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
                        else if (line.StartsWith("SendMessage ", StringComparison.Ordinal))
                        {
                            string[] parts = line.Split(new[] { ' ' }, 3);
                            if (parts.Length < 3 || !server.SendMessage(parts[1], parts[2]))
                            {
                                Console.WriteLine("No duplex connection for instance '" + (parts.Length > 1 ? parts[1] : string.Empty) + "'");
                            }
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
