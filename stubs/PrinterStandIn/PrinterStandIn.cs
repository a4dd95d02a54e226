// Stands in for a network printer of the StandIn MFP family that MelteRo's data describes (SupportedDevices.xml).
// SNMP: Debian's snmpd on 127.0.0.1, configured here with the values MelteRo's pipelines read (sysDescr,
// sysObjectID, model as hrDeviceDescr.1, serial number as prtGeneralSerialNumber.1, firmware version, the MAC address of
// its network interface as ifPhysAddress.1, which discovery needs to take it for a network printer) and with
// sysName/sysLocation/sysContact as writable objects ("override -rw"), so an SNMP set changes what a later get returns.
// HTTP: the LEDM resources (XML documents) on plain HTTP; a GET returns a resource as it stands, a PUT or POST
// changes the elements the sent document names. A set of ResetType "PowerCycleReset" on the device reset resource
// restarts the printer: snmpd starts over, so sysUpTime counts again from zero.
// Firmware update (JSON under /hp/device/cdm/common/firmwareUpdate/v1/): a directed update POST makes the printer
// fetch the image from the downloadUrl it was given and wait for the install (pauseAfterDownload); a PATCH with
// status installProcessing installs the pulled image and restarts the printer.
// Web services (JSON under /hp/device/cdm/webServices/v1/): a POST of the registration enables them and registers the
// printer, a DELETE disables them; the claim postcard describes that registration. Remote print diagnostic (JSON under
// /hp/device/cdm/common/remotePrintDiagnostic/v1/): the inline scan bar's capabilities, and its state, which a PUT sets.
// Firmware push: the LEDM resource /DevMgmt/FirmwareUpgrade.xml holds P9100Enabled, RfuEnabled and RebootMode; the raw
// port (9100 on a printer, here the port given) takes a connection only while P9100Enabled is True, and the image of a
// PJL firmware job (the SIZE bytes after its "@PJL UPGRADE SIZE=" line) sent over it while RfuEnabled is True is
// installed: the printer takes the VERSION of the job's header as its firmware version, goes back to RebootMode Normal
// and restarts.
// Events: GET /cdm/eventing/v1/events/{category}/{sequenceNumber} answers the event of that category with that number
// (JSON) from the events the printer was given (AddEvent), 404 when it has none.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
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

        /// <summary>
        /// The MAC address of its network interface (ifPhysAddress.1), hex digits.
        /// </summary>
        public string MacAddress { get; set; } = "020000000500";

        public const string DeviceResetPath = "/DevMgmt/DeviceReset.xml";

        public const string DeviceReset =
            "<dr:DeviceReset xmlns:dr=\"urn:ixvevo:ledm:devicereset\"><dr:ResetType></dr:ResetType></dr:DeviceReset>";

        public const string FirmwareUpdatePath = "/hp/device/cdm/common/firmwareUpdate/v1/";

        private readonly Dictionary<string, Dictionary<string, object>> firmwareOperations = new Dictionary<string, Dictionary<string, object>>();
        private Dictionary<string, object> lastFirmwareOperation;
        private byte[] pulledImage;

        /// <summary>
        /// The firmware image the printer pulled and installed last (null before any install).
        /// </summary>
        public byte[] InstalledImage { get; private set; }

        public int SnmpPort { get; private set; }

        public int HttpPort { get; private set; }

        public int RawPort { get; private set; }

        /// <summary>
        /// The HTTPS port (443 on a printer): the HTTP side's resources over TLS (HttpsFront).
        /// </summary>
        public int HttpsPort => https.Port;

        public const string FirmwareUpgradePath = "/DevMgmt/FirmwareUpgrade.xml";

        public const string FirmwareUpgrade =
            "<fu:FirmwareUpgrade xmlns:fu=\"urn:ixvevo:ledm:firmwareupgrade\"><fu:P9100Enabled>False</fu:P9100Enabled><fu:RfuEnabled>False</fu:RfuEnabled><fu:RebootMode>Normal</fu:RebootMode></fu:FirmwareUpgrade>";

        public const string EventsPath = "/cdm/eventing/v1/events/";

        private readonly List<Dictionary<string, object>> events = new List<Dictionary<string, object>>();
        private TcpListener rawListener;
        private HttpsFront https;

        /// <summary>
        /// Logs an event of the category; it gets the next sequence number of that category, which is returned.
        /// </summary>
        public int AddEvent(string category, string details)
        {
            lock (resourceLock)
            {
                int sequenceNumber = events.Count(e => (string)e["eventCategory"] == category) + 1;
                events.Add(new Dictionary<string, object> { ["eventCategory"] = category, ["sequenceNumber"] = sequenceNumber, ["details"] = details });
                return sequenceNumber;
            }
        }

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
        public void Start(int snmpPort = 0, int httpPort = 0, int rawPort = 0, int httpsPort = 0)
        {
            SnmpPort = snmpPort != 0 ? snmpPort : FreePort(SocketType.Dgram, ProtocolType.Udp);
            HttpPort = httpPort != 0 ? httpPort : FreePort(SocketType.Stream, ProtocolType.Tcp);
            SetResource(DeviceResetPath, DeviceReset);
            SetResource(FirmwareUpgradePath, FirmwareUpgrade);
            StartSnmpd();
            StartHttp();
            rawListener = new TcpListener(IPAddress.Loopback, rawPort);
            rawListener.Start();
            RawPort = ((IPEndPoint)rawListener.LocalEndpoint).Port;
            new Thread(ListenRaw) { IsBackground = true, Name = "PrinterStandIn raw port" }.Start();
            https = new HttpsFront(httpsPort, HttpPort, folder);
        }

        public void Dispose()
        {
            if (listener != null)
            {
                listener.Close();
                listenerThread.Join(5000);
                listener = null;
            }

            rawListener?.Stop();
            https?.Dispose();
            StopSnmpd();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private void StopSnmpd()
        {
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
        }

        private void StartSnmpd()
        {
            Directory.CreateDirectory(folder);
            string config = Path.Combine(folder, "agent.conf");
            string log = Path.Combine(folder, "snmpd.log");
            if (File.Exists(log))
            {
                File.Delete(log);
            }

            File.WriteAllLines(config, new[]
            {
                "rocommunity " + ReadCommunity + " 127.0.0.1",
                "rwcommunity " + WriteCommunity + " 127.0.0.1",
                "sysDescr " + Model + "; firmware " + FirmwareVersion,
                "sysObjectID .1.3.6.1.4.1.8072.9999.9999.1",
                "override -rw .1.3.6.1.2.1.1.4.0 octet_str " + Quote(Contact),
                "override -rw .1.3.6.1.2.1.1.5.0 octet_str " + Quote(DeviceName),
                "override -rw .1.3.6.1.2.1.1.6.0 octet_str " + Quote(Location),
                "override .1.3.6.1.2.1.2.2.1.6.1 octet_str 0x" + MacAddress,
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
            if (path.StartsWith(FirmwareUpdatePath, StringComparison.OrdinalIgnoreCase))
            {
                AnswerFirmwareUpdate(context, path.Substring(FirmwareUpdatePath.Length));
                return;
            }

            if (path.StartsWith(WebServicesPath, StringComparison.OrdinalIgnoreCase) || path.StartsWith(RemotePrintDiagnosticPath, StringComparison.OrdinalIgnoreCase))
            {
                AnswerCloudAndPrintQuality(context, path);
                return;
            }

            if (path.StartsWith(EventsPath, StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "GET")
            {
                string[] parts = path.Substring(EventsPath.Length).Split('/');
                Dictionary<string, object> found;
                lock (resourceLock)
                {
                    found = events.FirstOrDefault(e => parts.Length == 2 && (string)e["eventCategory"] == parts[0] && e["sequenceNumber"].ToString() == parts[1]);
                }

                Reply(context.Response, found == null ? 404 : 200, found == null ? "Not found" : new JavaScriptSerializer().Serialize(found), found == null ? "text/plain" : "application/json");
                return;
            }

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

                    string reset;
                    lock (resourceLock)
                    {
                        Update(resource.Root, sent.Root);
                        reset = path.Equals(DeviceResetPath, StringComparison.OrdinalIgnoreCase) ? resource.Root.Elements().FirstOrDefault()?.Value : null;
                    }

                    Reply(context.Response, 200, string.Empty, "text/plain");
                    if (reset == "PowerCycleReset")
                    {
                        StopSnmpd();
                        StartSnmpd();
                    }
                    break;
                default:
                    Reply(context.Response, 405, "Method not allowed", "text/plain");
                    break;
            }
        }

        private void AnswerFirmwareUpdate(HttpListenerContext context, string resource)
        {
            var json = new JavaScriptSerializer();
            string method = context.Request.HttpMethod;
            Dictionary<string, object> sent = null;
            if (method == "POST" || method == "PATCH" || method == "PUT")
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    sent = json.Deserialize<Dictionary<string, object>>(reader.ReadToEnd());
                }
            }

            lock (resourceLock)
            {
                if (resource == "capabilities" && method == "GET")
                {
                    Reply(context.Response, 200, json.Serialize(new Dictionary<string, object> { ["version"] = "1.0.0", ["pauseAfterDownloadSupported"] = true }), "application/json");
                }
                else if (resource == "directedUpdate" && method == "GET")
                {
                    Reply(context.Response, 200, lastFirmwareOperation == null ? "null" : json.Serialize(lastFirmwareOperation), "application/json");
                }
                else if (resource == "directedUpdate" && method == "POST")
                {
                    string url = sent != null && sent.ContainsKey("downloadUrl") ? sent["downloadUrl"] as string : null;
                    if (string.IsNullOrEmpty(url))
                    {
                        Reply(context.Response, 400, "{\"errors\":[{\"code\":\"invalidDownloadUrl\"}]}", "application/json");
                        return;
                    }

                    bool pause = string.Equals(Convert.ToString(sent.ContainsKey("pauseAfterDownload") ? sent["pauseAfterDownload"] : null), "true", StringComparison.OrdinalIgnoreCase);
                    string operationId = Guid.NewGuid().ToString("N");
                    var operation = new Dictionary<string, object>
                    {
                        ["operationId"] = operationId,
                        ["ticket"] = new Dictionary<string, object> { ["downloadUrl"] = url, ["pauseAfterDownload"] = pause ? "true" : "false" },
                        ["status"] = "downloading",
                        ["downloadProgressPercent"] = "0",
                        ["downloadStartTime"] = DateTime.UtcNow.ToString("o"),
                    };
                    firmwareOperations[operationId] = operation;
                    lastFirmwareOperation = operation;
                    new Thread(() => Pull(operation, url, pause)) { IsBackground = true, Name = "PrinterStandIn firmware pull" }.Start();
                    Reply(context.Response, 200, json.Serialize(new Dictionary<string, object> { ["operationId"] = operationId }), "application/json");
                }
                else if (resource.StartsWith("directedUpdate/", StringComparison.Ordinal) && (method == "GET" || method == "PATCH"))
                {
                    if (!firmwareOperations.TryGetValue(resource.Substring("directedUpdate/".Length), out var operation))
                    {
                        Reply(context.Response, 404, "{\"errors\":[{\"code\":\"operationNotExists\"}]}", "application/json");
                        return;
                    }

                    string status = sent != null && sent.ContainsKey("status") ? sent["status"] as string : null;
                    if (method == "PATCH" && status == "installProcessing" && (string)operation["status"] == "installReady")
                    {
                        operation["status"] = "installProcessing";
                        new Thread(() => Install(operation)) { IsBackground = true, Name = "PrinterStandIn firmware install" }.Start();
                    }
                    else if (method == "PATCH" && status == "cancelProcessing")
                    {
                        operation["status"] = "cancelled";
                    }
                    else if (method == "PATCH")
                    {
                        Reply(context.Response, 409, "{\"errors\":[{\"code\":\"invalidState\"}]}", "application/json");
                        return;
                    }

                    Reply(context.Response, 200, json.Serialize(operation), "application/json");
                }
                else
                {
                    Reply(context.Response, 404, "Not found", "text/plain");
                }
            }
        }

        public const string WebServicesPath = "/hp/device/cdm/webServices/v1/";

        public const string RemotePrintDiagnosticPath = "/hp/device/cdm/common/remotePrintDiagnostic/v1/";

        /// <summary>
        /// Who registered the printer with the web services (null while they are disabled), and when.
        /// </summary>
        public string RegistrationTriggeredBy { get; private set; }

        private DateTime registeredAt;

        private Dictionary<string, object> scanBar = new Dictionary<string, object> { ["version"] = "1.0.0", ["state"] = "idle" };

        /// <summary>
        /// Web services: status, registration (POST enables and registers, DELETE disables) and the claim postcard of
        /// the registration. Remote print diagnostic: the scan bar's capabilities and its state (PUT sets it).
        /// </summary>
        private void AnswerCloudAndPrintQuality(HttpListenerContext context, string path)
        {
            var json = new JavaScriptSerializer();
            string method = context.Request.HttpMethod;
            Dictionary<string, object> sent = null;
            if (method == "POST" || method == "PUT")
            {
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    sent = json.Deserialize<Dictionary<string, object>>(reader.ReadToEnd()) ?? new Dictionary<string, object>();
                }
            }

            object answer = null;
            lock (resourceLock)
            {
                string registrationState = RegistrationTriggeredBy == null ? "unregistered" : "registered";
                switch (method + " " + path)
                {
                    case "GET " + WebServicesPath + "status":
                        answer = new Dictionary<string, object> { ["status"] = RegistrationTriggeredBy == null ? "Disabled" : "Enabled", ["registrationState"] = registrationState };
                        break;
                    case "GET " + WebServicesPath + "registration":
                        answer = new Dictionary<string, object> { ["version"] = "1.0.0", ["registration"] = new Dictionary<string, object> { ["registrationState"] = registrationState } };
                        break;
                    case "POST " + WebServicesPath + "registration":
                        RegistrationTriggeredBy = sent.ContainsKey("registrationTriggeredBy") ? Convert.ToString(sent["registrationTriggeredBy"]) : "unknown";
                        registeredAt = DateTime.UtcNow;
                        answer = new Dictionary<string, object>();
                        break;
                    case "DELETE " + WebServicesPath + "registration":
                        RegistrationTriggeredBy = null;
                        answer = new Dictionary<string, object>();
                        break;
                    case "GET " + WebServicesPath + "postcard":
                        answer = RegistrationTriggeredBy == null ? null : json.Serialize(new Dictionary<string, object>
                        {
                            ["serialNumber"] = SerialNumber, ["modelName"] = Model, ["registrationTriggeredBy"] = RegistrationTriggeredBy, ["registeredAt"] = registeredAt.ToString("o")
                        });
                        break;
                    case "GET " + RemotePrintDiagnosticPath + "capabilities":
                        answer = new Dictionary<string, object> { ["version"] = "1.0.0", ["inlineScanBarCapable"] = "true", ["processingTimeoutSeconds"] = "10" };
                        break;
                    case "GET " + RemotePrintDiagnosticPath + "status":
                        answer = scanBar;
                        break;
                    case "PUT " + RemotePrintDiagnosticPath + "status":
                        foreach (var field in sent)
                        {
                            scanBar[field.Key] = field.Value;
                        }

                        answer = scanBar;
                        break;
                }

                answer = answer == null ? null : answer as string ?? json.Serialize(answer);
            }

            if (answer == null)
            {
                Reply(context.Response, 404, "Not found", "text/plain");
                return;
            }

            Reply(context.Response, 200, (string)answer, "application/json");
        }

        /// <summary>
        /// Fetches the image of a directed update from the url it was given; with pauseAfterDownload the operation
        /// then waits for the install, otherwise it installs at once.
        /// </summary>
        private void Pull(Dictionary<string, object> operation, string url, bool pause)
        {
            try
            {
                byte[] image;
                using (var client = new WebClient())
                {
                    image = client.DownloadData(url);
                }

                lock (resourceLock)
                {
                    pulledImage = image;
                    operation["downloadProgressPercent"] = "100";
                    operation["downloadCompleteTime"] = DateTime.UtcNow.ToString("o");
                    operation["status"] = pause ? "installReady" : "installProcessing";
                }

                if (!pause)
                {
                    Install(operation);
                }
            }
            catch (WebException e)
            {
                lock (resourceLock)
                {
                    operation["status"] = "failed";
                    operation["failureReason"] = "downloadFailed: " + e.Message;
                }
            }
        }

        /// <summary>
        /// Installs the pulled image: the printer restarts (snmpd starts over) and the operation completes.
        /// </summary>
        private void Install(Dictionary<string, object> operation)
        {
            StopSnmpd();
            StartSnmpd();
            lock (resourceLock)
            {
                InstalledImage = pulledImage;
                operation["status"] = "installComplete";
            }
        }

        /// <summary>
        /// The raw port: while P9100Enabled is True it reads what each connection sends, and a PJL firmware image
        /// (a header naming its VERSION) sent while RfuEnabled is True is installed; otherwise the connection is closed.
        /// </summary>
        private void ListenRaw()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = rawListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }

                using (client)
                using (var received = new MemoryStream())
                {
                    if (FirmwareUpgradeValue("P9100Enabled") != "True")
                    {
                        continue;
                    }

                    try
                    {
                        client.GetStream().CopyTo(received);
                    }
                    catch (IOException)
                    {
                        continue;
                    }

                    byte[] job = received.ToArray();
                    string header = Encoding.ASCII.GetString(job, 0, Math.Min(job.Length, 4096));
                    var version = System.Text.RegularExpressions.Regex.Match(header, "@PJL[^\n]*VERSION\\s*=\\s*\"?([^\"\\s]+)");
                    var upgrade = System.Text.RegularExpressions.Regex.Match(header, "@PJL UPGRADE SIZE=(\\d+)\r?\n");
                    if (version.Success && upgrade.Success && FirmwareUpgradeValue("RfuEnabled") == "True")
                    {
                        lock (resourceLock)
                        {
                            InstalledImage = job.Skip(upgrade.Index + upgrade.Length).Take(int.Parse(upgrade.Groups[1].Value)).ToArray();
                            FirmwareVersion = version.Groups[1].Value;
                            resources[FirmwareUpgradePath].Root.Elements().Single(e => e.Name.LocalName == "RebootMode").Value = "Normal";
                        }

                        StopSnmpd();
                        StartSnmpd();
                    }
                }
            }
        }

        private string FirmwareUpgradeValue(string name)
        {
            lock (resourceLock)
            {
                return resources[FirmwareUpgradePath].Root.Elements().Single(e => e.Name.LocalName == name).Value;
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
