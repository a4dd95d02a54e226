using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi;
using IXVEVO.Imaging.Wjp.Communication.Throttle;
using IXVEVO.IndependentDiscovery;
using Xunit;

namespace Tests
{
    /// <summary>
    /// IP-range discovery through 003's facade as 018 calls it, against a printer stand-in: Debian snmpd on
    /// 127.0.0.1 and a free port, serving a printer's sysDescr, MAC, model (hrDeviceDescr) and serial
    /// (prtGeneralSerialNumber) and GD status id. The discovery reads the port from the Snmp component's SnmpPort setting.
    /// </summary>
    public class IndependentDiscoveryTests : IClassFixture<IndependentDiscoveryTests.PrinterStandIn>
    {
        private const string Community = "fleet-ro";
        private const string Model = "Test Printer M400";
        private const string Serial = "SN0123456789";
        private const string V3User = "fleetv3";

        private readonly PrinterStandIn printer;

        public IndependentDiscoveryTests(PrinterStandIn printer)
        {
            this.printer = printer;
        }

        [Fact]
        public void IpRangeDiscoveryReportsThePrinterWithModelAndSerial()
        {
            Collector result = Discover(new IPRange("127.0.0.1", "127.0.0.1"), Credentials());

            Assert.Equal(DiscoveryResult.Success, result.Result);
            Assert.Equal(1, result.Total);
            PrinterIdentificationTicket ticket = Assert.Single(result.WaitForTickets(1));
            Assert.Equal("127.0.0.1", ticket.IPv4Address);
            Assert.Equal(Model, ticket.ModelName);
            Assert.Equal(Serial, ticket.SerialNumber);
            Assert.Equal("001122AABBCC", ticket.MacAddress);
        }

        [Fact]
        public void IpRangeDiscoveryResolvesOverSnmpV3WithMd5AndDes()
        {
            // Only a v3 user is given (as 018 converts it), so nothing but an MD5/DES authPriv request can find the printer.
            var credentials = new DiscoveryCredentials
            {
                snmpV3credentials = new[]
                {
                    new SnmpV3Credential
                    {
                        userName = V3User,
                        authPassword = "authpass123",
                        privPassword = "privpass123",
                        contextstring = string.Empty,
                        snmpV3AuthenticationProtocolType = SnmpV3AuthenticationProtocolType.Md5,
                        snmpV3PrivacyProtocolType = SnmpV3PrivacyProtocolType.Des,
                    },
                },
            };

            Collector result = Discover(new IPRange("127.0.0.1", "127.0.0.1"), credentials);

            Assert.Equal(DiscoveryResult.Success, result.Result);
            PrinterIdentificationTicket ticket = Assert.Single(result.WaitForTickets(1));
            Assert.Equal(Model, ticket.ModelName);
            Assert.Equal(Serial, ticket.SerialNumber);
        }

        [Fact]
        public void IpRangeDiscoveryReadsTheGivenMultiVendorOids()
        {
            // Types as 018's DiscoveryManager.Transform parses them from the cloud's strings; the Common ones
            // (sysDescr here) go into the first query, each multi-vendor one is read on its own.
            var oids = new Dictionary<string, OidType>
            {
                ["1.3.6.1.2.1.1.1"] = OidType.Common,
                ["1.3.6.1.2.1.1.5.0"] = OidType.MultiVendor,
                ["1.3.6.1.2.1.2.2.1.6.1"] = OidType.MultiVendorHex,
            };

            Collector result = Discover(new IPRange("127.0.0.1", "127.0.0.1"), Credentials(), oids);

            PrinterIdentificationTicket ticket = Assert.Single(result.WaitForTickets(1));
            Assert.Equal("PRN-TEST", ticket.ResolvedOids["1.3.6.1.2.1.1.5.0"]);
            Assert.Equal("00:11:22:AA:BB:CC", ticket.ResolvedOids["1.3.6.1.2.1.2.2.1.6.1"]);
        }

