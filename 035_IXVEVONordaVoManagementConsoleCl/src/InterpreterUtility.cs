/*
 * Decides whether a command received from the server may run by offering it to the users logged on
 * to this machine and publishing the outcome through the notification manager. A single lazily
 * created instance subscribes to Okay/Cancel replies in its constructor. ProcessCommand then opens
 * one reply slot for each terminal-services session that has a user account, starts a wait timer
 * and may publish a balloon. The verdict is published when the timer elapses or as soon as every
 * slot is answered. Both paths run under one lock that guards the reply table, the current Guid
 * and the timer. On construction it also re-announces an aborted command and, for a pending server
 * restart, checks the System event log on a pool thread.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    #region :: Using System ::
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using System.Xml;
    using System.Xml.Linq;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
    using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using Cassia;
    using Microsoft.Practices.Prism.Events;
    using System.Globalization;
    #endregion

    /// <summary>
    /// Utility class which provides all operations
    /// </summary>
    public class InterpreterUtility
    {
        #region :: Variables ::

        /// <summary>
        /// Interpreter Utility instance for singleton
        /// </summary>
        private static volatile InterpreterUtility instance;

        #endregion ::End of Variables::
        
        /// <summary>
        /// Object lock
        /// </summary>
        private static object syncRootForInterpreterUtilityInstance = new object();

        /// <summary>
        /// Object lock for hash table
        /// </summary>
        private static object hashTableSync = new object();

        /// <summary>
        /// Timer 
        /// </summary>
        private System.Timers.Timer commandWaitTimer;

        /// <summary>
        /// One slot for each session that had a user account when ProcessCommand ran, keyed "0",
        /// "1" and so on; each value is an empty string until a reply sets it to "TRUE" or "FALSE".
        /// It is set to null once a verdict is published, which the timer handler and the reply
        /// handler read as nothing pending. Guarded by hashTableSync.
        /// </summary>
        private Hashtable loggedInUserResponseForCommand;

        /// <summary>
        /// Script path from the latest ExecuteCommand call.
        /// </summary>
        private string shellScriptFile;

        /// <summary>
        /// Lets the constructor run CheckRestartServerStatus through BeginInvoke on a thread-pool
        /// thread, so reading the event log does not hold up creating the instance.
        /// </summary>
        private delegate void CheckRestartServerStatusDelegate();
        /// <summary>
        /// Guid of the command currently being processed
        /// </summary>
        private string currentProcessingCommandGuid = string.Empty;

        /// <summary>
        /// Initializes a new instance of the InterpreterUtility class
        /// </summary>
        private InterpreterUtility()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility:InterpreterUtility()");
                // Unsubscribing first keeps this handler from being registered twice.
                NotificationManager.NotificationManagerInstance.Unsubscribe<OkayCancelResponsePayLoad>(WaitingtimeofCommandExecution);
                // Replies arrive on a background thread, which is why
                // WaitingtimeofCommandExecution takes hashTableSync itself. Passing false keeps
                // only a weak reference to the handler, and that reference stays valid because the
                // singleton is held by the static field.
                NotificationManager.NotificationManagerInstance.Subscribe<OkayCancelResponsePayLoad>(WaitingtimeofCommandExecution, ThreadOption.BackgroundThread, false, null);
                // With no loaded queue document, both recovery steps below are skipped.
                if (CommandQueue.XmlDocCommandQueue != null)
                {
                    //Get latest aborted command xml for execution which Status is 2
                    var abortedCommand = (from o in CommandQueue.XmlDocCommandQueue.Descendants("Command")
                                          where o.Attribute("Status").Value == ((int)CommandStatus.Aborted).ToString()
                                          orderby int.Parse(o.Attribute("Id").Value.Trim())
                                          select o).Select(item => item).FirstOrDefault();
                    // Ordering by Id ascending and taking the first yields the aborted command
                    // with the lowest numeric Id: for aborted Ids 4, 7 and 9, Id 4 is chosen. When
                    // none is aborted, nothing is announced.
                    if (abortedCommand != null)
                    {
                        //Set command Gui to which process needs to happen
                        string commandGuiForProcessing = abortedCommand.Attribute("Guid").Value.Trim();                        
                        // Copies that one command into a fresh NordaVoCommandQueue/Commands
                        // document, leaving the queue itself as it is.
                        var xmldocForProcessingCommand = GetXmlWithUniqueElement(CommandQueue.XmlDocCommandQueue, commandGuiForProcessing);
                        
                        //Call Command Repicked Notification
                        UpdateCommandStatusPayload updateCommandStatusPayLoad = new UpdateCommandStatusPayload();
                        updateCommandStatusPayLoad.Guid = commandGuiForProcessing;
                        updateCommandStatusPayLoad.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Repicked;
                        updateCommandStatusPayLoad.Message = "Command Re-picked for validation or user action.";
                        // Two messages go out: the status change keyed by Guid, then the command's
                        // own XML as a Repicked string payload.
                        NotificationManager.NotificationManagerInstance.Publish<UpdateCommandStatusPayload>(updateCommandStatusPayLoad);
                        StringValuePayload repickedCommandPayLoad = new StringValuePayload();
                        repickedCommandPayLoad.StringPayloadEnum = StringValuePayloadEnum.Repicked;
                        // The CRLF pairs that the indented ToString output contains are removed,
                        // so the XML travels as one line of text.
                        repickedCommandPayLoad.StringValue = xmldocForProcessingCommand.ToString().Trim().Replace("\r\n", string.Empty);
                        NotificationManager.NotificationManagerInstance.Publish<StringValuePayload>(repickedCommandPayLoad);
                    }

                    //Get Last InProcess Command
                     var InProcessCommand = (from o in CommandQueue.XmlDocCommandQueue.Descendants("Command")
                                          where o.Attribute("Status").Value == ((int)CommandStatus.InProcess).ToString()
                                          orderby int.Parse(o.Attribute("Id").Value.Trim())
                                          select o).Select(item => item).FirstOrDefault();
                    // Uses the same lowest-Id rule as above, now for commands still marked in
                    // process.
                    if (InProcessCommand != null)
                    {
                        // Names are compared case-insensitively by upper-casing. Only a server
                        // restart gets a follow-up; other in-process commands are left as they
                        // are.
                        if (InProcessCommand.Attribute("Name").Value.ToUpper() == "RESTARTSERVER")
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Info::InterpreterUtility:InterpreterUtility():Last Inprocess command is RESTARTSERVER. Begining to check the system events for completness.");
                            CheckRestartServerStatusDelegate asyncInvoker = new CheckRestartServerStatusDelegate(CheckRestartServerStatus);
                            // No callback and no EndInvoke are used, so the constructor returns at
                            // once; CheckRestartServerStatus catches and handles its own
                            // exceptions.
                            asyncInvoker.BeginInvoke(null, null);
                        }
                    }
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility:InterpreterUtility()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::InterpreterUtility:InterpreterUtility():Exception occurred while intializing in constructor" + ex.Message);
                // Rethrown, so the exception leaves the getter's constructor call, instance stays
                // null, and the next access tries to build it again.
                throw;
            }
        }
        #region :: Private Methods ::
       
        /// <summary>
        /// Gets single instance of InterpreterUtility
        /// </summary>
        public static InterpreterUtility InterpreterUtilityInstance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the volatile field makes the fully constructed instance visible to
                // other threads. The second test inside the lock stops two threads that both saw
                // null from each building one.
                if (instance == null)
                {
                    lock (syncRootForInterpreterUtilityInstance)
                    {
                        if (instance == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "InterpreterUtility:InterpreterUtilityInstance:Creating new InterpreterUtility Instance");
                            instance = new InterpreterUtility();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "InterpreterUtility:InterpreterUtilityInstance:Created new InterpreterUtility Instance successfully");
                        }
                    }
                }

                return instance;
            }
        }


        #endregion ::End of Private Methods::

        #region :: Public Methods ::

        /// <summary>
        /// Process Commands
        /// </summary>
        /// <param name="commandXmlString">Command Xml Document as string</param>
        /// <param name="message">Message</param>
        public void ProcessCommand(string commandXmlString, string message)
        {
            // Only the first Command element of the string is used. XDocument.Parse throws on
            // malformed XML.
            XElement singleCommandForProcessing = (from p in XDocument.Parse(commandXmlString).Descendants("Command")
                                                   select p).Select(item => item).FirstOrDefault();
            // The table, the Guid and the timer are set under the lock the reply and timer
            // handlers take, so a decision still being made for the last command does not
            // clear or stop this one's.
            lock (hashTableSync)
            {
            // Replacing the Guid makes any late reply for an earlier command fail the Guid test in
            // WaitingtimeofCommandExecution.
            currentProcessingCommandGuid = singleCommandForProcessing.Attribute("Guid").Value.Trim();
            string commandName = singleCommandForProcessing.Attribute("Name").Value.Trim();
            //Check whether popup needs to be enabled or not.
            string[] commandsArrayListWhoseUserPopupWillBeEnabled = ConfigurationManager.AppSettings["EnablepopupForCommands"].Trim().Split(',');            
            // Convert.ToBoolean accepts only "true" or "false", in any case; any other text
            // throws.
            bool disablePopup = Convert.ToBoolean(ConfigurationManager.AppSettings["DisablePopUps"].Trim());

            bool isUserPopUpEnabled = false;
            // The popup is shown when popups are not disabled, or when they are disabled but the
            // command is listed. Entries are matched exactly as split, with no trimming or case
            // folding: with the list "A,B" a command named "B" matches, but with "A, B" it does
            // not.
            if ((disablePopup == false) || (disablePopup == true && commandsArrayListWhoseUserPopupWillBeEnabled.Contains(commandName)))
            {
                isUserPopUpEnabled = true;
            }
            // A fresh table for each command replaces any table left from an earlier one.
            loggedInUserResponseForCommand = new Hashtable();
            // Cassia enumerates the local sessions, and the using block disposes the server handle
            // after they are counted.
            using (ITerminalServer terminalServer = (new TerminalServicesManager()).GetLocalServer())
            {
                terminalServer.Open();
                int hashTableCount = 0;
                foreach (ITerminalServicesSession session in terminalServer.GetSessions())
                {
                    // Only sessions with a user account get a slot, so two signed-in users give
                    // the keys "0" and "1". With none, the table stays empty and the first reply
                    // or the timer decides.
                    if (session.UserAccount != null)
                    {
                        loggedInUserResponseForCommand.Add(hashTableCount.ToString(), string.Empty);
                        hashTableCount++;
                    }
                }
            }

            if (commandWaitTimer == null)
            {
                commandWaitTimer = new System.Timers.Timer();
            }

            // A timer that is still enabled belongs to a command not yet decided. It is detached,
            // closed and replaced, so its elapse cannot decide for this command; the sender check
            // in the handler covers an elapse already on its way.
            if (commandWaitTimer.Enabled)
            {
                commandWaitTimer.Elapsed -= new ElapsedEventHandler(OnCommandExecutionWaitTimerEvent);
                commandWaitTimer.Stop();
                commandWaitTimer.Enabled = false;
                commandWaitTimer.Close();
                commandWaitTimer = new System.Timers.Timer();
            }

            // Attached on every call, to the new timer or to a reused one that was not enabled.
            commandWaitTimer.Elapsed += new ElapsedEventHandler(OnCommandExecutionWaitTimerEvent);
            string milliSecondsToWait = string.Empty;
            //Check whether popup needs to be enabled or not.
            if (!isUserPopUpEnabled)
            {
                // Without a popup, PopupWaiTimeInSeconds sets the wait; with one,
                // CommandWaitTimeInSeconds does. Both are in seconds, whatever the variable name
                // says.
                milliSecondsToWait = ConfigurationManager.AppSettings["PopupWaiTimeInSeconds"].ToString();
            }
            else if(ConfigurationManager.AppSettings["CommandWaitTimeInSeconds"].ToString() != null)
            {
                milliSecondsToWait = ConfigurationManager.AppSettings["CommandWaitTimeInSeconds"].ToString();
            }
            // An empty value becomes "0" before parsing; any other value is trimmed.
            milliSecondsToWait = string.IsNullOrEmpty(milliSecondsToWait)?"0": milliSecondsToWait.Trim();
            // Converts seconds to milliseconds for Interval: "45" gives 45000.
            double TimeSpanForCommandWaitTimer = TimeSpan.FromSeconds(double.Parse(milliSecondsToWait)).TotalMilliseconds;

            commandWaitTimer.Interval = (TimeSpanForCommandWaitTimer);
            // With no synchronizing object, Elapsed is raised on a thread-pool thread. AutoReset
            // stays at its default of true, so the handler is what stops the timer after the first
            // elapse.
            commandWaitTimer.Enabled = true;
            commandWaitTimer.Start();
            // GC.KeepAlive only keeps the timer reachable up to this call; after that, the field
            // holds it.
            GC.KeepAlive(commandWaitTimer);

            // The balloon carries the Guid so that each Okay/Cancel reply can be matched to this
            // command. Without a popup, no replies are expected; the timer then finds every slot
            // empty and publishes Accepted.
            if (isUserPopUpEnabled)
            {
                BalloonNotificationPayloadForCommandInterpreter balloonNotificationPayloadForCommandInterpreter = new BalloonNotificationPayloadForCommandInterpreter();
                balloonNotificationPayloadForCommandInterpreter.CommandGuid = currentProcessingCommandGuid;
                balloonNotificationPayloadForCommandInterpreter.Message = "Command '" + message + "' received from server. Do you need to accept?";
                balloonNotificationPayloadForCommandInterpreter.NotificationType = CommandInterpreterBalloonPayloadNotificationType.OkayCancelChoice;
                NotificationManager.NotificationManagerInstance.Publish<BalloonNotificationPayloadForCommandInterpreter>(balloonNotificationPayloadForCommandInterpreter);                
            }
            }
        }

        /// <summary>
        /// Gets Single Command as XDocument from XML commandQueue XDocument
        /// </summary>
        /// <param name="xmlCurrentCommandQueue">xmlCurrentCommandQueue</param>
        /// <param name="currentElementGuid">currentElementGuid</param>
        /// <returns>XDocument</returns>
        public XDocument GetXmlWithUniqueElement(XDocument xmlCurrentCommandQueue, string currentElementGuid)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility:GetXmlWithUniqueElement()");
                // The given Guid is trimmed, but the queue's Guid attribute is compared as stored.
                currentElementGuid = currentElementGuid.Trim();
                XElement uniqueCommand = (from o in xmlCurrentCommandQueue.Descendants("Command")
                                          where o.Attribute("Guid").Value == currentElementGuid
                                          select o).Select(item => item).FirstOrDefault();
                XDocument singleCommandElementXDoc = GetBaseXmlQueueStructure();
                // If no command matches, the empty structure is returned. Adding an element that
                // already has a parent makes LINQ to XML add a copy, so the queue document is not
                // changed.
                if (uniqueCommand != null)
                {
                    (from item in singleCommandElementXDoc.Descendants("Commands")
                     select item).FirstOrDefault().Add(uniqueCommand);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility:GetXmlWithUniqueElement()");
                return singleCommandElementXDoc;

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::InterpreterUtility:GetXmlWithUniqueElement():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Gets Base Xml queue structure
        /// </summary>
        /// <returns>XDocument</returns>
        public XDocument GetBaseXmlQueueStructure()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility:GetBaseXmlQueueStructure()");
                // Builds the shape <NordaVoCommandQueue><Commands/></NordaVoCommandQueue>, which
                // GetXmlWithUniqueElement fills with one command.
                XDocument singleCommandElementXDoc = new XDocument();
                XElement nordaVoCommandQueueElement = new XElement("NordaVoCommandQueue");
                XElement commandsElements = new XElement("Commands");
                nordaVoCommandQueueElement.Add(commandsElements);
                singleCommandElementXDoc.Add(nordaVoCommandQueueElement);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility:GetBaseXmlQueueStructure()");
                return singleCommandElementXDoc;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::InterpreterUtility:GetBaseXmlQueueStructure():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Execute Command
        /// </summary>
        /// <param name="shellScriptFile">shell Script File</param>
        /// <param name="guid">guid</param>
        /// <param name="parameters">parameters</param>
        /// <param name="commandName">commandName</param>
        public void ExecuteCommand(string shellScriptFile, string guid, string parameters, string commandName)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility:ExecuteCommand()");
                // The script is run by whichever subscriber handles the published payload, so this
                // method returns without waiting for it to finish.
                this.shellScriptFile = shellScriptFile;
                // Call Executer to execute the script
                ExternalCommandExecuterPayLoad commandExecuterPayLoad = new ExternalCommandExecuterPayLoad();
                commandExecuterPayLoad.FileName = shellScriptFile;
                commandExecuterPayLoad.CommandName = commandName;
                commandExecuterPayLoad.CommandGuid = guid;
                commandExecuterPayLoad.Parameters = parameters;
                commandExecuterPayLoad.CommandInvokeType = CommandInvokeType.AgentLite;
                NotificationManager.NotificationManagerInstance.Publish<ExternalCommandExecuterPayLoad>(commandExecuterPayLoad);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility:ExecuteCommand()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::InterpreterUtility:ExecuteCommand():" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Checks whether given command injected to command queue is timed out or not
        /// </summary>
        /// <param name="processingCommandName">Name of the processing command</param>
        /// <param name="processStartDateTime">Time at which processing started</param>
        /// <returns>TimeOut True/False</returns>
        internal bool IsCommandProcessingTimedOut(string processingCommandName, DateTime processStartDateTime)
        {
            bool isTimedOut = false;
            var commandLibraryPath = ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
            // The file path is the application base directory, then CommandLibraryPath
            // upper-cased, then CommandLibrary.xml. The file is read from disk on each call.
            XDocument xmlCommandLibrary = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + commandLibraryPath + "\\CommandLibrary.xml");
            if (xmlCommandLibrary != null)
            {
                // Finds the library entry by trimmed, case-insensitive name and reads its timeout
                // in seconds.
                double expectedTimeOut = double.Parse((from o in xmlCommandLibrary.Descendants("Command")
                                                       where o.Attribute("Name").Value.Trim().ToUpper() == processingCommandName.Trim().ToUpper()
                                                       select o).Select(item => item).FirstOrDefault().Attribute("CommandProcessingTimeOutInSeconds").Value.Trim());

                // Both times are formatted and reparsed with en-US rules, which drops fractions of
                // a second. The start time is subtracted as given, so it has to be on the same UTC
                // clock as UtcNow.
                TimeSpan totalTimeTakenForExecution = DateTime.Parse(DateTime.UtcNow.ToString(new CultureInfo("en-US")).ToString(),
                                            new CultureInfo("en-Us").DateTimeFormat) - DateTime.Parse(processStartDateTime.ToString(new CultureInfo("en-US")).ToString(),
                                            new CultureInfo("en-Us").DateTimeFormat);

                // The test is strictly greater: with a timeout of 600 and a start at 10:00:00, a
                // check at 10:10:00 gives 600 and false, while 10:10:01 gives 601 and true.
                if (totalTimeTakenForExecution.TotalSeconds > expectedTimeOut)
                {
                    isTimedOut = true;
                }
            }

            return isTimedOut;
        }
        #endregion ::End of Public Methods::
        /// <summary>
        /// Check whether the restart command has been failed or not.
        /// </summary>
        private static void CheckRestartServerStatus()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility::CheckRestartServerStatus()");
                //Get Last InProcess Command
                var InProcessCommand = (from o in CommandQueue.XmlDocCommandQueue.Descendants("Command")
                                        where o.Attribute("Status").Value == ((int)CommandStatus.InProcess).ToString()
                                        orderby int.Parse(o.Attribute("Id").Value.Trim())
                                        select o).Select(item => item).FirstOrDefault();
                // Looks up the lowest-Id in-process command again rather than taking it from the
                // constructor.
                string lastInProcessCommandUniqueId = string.Empty;
                if (InProcessCommand != null)
                {
                    // UniqueId is kept so that the same command can be found again just before
                    // reporting.
                    lastInProcessCommandUniqueId = InProcessCommand.Attribute("UniqueId").Value;
                    if (InProcessCommand.Attribute("Name").Value.ToUpper() == "RESTARTSERVER")
                    {                        

                        string processStartUtcTimeOfLastInprocessCommand = InProcessCommand.Attribute("ProcessStartUTCTime").Value;


                        // Reads the local System event log.
                        EventLog systemEventLog = new EventLog();
                        systemEventLog.Log = "System";
                        IEnumerable<EventLogEntry> EventLogEntryCollection = systemEventLog.Entries.Cast<EventLogEntry>();

                        // Keeps only entries written in the last day whose ID is 6005, and takes
                        // the newest of them by TimeGenerated. A boot logged more than a day
                        // before this check is not found, and the command stays in process.
                        var completionEvent = (from o in (from o in (from o in EventLogEntryCollection
                                                                     where o.TimeWritten > DateTime.Now.AddDays(-1) //Get latest events from one day before
                                                                     select o).ToList()
                                                          select o).ToList()
                                               where o.EventID == 6005 //6005 Event is raise when system is starting
                                               select o).ToList().OrderByDescending(u => u.TimeGenerated).FirstOrDefault();
                        DateTime completionDateTimeEvent = DateTime.MinValue;
                        // The default is DateTime.MinValue, formatted and reparsed; it is only
                        // compared when an event was found.
                        completionDateTimeEvent = Convert.ToDateTime(new DateTime().ToString(new CultureInfo("en-US")), new CultureInfo("en-US"));
                        if (completionEvent != null)
                        {

                            // The round-trip through en-US text drops fractions of a second from
                            // TimeGenerated.
                            completionDateTimeEvent = Convert.ToDateTime(completionEvent.TimeGenerated.ToString(new CultureInfo("en-US")), new CultureInfo("en-US"));
                        }
                        
                        // The start time is stored with its UTC offset ("o"), so it parses to local time,
                        // as TimeGenerated is.
                        DateTime restartServerInitiatedTimeInCommandPipeLine = Convert.ToDateTime(processStartUtcTimeOfLastInprocessCommand.ToString(new CultureInfo("en-US")), new CultureInfo("en-US"));

                        // The restart counts as completed when the boot event is later than the
                        // stored start: a start at 09:58 and a boot logged at 10:03 give Compare <
                        // 0 and success. A boot logged before 09:58 belongs to an earlier start,
                        // and nothing is published.
                        if((completionEvent !=null) && (DateTime.Compare(restartServerInitiatedTimeInCommandPipeLine, completionDateTimeEvent) < 0))
                        {
                            string fileName = string.Empty;
                            var commandLibraryPath = ConfigurationManager.AppSettings["CommandLibraryPath"].ToUpper();
                            XDocument xmlCommandLibrary = XDocument.Load(AppDomain.CurrentDomain.BaseDirectory + commandLibraryPath + "\\CommandLibrary.xml");
                            if (xmlCommandLibrary != null)
                            {
                                // The result file name is the library FileName without its
                                // extension plus "_Result.xml", so "Restart.cmd" becomes
                                // "Restart_Result.xml".
                                fileName = Path.GetFileNameWithoutExtension((from o in xmlCommandLibrary.Descendants("Command")
                                                                             where o.Attribute("Name").Value.Trim().ToUpper() == "RESTARTSERVER"
                                                                             select o).Select(item => item).FirstOrDefault().Attribute("FileName").Value.Trim()) + "_Result.xml";
                            }

                            string currentCommandGuid = InProcessCommand.Attribute("Guid").Value.Trim();

                            // Finds the command again by UniqueId and publishes success only if
                            // its status is still in process at this moment.
                            var currentExecutingCommand = (from o in CommandQueue.XmlDocCommandQueue.Descendants("Command")
                                                  where o.Attribute("UniqueId").Value == lastInProcessCommandUniqueId
                                                  orderby int.Parse(o.Attribute("Id").Value.Trim())
                                                  select o).Select(item => item).FirstOrDefault();
                            if (currentExecutingCommand != null)
                            {
                                if (currentExecutingCommand.Attribute("Status").Value == ((int)CommandStatus.InProcess).ToString())
                                {
                                    //Call notification manager to update command status
                                    UpdateCommandStatusPayload updateCommandStatusPayLoad = new UpdateCommandStatusPayload();
                                    updateCommandStatusPayLoad.Guid = currentCommandGuid;
                                    updateCommandStatusPayLoad.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.SuccessWithResultFile;
                                    updateCommandStatusPayLoad.ResultFileName = fileName.Trim();
                                    updateCommandStatusPayLoad.Message = "Server restart command completed.";
                                    NotificationManager.NotificationManagerInstance.Publish<UpdateCommandStatusPayload>(updateCommandStatusPayLoad);
                                }
                            }
                        }
                    }
                }                
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility::CheckRestartServerStatus()");
            }
            catch (Exception ex)
            {
                // Logged and passed to HandleException but not rethrown, because nothing waits on
                // the BeginInvoke.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Information, "Error::InterpreterUtility::CheckRestartServerStatus(): Error : " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.General);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Command Execution Timer Event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Args</param>
        private void OnCommandExecutionWaitTimerEvent(Object sender,
                                                        ElapsedEventArgs e)
        {
            // This is the same lock that ProcessCommand and the reply handler take. Monitor is
            // reentrant, so the direct call from WaitingtimeofCommandExecution, which already
            // holds it, enters without blocking.
            lock (hashTableSync)
            {
            // A null table means a decision was already made for this command; an elapse of a
            // timer that was since replaced belongs to an earlier command.
            if (loggedInUserResponseForCommand == null || (sender != null && sender != commandWaitTimer))
            {
                return;
            }
            bool isUserRejectedTheCommandForExecution = false;
            // A single FALSE rejects, and unanswered slots count as acceptance. Replies TRUE,
            // empty, FALSE give NotAccepted; TRUE, empty, empty give Accepted.
            foreach (DictionaryEntry item in loggedInUserResponseForCommand)
            {
                // Case and surrounding spaces are ignored.
                if (item.Value.ToString() != string.Empty && item.Value.ToString().Trim().ToUpper() == "FALSE")
                {
                    isUserRejectedTheCommandForExecution = true;
                    break;
                }
            }

            if (isUserRejectedTheCommandForExecution)
            {
                //Call notification manager to update command status
                UpdateCommandStatusPayload updateCommandStatusPayLoad = new UpdateCommandStatusPayload();
                updateCommandStatusPayLoad.Guid = currentProcessingCommandGuid;
                updateCommandStatusPayLoad.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.NotAccepted;
                updateCommandStatusPayLoad.Message = "User cancelled the command.";
                NotificationManager.NotificationManagerInstance.Publish<UpdateCommandStatusPayload>(updateCommandStatusPayLoad);
            }
            else
            {
                //Call notification manager to update command status
                UpdateCommandStatusPayload updateCommandStatusPayLoad = new UpdateCommandStatusPayload();
                updateCommandStatusPayLoad.Guid = currentProcessingCommandGuid;
                updateCommandStatusPayLoad.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Accepted;
                updateCommandStatusPayLoad.Message = "User accepted the command.";
                NotificationManager.NotificationManagerInstance.Publish<UpdateCommandStatusPayload>(updateCommandStatusPayLoad);
            }
            //Stop the timer
            if (commandWaitTimer.Enabled)
            {
                // Only an enabled timer is torn down and the field set to null, so the next
                // ProcessCommand creates a new one. The teardown happens while the lock is held,
                // so ProcessCommand cannot swap timers in between.
                commandWaitTimer.Elapsed -= new ElapsedEventHandler(OnCommandExecutionWaitTimerEvent);
                commandWaitTimer.Stop();
                commandWaitTimer.Enabled = false;
                commandWaitTimer.Close();
                commandWaitTimer.Dispose();
                if (commandWaitTimer != null)
                {
                    commandWaitTimer = null;
                }
            }

            //Clear All Logged In Users Response
            if (loggedInUserResponseForCommand != null)
            {
                loggedInUserResponseForCommand.Clear();
                // A null table marks the command as decided, so a later elapse or reply publishes
                // nothing more for it.
                loggedInUserResponseForCommand = null;
            }
            //Clear Current Processing Command GUID
            currentProcessingCommandGuid = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Waiting time of command execution
        /// </summary>
        /// <param name="okayCancelResponsePayLoad">okayCancelResponsePayLoad</param>
        private void WaitingtimeofCommandExecution(OkayCancelResponsePayLoad okayCancelResponsePayLoad)
        {
            bool isTaken = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::InterpreterUtility::WaitingtimeofCommandExecution()");
                //Used for synchronization with command execution timer event which might run for each command
                if (!Monitor.IsEntered(hashTableSync))
                {
                    // Blocks while ProcessCommand or the timer handler holds the lock. isTaken
                    // records that this call entered it, so finally releases only what this call
                    // took.
                    Monitor.Enter(hashTableSync);
                    isTaken = true;
                }

                // Replies carrying any other Guid, including that of a command already decided,
                // change no slot.
                if (okayCancelResponsePayLoad.StringValue == currentProcessingCommandGuid)
                {
                    //Update market first one in loggedinusersresponsesforcommand response got from user
                    string key = string.Empty;
                    // Fills the first empty slot in Hashtable enumeration order. Slots are not
                    // tied to a particular session, so the order does not matter: N replies fill N
                    // slots. If no slot is empty, key stays empty and the indexer stores the
                    // answer under an empty key, adding one entry.
                    foreach (DictionaryEntry item in loggedInUserResponseForCommand)
                    {
                        if (item.Value.ToString() == string.Empty)
                        {
                            key = item.Key.ToString();
                            break;
                        }
                    }
                    loggedInUserResponseForCommand[key] = okayCancelResponsePayLoad.IsOkaySelected ? "TRUE" : "FALSE";
                }

                // A null table means nothing is pending, so no verdict is triggered.
                bool completedAllUsersResponse = loggedInUserResponseForCommand != null;

                if (completedAllUsersResponse)
                {
                    foreach (DictionaryEntry item in loggedInUserResponseForCommand)
                    {
                        // Any slot still empty means some user has not answered, and the timer is
                        // left to decide.
                        if (item.Value.ToString() == string.Empty)
                        {
                            completedAllUsersResponse = false;
                            break;
                        }
                    }
                }

                // Once every slot holds an answer, the decision is made at once instead of waiting
                // for the timer. The handler is called directly with null sender and arguments;
                // a null sender counts as the current timer.
                if (completedAllUsersResponse)
                {
                    object sender = null;
                    ElapsedEventArgs e = null;
                    OnCommandExecutionWaitTimerEvent(sender, e);
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::InterpreterUtility::WaitingtimeofCommandExecution()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::InterpreterUtility:WaitingtimeofCommandExecution():" + ex.Message);
                // Rethrown after logging; finally still releases the lock if this call took it.
                throw;
            }
            finally
            {
                //Release Lock 
                if (Monitor.IsEntered(hashTableSync))
                {
                    // Exits only when this call entered, so a lock held further up the same thread
                    // is not released early.
                    if (isTaken)
                    {
                        Monitor.Exit(hashTableSync);
                    }
                }
            }
        }
    }
}
