// Stands in for a network printer of the StandIn MFP family that MelteRo's data describes (SupportedDevices.xml).
// SNMP: Debian's snmpd on 127.0.0.1, configured here with the values MelteRo's pipelines read (sysDescr,
// sysObjectID, model as hrDeviceDescr.1, serial number as prtGeneralSerialNumber.1, firmware version) and with
// sysName/sysLocation/sysContact as writable objects ("override -rw"), so an SNMP set changes what a later get returns.
// HTTP: the LEDM resources (XML documents) on plain HTTP; a GET returns a resource as it stands, a PUT or POST
// changes the elements the sent document names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PrinterStandIn
{
    public sealed class PrinterStandIn : IDisposable
    {
        private readonly Dictionary<string, XDocument> resources = new Dictionary<string, XDocument>(StringComparer.OrdinalIgnoreCase);
        private readonly object resourceLock = new object();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "printer-standin-" + Guid.NewGuid().ToString("N"));
        private Process snmpd;
        private HttpListener listener;
        private Thread listenerThread;

        public string Model { get; set; } = "IXVEVO StandIn MFP M500";

        public string SerialNumber { get; set; } = "SIM500A0001";

        public string FirmwareVersion { get; set; } = "2026.01.1";

        public string ReadCommunity { get; set; } = "public";

        public string WriteCommunity { get; set; } = "private";

        public string DeviceName { get; set; } = "standin-m500";

        public string Location { get; set; } = "Lab 1";

        public string Contact { get; set; } = "admin@example.test";

        public int SnmpPort { get; private set; }

        public int HttpPort { get; private set; }

        /// <summary>
        /// Adds (or replaces) an LEDM resource the HTTP side serves, e.g. "/Management/DeviceAnnouncement.xml".
        /// </summary>
        public void SetResource(string path, string xml)
        {
            lock (resourceLock)
            {
                resources[path] = XDocument.Parse(xml);
            }
        }

        /// <summary>
        /// Starts snmpd and the HTTP side; a port of 0 takes a free one.
        /// </summary>
        public void Start(int snmpPort = 0, int httpPort = 0)
        {
            SnmpPort = snmpPort != 0 ? snmpPort : FreePort(SocketType.Dgram, ProtocolType.Udp);
            HttpPort = httpPort != 0 ? httpPort : FreePort(SocketType.Stream, ProtocolType.Tcp);
            StartSnmpd();
            StartHttp();
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listenerThread.Join(5000);
                listener = null;
            }

            if (snmpd != null)
            {
                if (!snmpd.HasExited)
                {
                    snmpd.Kill();
                    snmpd.WaitForExit(5000);
                }

                snmpd.Dispose();
                snmpd = null;
            }

            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private void StartSnmpd()
        {
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "agent.conf");
            string log = Path.Combine(folder, "snmpd.log");
            File.WriteAllLines(config, new[]
            {
                "rocommunity " + ReadCommunity + " 127.0.0.1",
                "rwcommunity " + WriteCommunity + " 127.0.0.1",
                "sysDescr " + Model + "; firmware " + FirmwareVersion,
                "sysObjectID .1.3.6.1.4.1.8072.9999.9999.1",
                "override -rw .1.3.6.1.2.1.1.4.0 octet_str " + Quote(Contact),
                "override -rw .1.3.6.1.2.1.1.5.0 octet_str " + Quote(DeviceName),
                "override -rw .1.3.6.1.2.1.1.6.0 octet_str " + Quote(Location),
                "override .1.3.6.1.2.1.25.3.2.1.3.1 octet_str " + Quote(Model),
                "override .1.3.6.1.2.1.43.5.1.1.17.1 octet_str " + Quote(SerialNumber),
                "override .1.3.6.1.4.1.8072.9999.9999.1.1.0 octet_str " + Quote(FirmwareVersion),
            });

            var start = new ProcessStartInfo("/usr/sbin/snmpd", $"-f -C -c {config} -I -smux -M {folder} -Lf {log} -p {Path.Combine(folder, "snmpd.pid")} udp:127.0.0.1:{SnmpPort}")
            {
                UseShellExecute = false,
            };
            start.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = folder;
            start.EnvironmentVariables["MIBS"] = string.Empty;
            snmpd = Process.Start(start);

            for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("NET-SNMP version")); i++)
            {
                Thread.Sleep(100);
            }

            if (snmpd.HasExited)
            {
                throw new InvalidOperationException("snmpd did not start: " + (File.Exists(log) ? File.ReadAllText(log) : "no log"));
            }
        }

        private void StartHttp()
        {
            listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
            listener.Start();
            listenerThread = new Thread(Listen) { IsBackground = true, Name = "PrinterStandIn HTTP" };
            listenerThread.Start();
        }

        private void Listen()
        {
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Reply(context.Response, 500, e.Message, "text/plain");
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            XDocument resource;
            lock (resourceLock)
            {
                resources.TryGetValue(path, out resource);
            }

            if (resource == null)
            {
                Reply(context.Response, 404, "Not found", "text/plain");
                return;
            }

            switch (context.Request.HttpMethod)
            {
                case "GET":
                    lock (resourceLock)
                    {
                        Reply(context.Response, 200, resource.ToString(SaveOptions.DisableFormatting), "text/xml");
                    }

                    break;
                case "PUT":
                case "POST":
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    XDocument sent = XDocument.Parse(body);
                    if (sent.Root == null || sent.Root.Name != resource.Root.Name)
                    {
                        Reply(context.Response, 400, "Document is not a " + resource.Root.Name.LocalName, "text/plain");
                        return;
                    }

                    lock (resourceLock)
                    {
                        Update(resource.Root, sent.Root);
                    }

                    Reply(context.Response, 200, string.Empty, "text/plain");
                    break;
                default:
                    Reply(context.Response, 405, "Method not allowed", "text/plain");
                    break;
            }
        }

        /// <summary>
        /// Copies the values of the leaf elements in <paramref name="sent"/> onto the same elements of the resource,
        /// adding those it does not have yet.
        /// </summary>
        private static void Update(XElement stored, XElement sent)
        {
            foreach (XElement child in sent.Elements())
            {
                XElement target = stored.Element(child.Name);
                if (target == null)
                {
                    stored.Add(new XElement(child));
                }
                else if (child.HasElements)
                {
                    Update(target, child);
                }
                else
                {
                    target.Value = child.Value;
                }
            }
        }

        private static void Reply(HttpListenerResponse response, int status, string body, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "'") + "\"";
        }

        private static int FreePort(SocketType socketType, ProtocolType protocolType)
        {
            using (var probe = new Socket(AddressFamily.InterNetwork, socketType, protocolType))
            {
                probe.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)probe.LocalEndPoint).Port;
            }
        }
    }
}
