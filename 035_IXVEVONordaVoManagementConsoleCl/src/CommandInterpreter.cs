/*
 * Lazily created singleton that loads command definitions from CommandLibrary.xml into a table
 * keyed by name, then handles two kinds of string payload from the notification manager. A payload
 * flagged NotifyCommandElementToProcess is parsed for its first Command element, and that
 * element's Name selects a Command whose Execute is run. A payload flagged
 * SendCommandForUserAction is looked up the same way, but the XML and the command's message are
 * forwarded to InterpreterUtility. Bad XML, a missing attribute, an unknown name or an Execute
 * exception is reported by publishing an UpdateCommandStatusPayload with Error status and whatever
 * Guid had been read. Both handlers are subscribed on background threads, and the table is written
 * only during construction.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Linq;
    using System.Xml.Linq;

    using Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using Microsoft.Practices.Prism.Events;
    using NotificationManager;

    public class CommandInterpreter
    {
        /// <summary>
        /// Volatile so that threads reaching the double-checked lock in CommandInterpreterInstance
        /// read the field's latest value rather than a stale one.
        /// </summary>
        private static volatile CommandInterpreter instance;
        private static object syncRootForCommandInterpreterInstance = new object();

        /// <summary>
        /// Filled once by InitCommands and only read afterwards by both handlers. The Hashtable
        /// indexer returns null for an absent key, and the handlers treat that as "not found".
        /// </summary>
        private Hashtable commands = new Hashtable();

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandInterpreter"/> class.
        /// </summary>
        private CommandInterpreter()
        {
            try
            {
                // Entry for all logs
                // 1) log entry of the method
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "Begin::CommandInterpreter:CommandInterpreter");
                // InitCommands rethrows on failure, so a broken library skips both subscriptions
                // below and reaches the catch, leaving an instance that handles no payloads.
                this.InitCommands();

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "Begin::CommandInterpreter:CommandInterpreter(): Subscribe NotifyCommandElementToProcess");

                // Each handler is unsubscribed before it is subscribed. The filter lambdas route a
                // single payload type to two handlers by StringPayloadEnum.
                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(SendCommandForUserAction);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(SendCommandForUserAction, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.SendCommandForUserAction);

                NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(RunCommand);
                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.RunCommand, ThreadOption.BackgroundThread, false, i => i.StringPayloadEnum == StringValuePayloadEnum.NotifyCommandElementToProcess);

                // 3) log method exit
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "End::CommandInterpreter:CommandInterpreter");
            }
            catch (Exception e)
            {
                // 2) log for errors
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::CommandInterpreter:CommandInterpreter:Exception occurred while intializing in constructor" + e.Message);
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.PublicFacingExceptionPolicy);
            }
        }

        /// <summary>
        /// Double-checked locking: the outer null test avoids taking the lock once the instance
        /// exists, and the inner test stops two threads that both passed the outer test from
        /// building two instances.
        /// </summary>
        public static CommandInterpreter CommandInterpreterInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForCommandInterpreterInstance)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "CommandInterpreter:CommandInterpreterInstance:Creating new CommandInterpreter Instance");
                            instance = new CommandInterpreter();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "CommandInterpreter:CommandInterpreterInstance:Created new CommandInterpreter Instance successfully");
                        }
                    }
                }
                return instance;
            }
        }

        public void RunCommand(StringValuePayload commandElement)
        {
            // Both start empty. A failure before Guid is read publishes an Error with an empty
            // Guid. A payload with no Command element leaves name empty, so the lookup of "" fails
            // and is reported as "Command not found in library."
            string name = string.Empty;
            string guid = string.Empty;

            string commandXml;
            try
            {
                // For example, "  <Command Guid='g' Name='n'/>\r\n" becomes "<Command Guid='g'
                // Name='n'/>". A null StringValue or malformed XML throws here and is published as
                // an Error.
                commandXml = commandElement.StringValue.Trim().Replace("\r\n", string.Empty);
                // Descendants finds Command elements at any depth. Only the first is used, and any
                // others are ignored.
                var ele = XDocument.Parse(commandXml).Descendants("Command").Select(item => item).FirstOrDefault();
                if (ele != null)
                {
                    // A Command element lacking Name or Guid throws here, and an Error status is
                    // published for it.
                    guid = ele.Attribute("Guid").Value.Trim();
                    name = ele.Attribute("Name").Value.Trim();
                }
            }
            catch (Exception ex)
            {
                UpdateCommandStatusPayload updateCommandPyl = new UpdateCommandStatusPayload();
                updateCommandPyl.Guid = guid;
                updateCommandPyl.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Error;
                updateCommandPyl.Message = ex.Message;

                NotificationManager.NotificationManagerInstance.Publish(updateCommandPyl);
                return;
            }

            // The lookup uses the trimmed Name exactly as the library key was added, so it is
            // case-sensitive and a Name that differs only in case is reported as not found.
            var command = (Command)this.commands[name];
            if (command == null)
            {
                UpdateCommandStatusPayload updateCommandPyl = new UpdateCommandStatusPayload();
                updateCommandPyl.Guid = guid;
                updateCommandPyl.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Error;
                updateCommandPyl.Message = "Command not found in library.";

                NotificationManager.NotificationManagerInstance.Publish(updateCommandPyl);
                return;
            }

            try
            {
                // Execute gets the cleaned XML, not the raw payload string.
                command.Execute(commandXml);
            }
            catch (Exception ex)
            {
                var message = ex.Message;

                UpdateCommandStatusPayload updateCommandPyl = new UpdateCommandStatusPayload();
                updateCommandPyl.Guid = guid;
                updateCommandPyl.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Error;
                updateCommandPyl.Message = message;

                NotificationManager.NotificationManagerInstance.Publish(updateCommandPyl);
            }
        }

        /// <summary>
        /// Parses and looks up the command exactly as RunCommand does, but never executes it.
        /// Exceptions thrown by ProcessCommand are not caught here.
        /// </summary>
        private void SendCommandForUserAction(StringValuePayload commandElement)
        {
            string name = string.Empty;
            string guid = string.Empty;

            string commandXml;
            try
            {
                commandXml = commandElement.StringValue.Trim().Replace("\r\n", string.Empty);
                var ele = XDocument.Parse(commandXml).Descendants("Command").Select(item => item).FirstOrDefault();
                if (ele != null)
                {
                    // As in RunCommand, Guid is read first so a missing Name is reported for it.
                    guid = ele.Attribute("Guid").Value.Trim();
                    name = ele.Attribute("Name").Value.Trim();
                }
            }
            catch (Exception ex)
            {
                UpdateCommandStatusPayload updateCommandPyl = new UpdateCommandStatusPayload();
                updateCommandPyl.Guid = guid;
                updateCommandPyl.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Error;
                updateCommandPyl.Message = ex.Message;

                NotificationManager.NotificationManagerInstance.Publish(updateCommandPyl);
                return;
            }

            var command = (Command)this.commands[name];
            if (command == null)
            {
                UpdateCommandStatusPayload updateCommandPyl = new UpdateCommandStatusPayload();
                updateCommandPyl.Guid = guid;
                updateCommandPyl.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Error;
                updateCommandPyl.Message = "Command not found in library.";

                NotificationManager.NotificationManagerInstance.Publish(updateCommandPyl);
                return;
            }

            // The message configured for this command in the library is passed along with the XML.
            var message = command.CommandMessage;
            InterpreterUtility.InterpreterUtilityInstance.ProcessCommand(commandXml, message);
        }

        private void InitCommands()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "Begin::CommandInterpreter:InitCommands");

                // A missing CommandLibraryPath setting makes ToUpper throw, and the error is
                // logged and rethrown. With a base directory ending in "\App\" and the setting
                // "config", the file loaded is "...\App\CONFIG\CommandLibrary.xml".
                var commandLibraryPath = ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                var doc = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + commandLibraryPath + @"\CommandLibrary.xml");

                if (doc != null)
                {
                    //Read the commands and initialize library
                    var x = doc.Descendants("Command")
                                         .Select(item => item).ToList();

                    // The (string) cast yields null for an element without Trigger, so that
                    // element is skipped. Only the exact values "SHELL" and "NOTIFICATION" load a
                    // command, and any other Trigger is ignored.
                    var shellCommandList = x.Where(it => (string)it.Attribute("Trigger") == "SHELL").ToList();
                    foreach (var element in shellCommandList)
                    {
                        // A SHELL entry without Name, Message, FileName or CheckSum throws a
                        // NullReferenceException and aborts the whole load.
                        this.AddCommandToMemory(new ShellCommand(element.Attribute("Name").Value,
                                                            element.Attribute("Message").Value,
                                                            element.Attribute("FileName").Value.Trim(),
                                                            element.Attribute("CheckSum").Value));
                    }

                    var notificationCommandList = x.Where(it => (string)it.Attribute("Trigger") == "NOTIFICATION").ToList();
                    foreach (var element in notificationCommandList)
                    {
                        // A NOTIFICATION entry needs only Name and Message.
                        this.AddCommandToMemory(new NotificationCommands(element.Attribute("Name").Value,
                                                            element.Attribute("Message").Value));
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "End::CommandInterpreter:InitCommands");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::CommandInterpreter:InitCommands" + ex.Message);
                throw;
            }
        }

        private void AddCommandToMemory(Command command)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "Begin::CommandInterpreter:AddCommand");

                // Hashtable.Add throws on a duplicate key, so two library entries with the same
                // Name make initialization fail instead of one replacing the other.
                this.commands.Add(command.CommandName, command);

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "End::CommandInterpreter:AddCommand");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::CommandInterpreter:AddCommand" + ex.Message);
                throw;
            }
        }
    }
}
