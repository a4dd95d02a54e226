namespace IXVEVO.NordaVo.MC.ExecuterService
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    /// <summary>
    /// Runs a command file of the command library for the client service and sends its status back.
    /// The file was validated (checksum and signature) by the client service's command interpreter.
    /// </summary>
    public class ExecuteExternalCommand
    {
        /// <summary>
        /// Runs "&lt;CommandLibraryPath&gt;\&lt;fileName&gt;" with the arguments "guid" "parameters" "invokeType"
        /// "arguments", waits for it, and notifies the client service of the result: success when
        /// it exits with 0, with "&lt;fileName without extension&gt;_Result.xml" when the command wrote
        /// that file in CommandResults.
        /// </summary>
        public void ExecuteScript(string commandName, string fileName, string commandGuid, string parameters, string commandInvokeType, string arguments)
        {
            bool isSuccess = false;
            string message = string.Empty;
            string resultFileName = string.Empty;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "Begin::ExecuteExternalCommand:ExecuteScript() " + commandName);
                string libraryPath = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                string scriptPath = Path.Combine(libraryPath, fileName.Trim());
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = scriptPath;
                    process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", commandGuid, parameters, commandInvokeType, arguments);
                    process.StartInfo.WorkingDirectory = libraryPath;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    process.WaitForExit();
                    isSuccess = process.ExitCode == 0;
                    message = "Command '" + commandName + "' exited with code " + process.ExitCode + ".";
                }

                string resultFile = Path.GetFileNameWithoutExtension(fileName.Trim()) + "_Result.xml";
                if (File.Exists(Path.Combine(Path.Combine(libraryPath, "CommandResults"), resultFile)))
                {
                    resultFileName = resultFile;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "End::ExecuteExternalCommand:ExecuteScript() " + message);
            }
            catch (Exception ex)
            {
                message = "Command '" + commandName + "' failed to execute: " + ex.Message;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::ExecuteExternalCommand:ExecuteScript():" + ex.Message);
            }

            CommunicationManager.CommunicationManagerInstance.NotifyCommandExecutionStatus(isSuccess, commandGuid, message, resultFileName);
        }
    }
}
