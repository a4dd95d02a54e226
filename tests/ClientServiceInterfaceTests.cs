using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;
using ManagementServerStandIn;
using Xunit;
using NotificationManager = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager;

namespace Tests
{
    /// <summary>
    /// The command line (033) run as users run it, under mono, from a copy of its folder.
    /// </summary>
    public class ClientServiceInterfaceTests : IDisposable
    {
        private static readonly string BuiltFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../033_IXVEVONordaVoManagementConsoleCl/bin/Debug/net48"));

        private readonly string folder;

        public ClientServiceInterfaceTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "nordavo-cli-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(BuiltFolder))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }

            Directory.CreateDirectory(Path.Combine(folder, "COMMANDLIBRARY"));
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void HelpAndArgumentChecks()
        {
            var help = Run("?");
            Assert.Equal(0, help.Item1);
            Assert.Contains("-RC <Registry Name> <Registry Value>", help.Item2);

            var tooFew = Run("-RC", "Installation_Status");
            Assert.Equal(0, tooFew.Item1);
            Assert.Contains("Invalid arguments for Registry Change", tooFew.Item2);

            var unknown = Run("-XX");
            Assert.Contains("'-XX' is not recognized argument", unknown.Item2);
        }

        [Fact]
        public void RegistryChangeGoesToTheServicePipeOnlyForWhitelistedNames()
        {
            var offList = Run("-RC", "TimeRemaining", "999999999");
            Assert.Equal(0, offList.Item1);
            Assert.Contains("Usage:-", offList.Item2);

            // A whitelisted name goes on to the client service's pipe, which Mono cannot open.
            var listed = Run("-RC", "Installation_Status", "abcd");
            Assert.Equal(100, listed.Item1);
            Assert.DoesNotContain("Usage:-", listed.Item2);
        }

        [Fact]
        public void ExecuteCommandRefusesAFileThatFailsItsChecks()
        {
            string script = Path.Combine(folder, "COMMANDLIBRARY", "diagnosis.sh");
            File.WriteAllText(script, "#!/bin/sh\ntouch \"$0.ran\"\n");
            string checksum;
            using (var sha = SHA512.Create())
            using (var stream = File.OpenRead(script))
            {
                checksum = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
            }

            WriteLibrary("0000");
            var wrongSum = Run("-EC", "SYSTEMDIAGNOSIS", "[EMPTY]", "STANDALONE", "[EMPTY]");
            Assert.Equal(100, wrongSum.Item1);
            Assert.Contains("Checksum validation failed!", wrongSum.Item2);

            // The right checksum still needs the signature check, which cannot pass here.
            WriteLibrary(checksum);
            var unsigned = Run("-EC", "SYSTEMDIAGNOSIS", "[EMPTY]", "STANDALONE", "[EMPTY]");
            Assert.Equal(100, unsigned.Item1);
            Assert.False(File.Exists(script + ".ran"));

            var unknown = Run("-EC", "URLCHECK", "[EMPTY]", "STANDALONE", "[EMPTY]");
            Assert.Contains("'URLCHECK' not found in library", unknown.Item2);
        }

        [Fact]
        public void CommandStatusNeedsAValidStatus()
        {
            var result = Run("-CS", "2", "guid", "message", "Result.xml", "COMMAND", "[EMPTY]");
            Assert.Equal(0, result.Item1);
            Assert.Contains("Invalid arguments for Command Status", result.Item2);
        }

        [Fact]
        public void WithTheServiceNotFoundTheStatusAndTheUploadHaveReachedTheServerWhenPublishReturns()
        {
            using (var server = new ManagementServer(0))
            {
                server.Start();
                // The command line's domain, with its own configuration pointed at the stand-in.
                string config = Path.Combine(folder, "cli.config");
                File.WriteAllText(config, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXVEVO.NordaVo.MC.ClientServiceInterface.exe.config")).Replace("http://127.0.0.1:8088/", server.BaseAddress));
                AppDomain domain = AppDomain.CreateDomain("CommandLine", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
                try
                {
                    var fallback = (CommandLineFallback)domain.CreateInstanceAndUnwrap(typeof(CommandLineFallback).Assembly.FullName, typeof(CommandLineFallback).FullName);
                    fallback.Publish(StringValuePayloadEnum.CommandResult, string.Empty, "<Results CommandId=\"g-1\" />");
                    Assert.Equal("<Results CommandId=\"g-1\" />", server.CommandStatuses.Single()[1]);

                    string log = Path.Combine(folder, "install.log");
                    File.WriteAllText(log, "12345");
                    fallback.Publish(StringValuePayloadEnum.UploadFile, log, null);
                    Assert.Equal("install.log:5", server.Uploads.Single());
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        private void WriteLibrary(string checksum)
        {
            File.WriteAllText(Path.Combine(folder, "COMMANDLIBRARY", "CommandLibrary.xml"),
                "<CommandLibrary><Commands><Command Name=\"SYSTEMDIAGNOSIS\" Message=\"System diagnosis\" Trigger=\"SHELL\" FileName=\"diagnosis.sh\" CheckSum=\"" + checksum + "\" CommandProcessingTimeOutInSeconds=\"300\" /></Commands></CommandLibrary>");
        }

        private Tuple<int, string> Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "IXVEVO.NordaVo.MC.ClientServiceInterface.exe " + string.Join(" ", args))
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output);
            }
        }
    }

    /// <summary>
    /// What the command line does when the client service's pipe is not found: it makes the Controller and publishes.
    /// </summary>
    public sealed class CommandLineFallback : MarshalByRefObject
    {
        public void Publish(StringValuePayloadEnum what, string value, string resultXml)
        {
            Controller controller = Controller.ControllerInstance;
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload { StringPayloadEnum = what, StringValue = value, CommandResultXmlString = resultXml });
        }
    }
}
