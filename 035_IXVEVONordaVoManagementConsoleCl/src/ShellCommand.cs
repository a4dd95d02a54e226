/*
 * Runs a library script as a console command once the script file has passed existence, checksum
 * and signature checks. The constructor stores the trimmed script file name and the expected
 * checksum, which read-only properties expose. Execute parses the same Command XML attributes as
 * the other command types, may show a start balloon and waits five seconds. It then builds the
 * script's full path and hands the file name, GUID, parameters and XML command name to
 * InterpreterUtility. ValidateScriptFile either returns true or throws, so a script failing a
 * check never reaches the interpreter.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    /// <summary>
    /// ShellCommand Class derived from Command
    /// </summary>
    public class ShellCommand : Command
    {
        /// <summary>
        /// Script file name and checksum of the command
        /// </summary>
        private string shellScriptFile;
        private string checkSum;
        /// <summary>
        /// This method is class constructor of ShellCommand Class
        /// </summary>
        /// <param name="commandName">commandName</param>
        /// <param name="message">message</param>
        /// <param name="scriptFile">scriptFile</param>
        /// <param name="checkSum">checkSum</param>
        public ShellCommand(string commandName, string message, string scriptFile, string checkSum) :
            base(commandName, message)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "Begin::ShellCommand:ShellCommand");
                shellScriptFile = scriptFile.Trim();
                this.checkSum = checkSum;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "End::ShellCommand:ShellCommand()");
            }
            catch (Exception exp)
            {
                // If scriptFile is null, Trim throws before either field is set, and the failure
                // is logged and passed to the general-policy handler instead of being rethrown
                // here.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error,
                    "Exception::ShellCommand:ShellCommand:Exception occurred while intializing in constructor" + exp.Message);
                NordaVoExceptionAndLogger.HandleException(exp, NordaVoExceptionPolicy.Policy);
            }
        }

        #region Public Properties
        /// <summary>
        /// Gets shell script file
        /// </summary>
        public string ShellScriptFile
        {
            get
            {
                return shellScriptFile;
            }
        }

        /// <summary>
        /// Gets checkSum
        /// </summary>
        public string CheckSum
        {
            get
            {
                return checkSum;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method Execute shell command
        /// </summary>
        /// <param name="commandXmlString">commandXmlString</param>
        public override void Execute(string commandXmlString)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "Begin::ShellCommand:Execute");
                string cmdName = string.Empty;
                string commandGUID = string.Empty;
                string cmdParameterValue = string.Empty;
                // As in the other command classes, only the first Command element is read, and all
                // three attributes must exist once it does; a missing one throws into the catch
                // below.
                var cmd = (from item in XDocument.Parse(commandXmlString)
                           .Descendants("Command")
                           select item).FirstOrDefault();
                if (cmd != null)
                {
                    cmdName = cmd.Attribute("Name").Value.Trim();
                    commandGUID = cmd.Attribute("Guid").Value.Trim();
                    cmdParameterValue = cmd.Attribute("Parameters").Value.Trim();
                }
                string[] commandNames = ConfigurationManager.AppSettings["EnablepopupForCommands"]
                    .Trim().Split(new char[] { ',' });
                bool isPopupDisabled = Convert.ToBoolean
                    (ConfigurationManager.AppSettings["DisablePopUps"].Trim());
                // Same popup rule as elsewhere: the balloon shows unless popups are disabled, or
                // when they are disabled and the XML command name is in the comma list.
                if (!isPopupDisabled || (isPopupDisabled && commandNames.Contains(cmdName)))
                {
                    BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                    balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.WindowOpen;
                    balloonNotificationPayload.Message = "Command '" + CommandMessage + "' Processing started.";
                    balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                    NotificationManager.NotificationManager.NotificationManagerInstance
                                .Publish(balloonNotificationPayload);
                }
                Thread.Sleep(5000);
                // The library setting is upper-cased and placed between the base directory and the
                // file name. For example, base 'C:\App\', setting 'lib' and file 'run.ps1' give
                // 'C:\App\LIB\run.ps1'. The interpreter receives only the file name, not this
                // path.
                string libPath = ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                string fullPath = AppDomain.CurrentDomain.BaseDirectory + libPath + "\\" + shellScriptFile;
                if (ValidateScriptFile(fullPath))
                {
                    InterpreterUtility.InterpreterUtilityInstance.ExecuteCommand
                        (shellScriptFile, commandGUID, cmdParameterValue, cmdName);
                }
                else
                {
                    throw new Exception("Command Validation failed.!");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, 
                	"End::ShellCommand:Execute");
            }
            catch (Exception exp)
            {
                // Validation and interpreter errors are logged and passed to the handler with the
                // ReThrow policy.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error,
                          "Exception::ShellCommand:Execute:" + exp.Message);
                NordaVoExceptionAndLogger.HandleException(exp, NordaVoExceptionPolicy.ReThrow);
            }

        }

        /// <summary>
        /// This method validates command file
        /// </summary>
        /// <param name="fileName">fileName</param>
        /// <returns>bool value</returns>
        private bool ValidateScriptFile(string fileName)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "Begin::ShellCommand:ValidateScriptFile");
                bool isFileValid = false;
                Utility utilityInstance = Utility.UtilityInstance;
                // Checks run in a fixed order: the file must exist, an expected checksum must have
                // been supplied, and the computed checksum must equal it. Only after that is the
                // signature checked. Each failure throws with its own message, so the method only
                // ever returns true.
                if (File.Exists(fileName))
                {
                    if (!string.IsNullOrEmpty(CheckSum))
                    {
                        string checkSumValue = utilityInstance.GetChecksum(fileName);
                        // String equality here is ordinal and case-sensitive, so the expected
                        // value must use the same format and letter case that GetChecksum returns.
                        if (CheckSum == checkSumValue)
                        {

                            isFileValid = utilityInstance.ValidateSignature(fileName);
                            if (!isFileValid)
                            {
                                isFileValid = false;
                                throw new Exception("Signature validation failed");
                            }
                        }
                        else
                        {
                            isFileValid = false;
                            throw new Exception("Checksum validation failed!");
                        }
                    }
                    else
                    {
                        isFileValid = false;
                        throw new Exception("Checksum is null or empty in library!");
                    }
                }
                else
                {
                    isFileValid = false;
                    throw new Exception("Script file " + fileName + " missing!");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "End::ShellCommand:ValidateScriptFile");
                return isFileValid;
            }
            catch (Exception exp)
            {
                // Failures are logged here and rethrown unchanged, so Execute's catch logs them a
                // second time.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error,
                        "Exception::ShellCommand:ValidateScriptFile:" + exp.Message);
                throw;
            }
        }
        #endregion
    }
}
