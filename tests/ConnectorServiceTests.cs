using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CloudStandIn;
using IXVEVO.Ralvidor.Common.Utility;
using IXVEVO.Ralvidor.Connector.Base;
using IXVEVO.Ralvidor.Connector.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The connector service (020) as the service host starts it: CloudProxyService.OnStart runs
    /// 018's ExtServiceExtension, whose container starts every connector module, pointed at the
    /// cloud stand-in; OnStop stops them.
    /// </summary>
    public class ConnectorServiceTests
    {
        [Fact]
        public void Service_StartsTheWebAppWithTheExtensionRoutesAndStopsIt()
        {
            var dataDirectory = Path.Combine(Path.GetTempPath(), "connector-service-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDirectory);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataDirectory);
            using (var standIn = new CloudStandInServer(0))
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
            {
                standIn.Start();
                var webUI = "http://127.0.0.1:" + TestPorts.FreePort() + "/";
                ConfigFile.Instance.SetConfigItem("RalvidorLocation", standIn.BaseAddress);
                ConfigFile.Instance.SetConfigItem("WebUIUrls", webUI);
                ConfigFile.Instance.SetConfigItem("WebApiPort", TestPorts.FreePort().ToString());
                ConfigFile.Instance.SetConfigItem("MonitorPort", TestPorts.FreePort().ToString());
                File.WriteAllText(DirectoryFinder.GetDynamicConfigDirectory("Local.txt"), string.Empty);

                var service = new CloudProxyService();
                Invoke(service, "OnStart", new object[] { new[] { "connector-service-tests" } });
                try
                {
                    HttpResponseMessage ping = null;
                    var deadline = DateTime.UtcNow.AddSeconds(90);
                    while (ping == null && DateTime.UtcNow < deadline)
                    {
                        try
                        {
                            ping = client.GetAsync(webUI + "ping").Result;
                        }
                        catch (AggregateException)
                        {
                            Thread.Sleep(500);
                        }
                    }

                    Assert.NotNull(ping);
                    Assert.Equal(HttpStatusCode.OK, ping.StatusCode);
                    Assert.Equal("Connector", (string)JObject.Parse(ping.Content.ReadAsStringAsync().Result)["name"]);

                    var devices = client.GetAsync(webUI + "api/devices").Result;
                    Assert.Equal(HttpStatusCode.OK, devices.StatusCode);
                    Assert.Empty((JArray)JObject.Parse(devices.Content.ReadAsStringAsync().Result)["results"]);
                }
                finally
                {
                    Invoke(service, "OnStop", new object[0]);
                }

                Assert.ThrowsAny<Exception>(() => client.GetAsync(webUI + "ping").Result);
            }

            try
            {
                Directory.Delete(dataDirectory, true);
            }
            catch (IOException)
            {
            }
        }

        private static void Invoke(CloudProxyService service, string method, object[] args)
        {
            typeof(CloudProxyService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }
    }
}
