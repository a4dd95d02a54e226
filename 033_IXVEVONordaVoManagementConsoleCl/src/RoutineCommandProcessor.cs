using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

namespace IXVEVO.NordaVo.ManagementConsole.ClientServiceInterface
{
    /// <summary>
    /// Runs a SHELL command of the command library on the user's request (-EC), from the system
    /// tray or stand-alone. The command file reports its status itself through -CS with the
    /// command id and the invoke type and session it was given.
    /// </summary>
    public class RoutineCommandProcessor
    {
        /// <summary>
        /// Looks the command up in CommandLibrary.xml, validates its file (exists, checksum, signature)
        /// as the command interpreter does, and runs it with the arguments "guid" "parameter"
        /// "invokeType" "sessionId".
        /// </summary>
        /// <param name="commandName">Name of the command in the library</param>
        /// <param name="commandArgs">Parameter, "[EMPTY]" if none</param>
        /// <param name="commandInvokeType">STANDALONE or SYSTEMTRAY</param>
        /// <param name="sessionId">Session of the tray, "[EMPTY]" if not from the system tray</param>
        public void ProcessCommand(string commandName, string commandArgs, string commandInvokeType, string sessionId)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::RoutineCommandProcessor:ProcessCommand");
                string libraryPath = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                XDocument commandLibrary = XDocument.Load(Path.Combine(libraryPath, "CommandLibrary.xml"));
                XElement command = commandLibrary.Descendants("Command")
                    .FirstOrDefault(o => o.Attribute("Name").Value.Trim().ToUpper() == commandName.Trim().ToUpper());
                if (command == null)
                {
                    Console.WriteLine("Command '" + commandName + "' not found in library.");
                    return;
                }

                if ((string)command.Attribute("Trigger") != "SHELL")
                {
                    Console.WriteLine("Command '" + commandName + "' is a notification command of the client service and is not executed here.");
                    return;
                }

                string fileName = command.Attribute("FileName").Value.Trim();
                string fullPath = Path.Combine(libraryPath, fileName);
                if (!File.Exists(fullPath))
                {
                    throw new Exception("Script file " + fullPath + " missing!");
                }

                string checkSum = (string)command.Attribute("CheckSum");
                if (string.IsNullOrEmpty(checkSum))
                {
                    throw new Exception("Checksum is null or empty in library!");
                }

                if (checkSum != Utility.UtilityInstance.GetChecksum(fullPath))
                {
                    throw new Exception("Checksum validation failed!");
                }

                if (!Utility.UtilityInstance.ValidateSignature(fullPath))
                {
                    throw new Exception("Signature validation failed");
                }

                string commandGuid = Guid.NewGuid().ToString();
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = fullPath;
                    process.StartInfo.Arguments = string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\"", commandGuid, commandArgs, commandInvokeType, sessionId);
                    process.StartInfo.WorkingDirectory = libraryPath;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    process.WaitForExit();
                    Console.WriteLine("Command '" + commandName + "' (" + commandGuid + ") exited with code " + process.ExitCode + ".");
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::RoutineCommandProcessor:ProcessCommand");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::RoutineCommandProcessor:ProcessCommand: " + ex.Message);
                throw;
            }
        }
    }
}
