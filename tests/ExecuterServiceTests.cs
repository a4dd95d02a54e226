using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract;
using Xunit;
using ExecuterCommunicationManager = IXVEVO.NordaVo.MC.ExecuterService.CommunicationManager;

namespace Tests
{
    /// <summary>
    /// The executer service (036) as the client service reaches it: its pipe contract, called directly
    /// (Mono's WCF has no named pipes).
    /// </summary>
    public class ExecuterServiceTests
    {
        [Fact]
        public void ExternalCommandRunsTheLibraryFileWithTheCommandsArguments()
        {
            string library = AppDomain.CurrentDomain.BaseDirectory + "/COMMANDLIBRARY";
            string output = Path.Combine(library, "diagnosis.out");
            File.Delete(output);
            string script = Path.Combine(library, "diagnosis.sh");
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"" + output + "\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            string guid = Guid.NewGuid().ToString();

            ExecuterCommunicationManager.CommunicationManagerInstance.SendExternalCommandToExecute(new ExternalCommandExecuterDataContract
            {
                CommandName = "SYSTEMDIAGNOSIS",
                FileName = "diagnosis.sh",
                CommandGuid = guid,
                Parameters = "full",
                CommandInvokeType = CommandInvokeType.AgentLite
            });

            Assert.True(File.Exists(output));
            Assert.Equal(guid + " full AgentLite [EMPTY]", File.ReadAllText(output).Trim());
        }
    }
}
