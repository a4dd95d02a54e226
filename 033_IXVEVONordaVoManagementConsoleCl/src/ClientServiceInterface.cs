/*
 * Turns command-line words into one of four requests and passes them on. Main strips a few
 * characters from every word, then switches on the first word (-RC, -CS, -SF, -EC, matched
 * case-insensitively). It checks the word count, a fixed list of accepted words and some length
 * limits, then calls the lazily created ClientServiceInterfaceCommunicationManager singleton or
 * RoutineCommandProcessor. Each manager call builds its own named-pipe factory and channel and
 * tears it down through CloseChannel. If the server pipe is missing, upload and command-result
 * notices are published through NotificationManager instead, and system-tray results also go to a
 * per-session tray pipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.ServiceContracts;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.Client.Controller;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace IXVEVO.NordaVo.ManagementConsole.ClientServiceInterface
{
    /// <summary>
    /// The frontend interface for user to pass input to the system
    /// </summary>
    public class ClientServiceInterface
    {
        /// <summary>
        /// Main entry point to the interface
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int Main(string[] args)
        {
            // Every path that ends without an exception reaches the return of 0, including the
            // paths that only print help for bad input; exceptions go to the catch below.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterface:Main");
                // Check the validity of the number of parameters.
                if (args.Length == 0 || args[0] == "?")
                {
                    // No arguments, or a first argument of "?", prints the usage and sends
                    // nothing.
                    Help();
                }
                else
                {
                    string[] parameters;

                    // Configure Parameters
                    if (args.Length == 1)
                    {
                        // A single argument is treated as a whole command line in one string and
                        // split on single spaces. Repeated spaces produce empty elements, so "-SF
                        // log.txt" becomes three elements and fails the -SF count of 2.
                        parameters = args[0].Trim().Split(' ');
                    }
                    else
                    {
                        // With two or more arguments, the shell's own split is used as it is.
                        // ValidationParam then changes this array in place.
                        parameters = args;
                    }
                    //Validate command as every Xss is ignoring by console itself

                    parameters = ValidationParam(parameters);

                    // Switch between the valid commands
                    switch (parameters[0].Trim().ToUpper())
                    {
                        // The switch value is trimmed and upper-cased, so "-rc" and "-RC" both
                        // land here.
                        case "-RC":
                            // Exactly three words are required: the switch, the registry name and
                            // its value.
                            if (parameters.Length != 3)
                            {
                                Console.WriteLine("Invalid arguments for Registry Change. Provide registry name and value");
                                Help();
                            }
                            else if (parameters[1].Trim().ToString() != null && parameters[2].Trim().ToString() != null)
                            {
                                // Only the registry name is checked against the accepted words, by
                                // exact, case-sensitive match. The value at index 2 is passed on
                                // without a check.
                                if (IsAvailableinWhiteList(parameters[1].Trim().ToString()))
                                {
                                    // The whole array goes to the manager, which sends elements 1
                                    // and 2 over the server pipe.
                                    ClientServiceInterfaceCommunicationManager.CommunicationManagerInstance.NotifyRegistryChange(parameters);
                                }
                                else { Help(); }

                            }
                            else { Help(); }
                            break;
                        case "-CS":
                            // Seven words are required, in this order: switch, status, command
                            // GUID, message, result file name, invoke type and session id.
                            // NotifyCommandExecutionStatus reads them by these indexes.
                            if (parameters.Length == 7)
                            {

                                // After trimming, the status must be exactly "0" or "1". The
                                // manager later treats only "1" as success.
                                if ((parameters[1].Trim() != "0") && (parameters[1].Trim() != "1"))
                                {
                                    Console.WriteLine("Invalid arguments for Command Status. Provide status (0 for failure, 1 for success) , current command GUID , message if any, result filename, invokeType, clientUniqueId");
                                    Help();
                                }
                                else
                                {
                                    // The invoke type must match an accepted word exactly, so
                                    // "SYSTEMTRAY" passes and "systemtray" does not. The GUID and
                                    // the session id must each be under 40 characters. The message
                                    // and the file name are checked later by the manager.
                                    if (IsAvailableinWhiteList(parameters[5]) && parameters[2].Length < 40 && parameters[6].Length < 40)
                                        ClientServiceInterfaceCommunicationManager.CommunicationManagerInstance.NotifyCommandExecutionStatus(parameters);
                                    else
                                    {
                                        Console.WriteLine("'" + parameters[5].Trim() + "' is not recognized argument");
                                        Help();
                                    }

                                }

                            }
                            else
                            {
                                // On a wrong count the received count is printed first. This shows
                                // when empty elements, from repeated spaces or from bare commas
                                // emptied by ValidationParam, were counted.
                                Console.WriteLine(parameters.Length.ToString());
                                Console.WriteLine("Invalid arguments for Command Status. Provide status (0 for failure, 1 for success) , current command GUID , message if any, result filename, invokeType, clientUniqueId");
                                Help();
                            }
                            break;
                        case "-SF":
                            // Two words are required: the switch and the file name.
                            if (parameters.Length == 2)
                            {
                                string fullyQualifiedFile = parameters[1].Trim().ToString().Trim();
                                // An argument made only of spaces trims to empty and stops here
                                // with a message, without showing the usage.
                                if (fullyQualifiedFile != String.Empty)
                                {
                                    // The name is passed on with no check beyond being non-empty.
                                    // The usage text describes it as a file in the UploadFileStore
                                    // folder.
                                    ClientServiceInterfaceCommunicationManager.CommunicationManagerInstance.NotifyUploadfile(fullyQualifiedFile);
                                }
                                else
                                {
                                    Console.WriteLine("File is empty");
                                }

                            }
                            else
                            {
                                Console.WriteLine("Invalid arguments for uploading file. Please provide the file name in UploadFileStore.");
                                Help();
                            }
                            break;
                        case "-EC":
                            // Five words are required: switch, command name, command arguments, an
                            // accepted word at index 3 and a session id. Each failed check below
                            // prints the word, shows the usage and leaves the switch through its
                            // break.
                            if (parameters.Length == 5)
                            {
                                string commandName = string.Empty;
                                string commandArgs = string.Empty;
                                string memberId = string.Empty;
                                string currentSessionId = string.Empty;
                                // The command name must be an exact entry of the accepted list,
                                // such as "HEARTBEAT" or "TASKCHECK".
                                if (IsAvailableinWhiteList(parameters[1]))
                                    commandName = parameters[1];
                                else
                                {
                                    Console.WriteLine("'" + parameters[1].Trim() + "' is not recognized argument");
                                    Help();
                                    break;
                                }

                                // The arguments word is taken without any check beyond the
                                // character stripping already done.
                                commandArgs = parameters[2];
                                // Index 3 must also be an accepted word. The usage text describes
                                // it as the invoke type.
                                if (IsAvailableinWhiteList(parameters[3]))
                                    memberId = parameters[3];
                                else
                                {
                                    Console.WriteLine("'" + parameters[3].Trim() + "' is not recognized argument");
                                    Help();
                                    break;
                                }
                                // The session id has only a length limit; "[EMPTY]" is 7
                                // characters and passes.
                                if (parameters[4].Length < 40)
                                    currentSessionId = parameters[4];
                                else
                                {
                                    Console.WriteLine("'" + parameters[4].Trim() + "' is not recognized argument");
                                    Help();
                                    break;
                                }

                                // This request is handed to RoutineCommandProcessor directly, not
                                // to the communication manager.
                                RoutineCommandProcessor rcp = new RoutineCommandProcessor();
                                rcp.ProcessCommand(commandName, commandArgs, memberId, currentSessionId);
                            }
                            else
                            {
                                Console.WriteLine("Invalid arguments for Execute Command. Please provide the command name , parameter \"[EMPTY]\" if null, commandInvoke Type., current session id \"[EMPTY]\" if not from system tray.");
                                Help();
                            }
                            break;
                        default:
                            // Unknown switches print their text and the usage. This includes an
                            // empty first word from an argument made only of spaces.
                            Console.WriteLine("'" + parameters[0].Trim() + "' is not recognized argument");
                            Help();
                            break;
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ClientServiceInterface:Main");
                return 0;
            }
            catch (Exception ex)
            {
                // The exception message, and one level of inner message, are written to the
                // console before logging.
                Console.WriteLine(ex.Message);
                if (ex.InnerException != null)
                {
                    Console.WriteLine("InnerException:" + ex.InnerException.Message);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterface:Main : " + ex.Message);
                // HandleException receives the exception with the Rethrow policy. 100 is returned
                // only if that call comes back.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Rethrow);
                return 100;
            }
        }

        /// <summary>
        /// Prints the accepted parameters for the command line utility. Called when no/invalid parameter/s are passed by the user.
        /// </summary>
        private static void Help()
        {
            // Writes a fixed usage block. The catch only rethrows, so any console error reaches
            // the caller.
            try
            {
                Console.WriteLine();
                Console.WriteLine("NordaVo Client Interface utility.");
                Console.WriteLine("Copyright (c) Example Software Ltd. All rights reserved.");
                Console.WriteLine("Usage:-");

                Console.WriteLine("-------------------------------------Help-------------------------------------");
                Console.WriteLine("To notify registry change :            |   -RC <Registry Name> <Registry Value>");
                Console.WriteLine("To notify command status change :      |   -CS <Execution status (0 for failure, 1 for success)> <GUID of current command> <Message if any> <Result Filename> <Command Invoke Type (COMMAND or STANDALONE or SYSTEMTRAY> <client Unique Id (Only valid for STSTEMTRAY)>");
                Console.WriteLine("To send installatoin log :             |   -SF <file name in UploadFileStore folder>");
                Console.WriteLine("To execute command :                   |   -EC <command name> , <parameter \"[EMPTY]\" if null> , <commandInvoke Type (STANDALONE or SYSTEMTRAY)> <SessionId \"[EMPTY]\" if not from system tray.>");
                Console.WriteLine("------------------------------------------------------------------------------");
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// To valdiate command
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private static string[] ValidationParam(string[] param)
        {
            // The same array object is modified and returned, so the caller sees the stripped
            // values either way. The element count never changes.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Debug, "Begin::ValidationParam");
                for (int i = 0; i < param.Length; i++)
                {
                    // Removes every '|', '&', ',' and apostrophe from each element; for example
                    // "a|b,c" becomes "abc". A word that is only a comma becomes an empty element
                    // rather than being dropped, so it still counts in Main's length checks.
                    param[i] = param[i].Replace("|", "").Replace("&", "").Replace(",", "").Replace("'", "");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ValidationParam");
                return param;
            }
            catch (Exception ex)
            {
                // Errors are logged and thrown on to Main's catch.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error:ClientServiceInterface:ValidationParam " + ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// Filter the command from Bad words before sending to client.
        /// </summary>
        /// <param name="bWord"></param>
        /// <returns></returns>
        private static bool IsAvailableinWhiteList(string bWord)
        {
            // Returns true only when the word equals a list entry exactly, using case-sensitive
            // string equality. Null or empty input is never in the list and returns false.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::IsAvailableinWhiteList");
                bool isavailable = false;
                // The list is rebuilt on every call. A word found in it makes the method return
                // true, so membership here means acceptance. It holds switch names, invoke types,
                // status words, "0", "1" and command names.
                List<string> invalidWords = new List<string>() {
                    "SYSTEMTRAY","STANDALONE","COMMAND","[EMPTY]","0","1",
                    "Backup_Restore_Status","Completed_Failure","abcd",
                    "-RC","-CS", "-SF", "-EC","Installation_Status","Backup_Restore_Status","Reboot",
                    "Reinstall", "No_Installation", "Installation_Pending", "InProgress",
                    "Completed_Success", "Completed_Failure", "No_Backup",
                    "No_Restore", "InProgress", "Backup_Completed_Success", "Backup_Completed_Failure",
                    "Restore_Completed_Success", "Restore_Completed_Failure",
                    "Restore_Needed", "Restore_NotNeeded","HEARTBEAT","TASKCHECK",

                    "UNREGISTER","RESTARTSERVER","RESTARTSERVICE","SYSTEMDIAGNOSIS",
                    "UPDATEAUTHKEY", "SENDDIAGNOSTICSLOG", "SETCRL","STOPSERVICE",
                    "REINSTALL", "SETSIGNATUREVALIDATION", "UPDATEJAMCONFIG",
                    "DISCOVERYSCHEDULEREMOVAL", "URLCHECK","DEVICECONNECT"                    };
                if (invalidWords.Contains(bWord))
                {
                    isavailable = true;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::IsAvailableinWhiteList:");
                return isavailable;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// The service behavior attribute asks for a single, reentrant instance when the type is hosted
    /// as a WCF service. Main reaches the type only through the static CommunicationManagerInstance
    /// property.
    /// </summary>
    [System.ServiceModel.ServiceBehaviorAttribute(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Reentrant, InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class ClientServiceInterfaceCommunicationManager
    {
        /// <summary>
        /// volatile makes the fully built instance visible to other threads before they skip the
        /// lock in the getter.
        /// </summary>
        private static volatile ClientServiceInterfaceCommunicationManager instance;

        /// <summary>
        /// Lock object used only while the instance is first created.
        /// </summary>
        private static object syncRootForCommunicationManagerInstance = new object();

        /// <summary>
        /// The constructor is private, so the only instance comes from
        /// CommunicationManagerInstance.
        /// </summary>
        private ClientServiceInterfaceCommunicationManager() { }

        /// <summary>
        /// Instance variable for singleton class implementation
        /// </summary>
        public static ClientServiceInterfaceCommunicationManager CommunicationManagerInstance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from making a second
                // instance.
                if (instance == null)
                {
                    lock (syncRootForCommunicationManagerInstance)
                    {
                        if (instance == null)
                        {
                            instance = new ClientServiceInterfaceCommunicationManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Notify Server of Registry change
        /// </summary>
        /// <param name="args"></param>
        public void NotifyRegistryChange(String[] args)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange");
                // Create a ChannelFactory - factory for creating connection channels between client and server
                using (var factory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                {
                    // Create a ChannelFactory - factory for creating connection channels between client and server
                    var channel = factory.CreateChannel();
                    try
                    {
                        channel.NotifyRegistryChange(args[1], args[2]);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException)
                    {
                        // A missing server pipe is reported as a plain Exception with a readable
                        // message. The finally block still closes the channel before that
                        // exception leaves.
                        throw new Exception("Server pipe not found. Please check the availability of client service 'IXVEVO.NordaVo.MC.ClientService'.");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        // Runs on success and on failure alike, so every channel made here is
                        // closed or aborted.
                        CloseChannel((System.ServiceModel.ICommunicationObject)channel);
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterfaceCommunicationManager:NotifyRegistryChange: " + ex.Message);
                // The error is shown, logged and passed to HandleException. If that call returns,
                // the error is thrown on to Main, whose catch prints and logs it again.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Rethrow);
                throw ex;
            }

        }

        /// <summary>
        /// To Validate File Full Path
        /// </summary>
        /// <param name="exeFullpath"></param>
        /// <returns></returns>
        private bool ValidateExeFullPath(String exeFullpath)
        {
            // Accepts a path only when all of these hold: its directory ends with
            // "CommandResults", the path ends with ".xml", and the directory contains neither ".\"
            // nor "..\". For example, C:\Lib\CommandResults\Status.xml passes and
            // C:\Lib\Other\Status.xml fails.
            bool isAvailable = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "ValidateExeFullPath");
                // GetDirectoryName returns null for a root path, and IsMatch then throws. The
                // catch turns that into false.
                string strSystemDrive = Path.GetDirectoryName(exeFullpath);
                // The pattern has no anchors, so it matches any directory with at least one
                // character other than a backslash, colon, *, ?, | or line break. In practice it
                // mainly rejects an empty directory. EndsWith is case-sensitive.
                if (System.Text.RegularExpressions.Regex.IsMatch(strSystemDrive, @"(?:[^\\:*?|\r\n]+\\*)") &&
                    strSystemDrive.EndsWith("CommandResults") && exeFullpath.EndsWith(".xml") && !strSystemDrive.Contains(@".\") && !strSystemDrive.Contains(@"..\"))
                {
                    isAvailable = true;
                }
                else
                {
                    isAvailable = false;
                }


                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "ValidateExeFullPath");
                return isAvailable;
            }
            catch (Exception ex)
            {
                // Any failure here is logged with backslashes removed and treated as an invalid
                // path. This includes invalid path characters rejected by GetDirectoryName.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::MainWindow:ValidateExeFullPath, " + ex.Message.Replace(@"\", string.Empty));
                return false;
            }
        }

        /// <summary>
        /// Notify Server of Command execution status
        /// </summary>
        /// <param name="args"></param>
        public void NotifyCommandExecutionStatus(string[] args)
        {
            // Expects Main's seven-element -CS array. Indexes 1 to 6 are read below, so a shorter
            // array throws IndexOutOfRangeException into the catch.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterfaceCommunicationManager:NotifyCommandExecutionStatus");

                // Only "1" counts as success; any other status, including "0", gives false.
                bool isSuccess = args[1].Trim() == "1" ? true : false;
                string commandGUID = args[2].Trim();
                string message = args[3].Trim();
                string resultFileName = args[4].Trim();
                string invokeType = args[5].Trim();
                string sessionId = args[6].Trim();
                // The invoke type is upper-cased and compared with CommandInvokeType member names,
                // so "Command" selects the COMMAND branch.
                string commandInvokeType = invokeType.ToUpper();
                // COMMAND results go to the server only if the file name passes isValidxmlFile. A
                // COMMAND call with any other name matches neither branch and sends nothing.
                if (commandInvokeType == (CommandInvokeType.COMMAND).ToString() && isValidxmlFile(resultFileName))
                {
                    // A new factory is built for this call, with the same server address and
                    // binding configuration as the other notify methods.
                    using (var factoryStandardCommand = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                    {
                        // Create a ChannelFactory - factory for creating connection channels between client and server
                        var channel = factoryStandardCommand.CreateChannel();
                        try
                        {
                            channel.NotifyCommandExecutionStatus(isSuccess, commandGUID, message, resultFileName);
                        }
                        catch (System.ServiceModel.EndpointNotFoundException)
                        {
                            throw new Exception("Server pipe not found. Please check the availability of client service 'IXVEVO.NordaVo.MC.ClientService'.");
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            CloseChannel((System.ServiceModel.ICommunicationObject)channel);
                        }
                    }
                }
                else if ((commandInvokeType == (CommandInvokeType.SYSTEMTRAY).ToString() || commandInvokeType == (CommandInvokeType.STANDALONE).ToString()))
                {
                    // SYSTEMTRAY and STANDALONE first try to read the result XML locally. Every
                    // string starts empty, so later steps still run when the file is missing,
                    // invalid or mismatched.
                    string commandResultXMLString = string.Empty;
                    string presentWorkingDirPath = string.Empty;
                    string commandResultPath = string.Empty;
                    string fullPath = string.Empty;
                    string xmlCommandGUID = string.Empty;
                    string xmlCommandName = string.Empty;
                    // If the CommandLibraryPath setting is missing, ToUpper throws here, before
                    // anything is sent. The setting is appended to the application base directory,
                    // and GetFullPath resolves any ".." segments in the result.
                    presentWorkingDirPath = ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                    fullPath = Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory + presentWorkingDirPath);
                    // The result path is built only for a name of letters and underscores ending
                    // in .xml. Otherwise it stays empty and File.Exists below returns false.
                    if (isValidxmlFile(resultFileName))
                    {
                        commandResultPath = fullPath + "\\CommandResults\\" + resultFileName;

                    }
                    // All three checks must pass: the name is non-empty, the file exists, and
                    // ValidateExeFullPath confirms it sits in a CommandResults directory.
                    if (!string.IsNullOrEmpty(resultFileName.Trim()) && File.Exists(commandResultPath) && ValidateExeFullPath(commandResultPath))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTD processing is prohibited and no resolver is set, so a DOCTYPE makes
                        // XmlReader throw and no external resources are resolved.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        XDocument commandResult = XDocument.Load(XmlReader.Create(commandResultPath, settings));
                        var results = from item in commandResult.Descendants("Results")
                                      select item;
                        // Only the first Results element is used. A file without one, or without a
                        // CommandId or CommandName attribute on it, throws NullReferenceException
                        // into the outer catch.
                        XElement resultNode = results.FirstOrDefault();
                        xmlCommandGUID = resultNode.Attribute("CommandId").Value;
                        xmlCommandName = resultNode.Attribute("CommandName").Value;

                        // The XML is kept only when its CommandId equals the command-line GUID,
                        // both trimmed. Otherwise the result string stays empty while
                        // xmlCommandName is still set.
                        if (xmlCommandGUID.Trim() == commandGUID.Trim())
                        {
                            // XDocument.ToString leaves out the XML declaration, and CRLF pairs
                            // are removed so the text is sent as one line.
                            commandResultXMLString = commandResult.ToString().Trim().Replace("\r\n", string.Empty);
                        }
                    }
                    // The server is notified only while the registry field Registered reads "Y"
                    // (trimmed, any case). The tray step further down runs either way.
                    if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered").Trim().ToUpper() == "Y")
                    {
                        // Create a ChannelFactory - factory for creating connection channels between client and server
                        using (var factory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                        {
                            var channel = factory.CreateChannel();
                            try
                            {
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Info::ClientServiceInterfaceCommunicationManager:NotifyCommandExecutionStatus : Sending status to server through client service. Params >>> isSuccess :" + isSuccess.ToString()
                                    + ", guid :" + commandGUID + ", message :" + message
                                    + ", resultFileName :" + resultFileName
                                );
                                // The server receives the file name, not the XML. The XML string
                                // is used only by the fallback and tray paths.
                                channel.NotifyCommandExecutionStatus(isSuccess, commandGUID, message, resultFileName);
                            }
                            catch (System.ServiceModel.EndpointNotFoundException)
                            {
                                // When the client service pipe is absent, a CommandResult payload
                                // is published through NotificationManager instead, and no
                                // exception reaches the caller.
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Info::ClientServiceInterfaceCommunicationManager:NotifyCommandExecutionStatus : Client service not found. Sending status to server from interface. Params >>> isSuccess :"
                                    + isSuccess.ToString()
                                    + ", guid :" + commandGUID
                                    + ", message :" + message
                                    + ", resultFileName :" + resultFileName);

                                NotificationManager NotificationManagerInstance = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager.NotificationManagerInstance;
                                IXVEVO.NordaVo.ManagementConsole.Client.Controller.Controller ControllerInstance = IXVEVO.NordaVo.ManagementConsole.Client.Controller.Controller.ControllerInstance;
                                StringValuePayload stringPayload = new StringValuePayload();
                                stringPayload.StringPayloadEnum = StringValuePayloadEnum.CommandResult;
                                stringPayload.StringValue = string.Empty;
                                // The payload carries only the result XML, which stays unset when
                                // the file was not read or its CommandId did not match. The
                                // success flag, GUID and message are not included.
                                if (!string.IsNullOrEmpty(commandResultXMLString))
                                {
                                    stringPayload.CommandResultXmlString = commandResultXMLString;
                                }
                                NotificationManager.NotificationManagerInstance.Publish(stringPayload);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                            finally
                            {
                                CloseChannel((System.ServiceModel.ICommunicationObject)channel);
                            }
                        }
                    }
                    if (commandInvokeType == (CommandInvokeType.SYSTEMTRAY).ToString())
                    {
                        // The tray always gets error code 0, whatever isSuccess is, and the
                        // command name read from the XML, which is empty if the file was not
                        // loaded. A non-endpoint error in the server step leaves through the catch
                        // and skips this call.
                        SendCommandStatusToTray(0, xmlCommandName, CommandInvokeType.SYSTEMTRAY, commandResultXMLString, sessionId);
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ClientServiceInterfaceCommunicationManager:NotifyCommandExecutionStatus");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterfaceCommunicationManager:NotifyCommandExecutionStatus: " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Rethrow);
                throw ex;
            }
        }

        /// <summary>
        /// To Validate xml file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool isValidxmlFile(string filename)
        {
            bool isvalid = false;
            try
            {
                // Accepts one or more ASCII letters or underscores followed by a lowercase ".xml",
                // and nothing else. "Backup_Result.xml" passes; "result1.xml", "a.b.xml", "X.XML"
                // and "..\x.xml" fail, so the name cannot include a folder part.
                Regex regex = new Regex("^[A-Za-z_]+\\.xml$");
                if (regex.IsMatch(filename))
                {
                    isvalid = true;
                }
                return isvalid;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Error::ClientServiceInterfaceCommunicationManager:isValidxmlFile" + ex.Message);
                // A null name makes IsMatch throw, and this catch turns that into false.
                return false;
            }
        }
        /// <summary>
        /// To send uploaded file's info to server.
        /// </summary>
        /// <param name="fullyQualifiedFile"></param>
        public void NotifyUploadfile(string fullyQualifiedFile)
        {
            // Sends the file name to the server pipe. If that endpoint is missing, it publishes an
            // UploadFile payload with the same name instead and returns normally.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterfaceCommunicationManager:NotifySendLogfile");
                // Create a ChannelFactory - factory for creating connection channels between client and server
                using (var factory = new ChannelFactory<IClientToServerMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Server")))
                {
                    var channel = factory.CreateChannel();
                    try
                    {
                        channel.NotifyUploadfile(fullyQualifiedFile);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException)
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Info::ClientServiceInterfaceCommunicationManager:NotifySendLogfile : Client service not found. uploading file to server from interface.");
                        NotificationManager NotificationManagerInstance = IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager.NotificationManager.NotificationManagerInstance;
                        IXVEVO.NordaVo.ManagementConsole.Client.Controller.Controller ControllerInstance = IXVEVO.NordaVo.ManagementConsole.Client.Controller.Controller.ControllerInstance;
                        StringValuePayload stringPayload = new StringValuePayload();
                        stringPayload.StringPayloadEnum = StringValuePayloadEnum.UploadFile;
                        stringPayload.StringValue = fullyQualifiedFile;
                        NotificationManager.NotificationManagerInstance.Publish(stringPayload);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        CloseChannel((System.ServiceModel.ICommunicationObject)channel);
                    }
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterfaceCommunicationManager:NotifySendLogfile");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterfaceCommunicationManager:NotifySendLogfile: " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Rethrow);
                throw ex;
            }
        }

        /// <summary>
        /// To Send Command status to client tray
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="commandName"></param>
        /// <param name="commandInvokeType"></param>
        /// <param name="commandResultXML"></param>
        /// <param name="sessionId"></param>
        public void SendCommandStatusToTray(int errorCode, string commandName, CommandInvokeType commandInvokeType, string commandResultXML, string sessionId)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::ClientServiceInterfaceCommunicationManager:SendCommandStatusToTray");
            if (RegistryClass.RegClassInstance.GetRegistryFieldValue("InstallTypeSWOnly").ToUpper().Trim()
                == "1")
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Info::ClientServiceInterfaceCommunicationManager:SendCommandStatusToTray: Software Only Install. Skip from sending message to system tray.");
            }
            else
            {
                if (!string.IsNullOrEmpty(sessionId.Trim()))
                {
                    using (var factory = new ChannelFactory<IServerToClientMessagesServiceContract>(new NetNamedPipeBinding("MCNamedPipeBinding"), new EndpointAddress("net.pipe://localhost/Client" + sessionId)))
                    {
                        var channel = factory.CreateChannel();
                        try
                        {
                            channel.NotifyCommandExecutionStatusToTray(errorCode, commandName, CommandInvokeType.SYSTEMTRAY, commandResultXML);
                        }
                        catch (System.ServiceModel.EndpointNotFoundException ex)
                        {
                            // A tray with no listening pipe is only logged, so a missing tray
                            // never fails the status call.
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterfaceCommunicationManager:SendCommandStatusToTray:ClientId : " + sessionId + ":" + ex.Message);
                        }
                        catch (Exception ex)
                        {
                            // Other errors are logged with the session id and passed to
                            // HandleException with the Rethrow policy.
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::ClientServiceInterfaceCommunicationManager:SendCommandStatusToTray:ClientId : " + sessionId + ":" + ex.Message);
                            NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.Rethrow);
                        }
                        finally
                        {
                            CloseChannel((System.ServiceModel.ICommunicationObject)channel);
                        }
                    }
                }
            }
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::ClientServiceInterfaceCommunicationManager:SendCommandStatusToTray");
        }

        /// <summary>
        /// Channel closing function
        /// </summary>
        /// <param name="channel"></param>
        private void CloseChannel(System.ServiceModel.ICommunicationObject channel)
        {
            // Closes an opened channel gracefully; a channel that was never opened goes straight
            // to the finally block. There the channel is always aborted and disposed, so it is
            // torn down on every path, even when Close throws.
            try
            {
                if (channel.State == System.ServiceModel.CommunicationState.Opened)
                {
                    if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                        channel.Abort();
                    else
                        channel.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Abort and Dispose run even after a successful Close. The cast relies on the
                // channel implementing IDisposable, which channels made by ChannelFactory do.
                channel.Abort();
                ((IDisposable)channel).Dispose();
                channel = null;
            }
        }
    }
}