        [Fact]
        public void IpRangeDiscoveryReportsTheCdmVersionOfAOneDigitFirmware()
        {
            // The stand-in's GD status id names a CDM device whose firmware field is "FW:7;".
            Collector result = Discover(new IPRange("127.0.0.1", "127.0.0.1"), Credentials());

            PrinterIdentificationTicket ticket = Assert.Single(result.WaitForTickets(1));
            Assert.Equal("MCType:MF|MCLevel:CDM|MCVersion:7", ticket.Mcid);
        }

        [Fact]
        public void IpRangeWithNoAgentCompletesEmpty()
        {
            // 127.0.0.2 answers the ping sweep (loopback) but no SNMP agent listens there.
            Collector result = Discover(new IPRange("127.0.0.2", "127.0.0.2"), Credentials());

            Assert.Equal(DiscoveryResult.Success, result.Result);
            Assert.Equal(0, result.Total);
            Assert.Empty(result.WaitForTickets(0));
        }

        [Fact]
        public void CancelStopsARunningDiscovery()
        {
            var facade = new DiscoveryFacade();
            var collector = new Collector();
            Guid id = Guid.NewGuid();
            // 200 loopback addresses without an agent: each waits out its SNMP timeouts, so the run lasts about a minute.
            facade.StartDiscovery(id, new IPRangeCollection { new IPRange("127.0.1.1", "127.0.1.200") }, Credentials(), collector);
            Thread.Sleep(3000);
            Assert.False(collector.Done.IsSet);

            facade.CancelDiscovery(id);

            Assert.True(collector.Done.Wait(TimeSpan.FromSeconds(30)), "no completion after the cancel");
            Assert.Equal(DiscoveryResult.Cancelled, collector.Result);
            Assert.Equal(0, collector.Total);

            // The queue is free again: the next discovery runs to its end.
            Assert.Equal(DiscoveryResult.Success, Discover(new IPRange("127.0.0.1", "127.0.0.1"), Credentials()).Result);
        }

        [Fact]
        public void LoggingLevelIsSetAndKept()
        {
            // Persists the level in the tracing config under LocalApplicationData/IXVEVO/EAP.
            DiscoveryFacade.LoggingLevel = LogLevel.DEBUG;
            Assert.Equal(LogLevel.DEBUG, DiscoveryFacade.LoggingLevel);
            DiscoveryFacade.LoggingLevel = LogLevel.ERROR;
            Assert.Equal(LogLevel.ERROR, DiscoveryFacade.LoggingLevel);
        }

