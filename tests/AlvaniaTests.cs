using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class AlvaniaTests
    {
        private const string Uel = "\x1B%-12345X";

        // Runs the tool's own Main against a one-connection TCP listener standing for the printer's raw port,
        // and returns what the listener received and what the tool printed.
        private static (byte[] received, string printed) RunAgainstListener(byte[] file, string reply, params string[] flags)
        {
            string path = Path.Combine(Path.GetTempPath(), "alvania-" + Guid.NewGuid().ToString("N") + ".prn");
            File.WriteAllBytes(path, file);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<byte[]> printer = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    var got = new MemoryStream();
                    stream.CopyTo(got);
                    if (reply != null)
                    {
                        byte[] answer = Encoding.ASCII.GetBytes(reply);
                        stream.Write(answer, 0, answer.Length);
                    }
                    return got.ToArray();
                }
            });
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            try
            {
                Console.SetOut(printed);
                var args = new[] { path, "-x", "127.0.0.1", "-p", port.ToString() };
                Type alvania = typeof(alvania.ConsoleCtrl).Assembly.GetType("alvania.Alvania");
                alvania.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                       .Invoke(null, new object[] { Concat(args, flags) });
                Assert.True(printer.Wait(TimeSpan.FromSeconds(30)));
                return (printer.Result, printed.ToString());
            }
            finally
            {
                Console.SetOut(console);
                listener.Stop();
                File.Delete(path);
            }
        }

        private static string[] Concat(string[] a, string[] b)
        {
            var all = new string[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        [Fact]
        public void SendsTheFileUnchanged()
        {
            var file = new byte[300000];
            new Random(7).NextBytes(file);

            var (received, _) = RunAgainstListener(file, null);

            Assert.Equal(file, received);
        }

        [Fact]
        public void JobHeadersWrapTheFileAndThePrinterAnswerIsPrinted()
        {
            byte[] file = Encoding.ASCII.GetBytes("HELLO\r\n");

            var (plain, _) = RunAgainstListener(file, "@PJL USTATUS JOB\r\n" + Uel, "-w", "10000");
            Assert.Equal(Uel + "HELLO\r\n" + Uel, Encoding.ASCII.GetString(plain));

            var (wrapped, printed) = RunAgainstListener(file, "@PJL USTATUS JOB\r\nNAME=\"done\"\r\n", "-backwardcompatibleheaders");
            string sent = Encoding.ASCII.GetString(wrapped);
            Assert.StartsWith(Uel + "@PJL USTATUSOFF\r\n@PJL SET JOBID=ON\r\n", sent);
            Assert.Matches("@PJL JOB NAME=\"alvania-[0-9a-f]+\\.prn\"\r\n@PJL USTATUS PAGE=ON\r\nHELLO\r\n" + "\x1B", sent);
            Assert.EndsWith("@PJL EOJ NAME=\"" + sent.Split('"')[1] + "\"\r\n\x04", sent);
            Assert.Contains("NAME=\"done\"", printed);
        }

        [Fact]
        public void AWaitValueBeforeTheFileIsNotTakenForTheFile()
        {
            Type type = typeof(alvania.ConsoleCtrl).Assembly.GetType("alvania.Alvania");
            object tool = Activator.CreateInstance(type);
            type.GetMethod("ParseCommandLine").Invoke(tool, new object[] { new[] { "-w", "500", "job.prn", "-x", "127.0.0.1" } });
            var file = (FileInfo)type.GetField("mFileInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tool);
            Assert.Equal("job.prn", file.Name);
            Assert.Equal(500L, type.GetField("WaitMS", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tool));
        }
    }
}
