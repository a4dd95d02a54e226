namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    #region :: Using System ::
    using System;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using Microsoft.Practices.Prism.Events;
    using NotificationManager;
    #endregion

    /// <summary>
    /// The queue of commands the server sent, kept in CommandQueue.xml beside the command library
    /// as &lt;NordaVoCommandQueue&gt;&lt;Commands&gt;&lt;Command Id Guid UniqueId Name Parameters Status
    /// ProcessStartUTCTime/&gt;. Commands arrive as NotifyCommandInQueueToUser payloads; the oldest
    /// queued one goes to the interpreter for the user's action once no other is being handled, and
    /// the status updates of the interpreter are written back to its entry.
    /// </summary>
    public class CommandQueue
    {
        private static volatile CommandQueue instance;

        private static object syncRootForCommandQueueInstance = new object();

        private static object queueSync = new object();

        private static string queueFilePath;

        private CommandQueue()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::CommandQueue:CommandQueue()");
                lock (queueSync)
                {
                    LoadQueue();

                    // A command that waited for the user when the process stopped is picked again
                    // by the interpreter as aborted.
                    foreach (XElement command in XmlDocCommandQueue.Descendants("Command").Where(c => (string)c.Attribute("Status") == ((int)CommandStatus.Accepted).ToString()))
                    {
                        command.SetAttributeValue("Status", (int)CommandStatus.Aborted);
                    }

                    SaveQueue();
                }

                NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(this.AddCommands, ThreadOption.PublisherThread, true, i => i != null && i.StringPayloadEnum == StringValuePayloadEnum.NotifyCommandInQueueToUser);
                NotificationManager.NotificationManagerInstance.Subscribe<UpdateCommandStatusPayload>(this.UpdateStatus, ThreadOption.PublisherThread, true, i => i != null);
                CommandInterpreter interpreter = CommandInterpreter.CommandInterpreterInstance;
                // Its constructor re-picks the aborted command for the interpreter.
                InterpreterUtility utility = InterpreterUtility.InterpreterUtilityInstance;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::CommandQueue:CommandQueue()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::CommandQueue:CommandQueue():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// The queue document; null until the queue is first created.
        /// </summary>
        public static XDocument XmlDocCommandQueue { get; private set; }

        public static CommandQueue CommandQueueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForCommandQueueInstance)
                    {
                        if (instance == null)
                        {
                            instance = new CommandQueue();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Adds each Command element of the payload's XML that is not queued yet (by Guid), then
        /// sends the next command on.
        /// </summary>
        private void AddCommands(StringValuePayload payload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::CommandQueue:AddCommands()");
                if (string.IsNullOrWhiteSpace(payload.StringValue))
                {
                    return;
                }

                lock (queueSync)
                {
                    XElement commands = XmlDocCommandQueue.Root.Element("Commands");
                    int nextId = commands.Elements("Command").Select(c => (int?)c.Attribute("Id") ?? 0).DefaultIfEmpty(0).Max() + 1;
                    foreach (XElement received in XDocument.Parse(payload.StringValue.Trim()).Descendants("Command"))
                    {
                        string guid = ((string)received.Attribute("Guid") ?? string.Empty).Trim();
                        if (guid.Length == 0 || commands.Elements("Command").Any(c => (string)c.Attribute("Guid") == guid))
                        {
                            continue;
                        }

                        commands.Add(new XElement(
                            "Command",
                            new XAttribute("Id", nextId++),
                            new XAttribute("Guid", guid),
                            new XAttribute("UniqueId", ((string)received.Attribute("UniqueId") ?? string.Empty).Trim()),
                            new XAttribute("Name", ((string)received.Attribute("Name") ?? string.Empty).Trim()),
                            new XAttribute("Parameters", ((string)received.Attribute("Parameters") ?? string.Empty).Trim()),
                            new XAttribute("Status", (int)CommandStatus.InQueue),
                            new XAttribute("ProcessStartUTCTime", string.Empty)));
                    }

                    SaveQueue();
                }

                this.SendNextCommand();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::CommandQueue:AddCommands()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::CommandQueue:AddCommands():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// Writes a status update to the command's entry; a command that is finished lets the
        /// next one go.
        /// </summary>
        private void UpdateStatus(UpdateCommandStatusPayload payload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::CommandQueue:UpdateStatus()");
                CommandStatus status = ToCommandStatus(payload.CommandStatus);
                lock (queueSync)
                {
                    XElement command = XmlDocCommandQueue.Descendants("Command").FirstOrDefault(c => (string)c.Attribute("Guid") == (payload.Guid ?? string.Empty).Trim());
                    if (command == null)
                    {
                        return;
                    }

                    command.SetAttributeValue("Status", (int)status);
                    if (status == CommandStatus.InProcess)
                    {
                        command.SetAttributeValue("ProcessStartUTCTime", DateTime.UtcNow.ToString("o"));
                    }

                    SaveQueue();
                }

                if (payload.CommandStatus == UpdateCommandStatusPayload.PayLoadCommandStatus.CommandAccepted)
                {
                    this.SendCommandToProcess(payload.Guid);
                }

                if (IsFinished(status))
                {
                    this.SendNextCommand();
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::CommandQueue:UpdateStatus()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::CommandQueue:UpdateStatus():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LogAndNotify);
            }
        }

        /// <summary>
        /// Sends the oldest queued command to the interpreter for the user's action, unless a
        /// command is still waiting for the user or running; a running one past its library
        /// time-out is ended as timed out first.
        /// </summary>
        private void SendNextCommand()
        {
            XElement next;
            lock (queueSync)
            {
                next = XmlDocCommandQueue.Descendants("Command").FirstOrDefault(c => (string)c.Attribute("Status") == ((int)CommandStatus.InProcess).ToString()
                    && InterpreterUtility.InterpreterUtilityInstance.IsCommandProcessingTimedOut((string)c.Attribute("Name"), (DateTime)c.Attribute("ProcessStartUTCTime")));
            }

            if (next != null)
            {
                NotificationManager.NotificationManagerInstance.Publish(new UpdateCommandStatusPayload { Guid = (string)next.Attribute("Guid"), CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessTimedOut, Message = "Command processing timed out." });
                return;
            }

            lock (queueSync)
            {
                var commands = XmlDocCommandQueue.Descendants("Command").ToList();
                if (commands.Any(c => !IsFinished((CommandStatus)int.Parse((string)c.Attribute("Status"))) && (string)c.Attribute("Status") != ((int)CommandStatus.InQueue).ToString()))
                {
                    return;
                }

                next = commands.Where(c => (string)c.Attribute("Status") == ((int)CommandStatus.InQueue).ToString())
                               .OrderBy(c => (int)c.Attribute("Id"))
                               .FirstOrDefault();
                if (next == null)
                {
                    return;
                }

                next.SetAttributeValue("Status", (int)CommandStatus.Accepted);
                SaveQueue();
            }

            var single = new XDocument(new XElement("NordaVoCommandQueue", new XElement("Commands", new XElement(next))));
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload
            {
                StringPayloadEnum = StringValuePayloadEnum.SendCommandForUserAction,
                StringValue = single.ToString(SaveOptions.DisableFormatting)
            });
        }

        /// <summary>
        /// A command the users accepted goes to the interpreter to be run.
        /// </summary>
        private void SendCommandToProcess(string guid)
        {
            XElement command;
            lock (queueSync)
            {
                command = XmlDocCommandQueue.Descendants("Command").FirstOrDefault(c => (string)c.Attribute("Guid") == (guid ?? string.Empty).Trim());
                if (command == null)
                {
                    return;
                }

                command = new XElement(command);
            }

            var single = new XDocument(new XElement("NordaVoCommandQueue", new XElement("Commands", command)));
            NotificationManager.NotificationManagerInstance.Publish(new StringValuePayload
            {
                StringPayloadEnum = StringValuePayloadEnum.NotifyCommandElementToProcess,
                StringValue = single.ToString(SaveOptions.DisableFormatting)
            });
        }

        private static bool IsFinished(CommandStatus status)
        {
            return status == CommandStatus.Success || status == CommandStatus.SuccessWithResultFile || status == CommandStatus.Failed
                || status == CommandStatus.Error || status == CommandStatus.NotAccepted;
        }

        private static CommandStatus ToCommandStatus(UpdateCommandStatusPayload.PayLoadCommandStatus status)
        {
            switch (status)
            {
                case UpdateCommandStatusPayload.PayLoadCommandStatus.CommandAccepted:
                    return CommandStatus.InProcess;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.CommandPicked:
                    return CommandStatus.Repicked;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.InProcess:
                    return CommandStatus.InProcess;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.ProcessCompleted:
                    return CommandStatus.Success;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.SuccessWithResultFile:
                    return CommandStatus.SuccessWithResultFile;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.NotAccepted:
                case UpdateCommandStatusPayload.PayLoadCommandStatus.CommandCancelled:
                    return CommandStatus.NotAccepted;
                case UpdateCommandStatusPayload.PayLoadCommandStatus.InQueue:
                    return CommandStatus.InQueue;
                default:
                    return CommandStatus.Failed;
            }
        }

        private static void LoadQueue()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["CommandLibraryPath"];
            queueFilePath = Path.Combine(folder, "CommandQueue.xml");
            XmlDocCommandQueue = File.Exists(queueFilePath)
                ? XDocument.Load(queueFilePath)
                : new XDocument(new XElement("NordaVoCommandQueue", new XElement("Commands")));
        }

        private static void SaveQueue()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(queueFilePath));
            XmlDocCommandQueue.Save(queueFilePath);
        }
    }
}