        [Fact]
        public void DomainServerFilterKeepsServerTypesOredTogether()
        {
            Type wrapper = typeof(ServerType).Assembly.GetType("IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi.NetServerEnumWrapper");
            object enumerator = Activator.CreateInstance(wrapper, "", ServerType.SV_TYPE_WORKSTATION | ServerType.SV_TYPE_SERVER);
            Assert.Equal(3L, Convert.ToInt64(wrapper.GetField("serverType", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(enumerator)));
        }

        private static DiscoveryCredentials Credentials()
        {
            return new DiscoveryCredentials { snmpV1credentials = new[] { Community } };
        }

        private static Collector Discover(IPRange range, DiscoveryCredentials credentials, IDictionary<string, OidType> oids = null)
        {
            var collector = new Collector();
            new DiscoveryFacade().StartDiscovery(Guid.NewGuid(), new IPRangeCollection { range }, credentials, collector, oids, new string[0]);
            Assert.True(collector.Done.Wait(TimeSpan.FromSeconds(120)), "discovery did not complete");
            return collector;
        }

        private sealed class Collector : IDiscoveryObject
        {
            private readonly List<PrinterIdentificationTicket> tickets = new List<PrinterIdentificationTicket>();

            public readonly ManualResetEventSlim Done = new ManualResetEventSlim(false);

            public DiscoveryResult Result;

            public int Total;

            public void NodesDiscovered(PrinterIdentificationTicketCollection param)
            {
                lock (tickets)
                {
                    tickets.AddRange(param);
                }
            }

            public void DiscoveryComplete(Guid discoveryId, DiscoveryResult result, int totalCount)
            {
                Result = result;
                Total = totalCount;
                Done.Set();
            }

            /// <summary>Batches and the completion are delivered on separate pool threads.</summary>
            public List<PrinterIdentificationTicket> WaitForTickets(int count)
            {
                for (int i = 0; i < 50; i++)
                {
                    lock (tickets)
                    {
                        if (tickets.Count >= count && (count > 0 || i >= 5))
                        {
                            return new List<PrinterIdentificationTicket>(tickets);
                        }
                    }

                    Thread.Sleep(100);
                }

                lock (tickets)
                {
                    return new List<PrinterIdentificationTicket>(tickets);
                }
            }
        }

        /// <summary>
        /// Starts snmpd on 127.0.0.1 and a free port as the printer, and points discovery's SnmpPort setting at it.
        /// </summary>
        public sealed class PrinterStandIn : IDisposable
        {
            private readonly string dir;
            private readonly Process snmpd;

            public PrinterStandIn()
            {
                dir = Path.Combine(Path.GetTempPath(), "wjp-test-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                // Discovery keeps its settings and traces under LocalApplicationData.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));

                int port;
                using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
                }

                string conf = Path.Combine(dir, "snmpd.conf");
                File.WriteAllLines(conf, new[]
                {
                    "agentaddress udp:127.0.0.1:" + port,
                    "rocommunity " + Community + " 127.0.0.1",
                    "createUser " + V3User + " MD5 authpass123 DES privpass123",
                    "rouser " + V3User + " priv",
                    "sysDescr IXVEVO Printer " + Model + ", FW 2405",
                    "sysObjectID .1.3.6.1.4.1.11.2.3.9.1",
                    "sysName PRN-TEST",
                    "override .1.3.6.1.2.1.2.2.1.6.1 octet_str 0x001122AABBCC",
                    "override .1.3.6.1.2.1.25.3.2.1.3.1 octet_str \"" + Model + "\"",
                    "override .1.3.6.1.2.1.43.5.1.1.17.1 octet_str \"" + Serial + "\"",
                    "override .1.3.6.1.4.1.11.2.3.9.1.1.7.0 octet_str \"CDMDIS=<MCtype>47;<CDMVer>3.0;FW:7;\"",
                });

                var start = new ProcessStartInfo("/usr/sbin/snmpd", "-f -Lo -C -c " + conf + " -p " + Path.Combine(dir, "snmpd.pid"))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables["SNMP_PERSISTENT_DIR"] = Path.Combine(dir, "persist");
                snmpd = Process.Start(start);
                snmpd.OutputDataReceived += (s, e) => { };
                snmpd.ErrorDataReceived += (s, e) => { };
                snmpd.BeginOutputReadLine();
                snmpd.BeginErrorReadLine();
                WaitForAgent(port);

                new IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.Snmp(new IPThrottle()).DefaultPort = port;
            }

            private static void WaitForAgent(int port)
            {
                for (int i = 0; i < 50; i++)
                {
                    var get = Process.Start(new ProcessStartInfo("snmpget", "-v1 -c " + Community + " -t 0.2 -r 0 127.0.0.1:" + port + " 1.3.6.1.2.1.1.1.0")
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                    });
                    get.WaitForExit();
                    if (get.ExitCode == 0)
                    {
                        return;
                    }

                    Thread.Sleep(100);
                }

                throw new InvalidOperationException("snmpd did not start");
            }

            public void Dispose()
            {
                new DiscoveryFacade().Cleanup();
                if (!snmpd.HasExited)
                {
                    snmpd.Kill();
                    snmpd.WaitForExit();
                }

                try
                {
                    Directory.Delete(dir, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
