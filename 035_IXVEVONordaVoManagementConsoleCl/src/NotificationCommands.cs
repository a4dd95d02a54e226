/*
 * Carries out the built-in console commands that arrive as XML, updating registry fields, license
 * and version state, and publishing payloads through the notification manager. The constructor
 * builds one Encryption instance from a hashed app setting, which Execute uses only in the
 * UPDATEAUTHKEY branch. Execute reads the Command element's attributes, may show a start balloon,
 * waits five seconds, then branches on the name given at construction. Most branches end by
 * publishing a status or string payload keyed by the command's GUID, which is how the requester
 * learns the outcome.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.LicenseManager;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using IXVEVO.NordaVo.ManagementConsole.Security;
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    /// <summary>
    /// NotificationCommands Class derived from Command
    /// </summary>
    public class NotificationCommands : Command
    {
        #region private member       
        /// <summary>
        /// Encryption object instance created using Encryption Class
        /// </summary>
        private Encryption encryption;
        #endregion

        #region Constructor
        /// <summary>
        /// This method is class constructor of NotificationCommands Class
        /// </summary>
        /// <param name="commandName">Command Name</param>
        /// <param name="message">Command Message</param>
        public NotificationCommands(string commandName, string message) :
            base(commandName, message)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "Begin::NotificationCommands:NotificationCommands");
                // The key text is read from the EncodeVal app setting and hashed before use; when
                // the setting is absent, the unhashed empty value is passed to Encryption instead.
                string encodeValue = string.Empty;
                if (ConfigurationManager.AppSettings["EncodeVal"] != null)
                {
                    encodeValue = ConfigurationManager.AppSettings["EncodeVal"].ToString();
                    encodeValue = Security.Common.Hash(encodeValue);
                }
                encryption = new Encryption(encodeValue);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "End::NotificationCommands:NotificationCommands()");
            }
            catch (Exception exp)
            {
                // Failures are logged and passed to the handler with the general policy instead of
                // being rethrown here; if that handler returns, construction completes with
                // encryption still null.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error,
                    "Exception::NotificationCommands:NotificationCommands:Exception occurred while intializing in constructor" + exp.Message);
                NordaVoExceptionAndLogger.HandleException(exp, NordaVoExceptionPolicy.Policy);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method executes notification command
        /// </summary>
        /// <param name="commandXmlString">commandXmlString</param>
        public override void Execute(string commandXmlString)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "Begin::NotificationCommands:Execute");
                string cmdName = string.Empty;
                string commandGUID = string.Empty;
                string cmdParameterValue = string.Empty;
                // Only the first Command element anywhere in the document is read, and if there is
                // none the three values stay empty. Once the element exists, each attribute is
                // required: a missing one makes .Value throw and sends control to the outer catch.
                var cmd = (from item in XDocument.Parse(commandXmlString)
                               .Descendants("Command") select item).FirstOrDefault();
                if (cmd != null)
                {
                    cmdName = cmd.Attribute("Name").Value.Trim();
                    commandGUID = cmd.Attribute("Guid").Value.Trim();
                    cmdParameterValue = cmd.Attribute("Parameters").Value.Trim();
                }
                // Both settings are read without null checks, so they must be present. The list is
                // split on commas only and its entries are not trimmed, so 'HEARTBEAT,TASKCHECK'
                // matches TASKCHECK but 'HEARTBEAT, TASKCHECK' does not.
                string[] commandNames = ConfigurationManager.AppSettings["EnablepopupForCommands"]
                    .Trim().Split(new char[] { ',' });
                bool isPopupDisabled = Convert.ToBoolean(ConfigurationManager.AppSettings
                    ["DisablePopUps"].Trim());
                // The balloon shows when popups are enabled, or when they are disabled but the XML
                // command name is listed. For example, DisablePopUps 'true' with list 'HEARTBEAT'
                // shows it for HEARTBEAT and hides it for TASKCHECK. The text uses the message
                // given at construction.
                if (!isPopupDisabled || (isPopupDisabled && commandNames.Contains(cmdName)))
                {
                    BalloonNotificationPayload balloonNotificationPayload = new BalloonNotificationPayload();
                    balloonNotificationPayload.NotificationType = BalloonPayloadNotificationType.WindowOpen;
                    balloonNotificationPayload.Message = "Command '" + CommandMessage + "' Processing started.";
                    balloonNotificationPayload.GeneralpanelVisibleTrueFalse = true;
                    NotificationManager.NotificationManager.NotificationManagerInstance
                            .Publish(balloonNotificationPayload);
                }
                // Every command, heartbeats included, blocks the calling thread for five seconds
                // before its branch runs.
                Thread.Sleep(5000);
                // The branch is chosen by the name passed to the constructor, not by the Name
                // attribute read above, which only affects the popup check.
                switch (CommandName)
                {
                    case "UPDATEAUTHKEY":
                        {
                            string authKey = string.Empty;
                            // An empty parameter stores an empty AuthorizationKey, clearing it;
                            // otherwise the value is encrypted with the instance built in the
                            // constructor, so the plain parameter is not written. Success is
                            // published in both cases.
                            if (!string.IsNullOrEmpty(cmdParameterValue.Trim()))
                            {
                                authKey = encryption.Protect(cmdParameterValue);
                            }
                            RegistryClass.RegClassInstance.EditFieldValue("AuthorizationKey", authKey);
                            UpdateCommandStatusPayload payLoad = new UpdateCommandStatusPayload();
                            payLoad.Guid = commandGUID;
                            payLoad.CommandStatus = UpdateCommandStatusPayload
                                    .PayLoadCommandStatus.Success;
                            payLoad.Message = "Process Completed";
                            NotificationManager.NotificationManager.NotificationManagerInstance
                                    .Publish(payLoad);
                        }
                        break;
                    case "HEARTBEAT":
                        {
                            // Heartbeat and task check publish only a string payload carrying the
                            // command GUID; no status payload is sent from this class for them.
                            StringValuePayload stringPayload = new StringValuePayload();
                            stringPayload.StringValue = string.Empty;
                            stringPayload.StringPayloadEnum = StringValuePayloadEnum.HeartBeat;
                            stringPayload.CommandInterpreterGuid = commandGUID;
                            NotificationManager.NotificationManager.NotificationManagerInstance
                                .Publish(stringPayload);
                        }
                        break;
                    case "TASKCHECK":
                        {
                            StringValuePayload stringPayload = new StringValuePayload();
                            stringPayload.StringValue = string.Empty;
                            // TASKCHECK is mapped to the UserLoggedIn value rather than a value of
                            // its own.
                            stringPayload.StringPayloadEnum = StringValuePayloadEnum.UserLoggedIn;
                            stringPayload.CommandInterpreterGuid = commandGUID;
                            NotificationManager.NotificationManager.NotificationManagerInstance
                                .Publish(stringPayload);
                        }
                        break;
                    case "UNREGISTER":
                        {
                            try
                            {
                                // The comparison is case-insensitive after trimming, so
                                // 'jamUnregister' also takes this branch. This branch only flags
                                // the forced JAM unregistration and leaves the main registration
                                // fields in place.
                                if (!string.IsNullOrEmpty(cmdParameterValue.Trim()) &&
                                     cmdParameterValue.Trim().ToUpper() == "JAMUNREGISTER")
                                {
                                    RegistryClass.RegClassInstance.EditFieldValue("JAMUnRegisteredForceFully", "Y");
                                    RegistryClass.RegClassInstance.EditFieldValue("JAMRegistered", "N");
                                    UpdateCommandStatusPayload payLoad = new UpdateCommandStatusPayload();
                                    payLoad.Guid = commandGUID;
                                    payLoad.CommandStatus = UpdateCommandStatusPayload
                                        .PayLoadCommandStatus.Success;
                                    payLoad.Message = "Process Completed";
                                    NotificationManager.NotificationManager.NotificationManagerInstance
                                            .Publish(payLoad);
                                }
                                else
                                {
                                    // The full unregister clears the registration fields and
                                    // resets the heartbeat failure count, then resets the license
                                    // manager and the version list. LogOut is published with an
                                    // empty GUID before the Success status for this command.
                                    RegistryClass.RegClassInstance.EditFieldValue("Registered", "N");
                                    RegistryClass.RegClassInstance.EditFieldValue("RegistrationKey", string.Empty);
                                    RegistryClass.RegClassInstance.EditFieldValue("CustomerID", string.Empty);
                                    RegistryClass.RegClassInstance.EditFieldValue("InstanceID", string.Empty);
                                    RegistryClass.RegClassInstance.EditFieldValue("AuthorizationKey", string.Empty);
                                    RegistryClass.RegClassInstance.EditFieldValue("BITSCredential", string.Empty);
                                    RegistryClass.RegClassInstance.EditFieldValue("HeartbeatFailureCount", "0");
                                    LicenseManager.LicenseManager.LicenseManagerInstance.Reset();
                                    LicenseManager.LicenseManager.LicenseManagerInstance.IsRegistered = false;
                                    ConfigManager.ConfigurationManager.ConfigurationManagerInstance
                                      .NordaVoVersionDetail.ClearVersionInfoList(true);
                                    StringValuePayload stringPayload = new StringValuePayload();
                                    stringPayload.StringValue = string.Empty;
                                    stringPayload.StringPayloadEnum = StringValuePayloadEnum.LogOut;
                                    stringPayload.CommandInterpreterGuid = string.Empty;
                                    NotificationManager.NotificationManager.NotificationManagerInstance
                                        .Publish(stringPayload);
                                    UpdateCommandStatusPayload payLoad = new UpdateCommandStatusPayload();
                                    payLoad.Guid = commandGUID;
                                    payLoad.CommandStatus = UpdateCommandStatusPayload
                                            .PayLoadCommandStatus.Success;
                                    payLoad.Message = "Process Completed";
                                    NotificationManager.NotificationManager.NotificationManagerInstance
                                            .Publish(payLoad);
                                }
                            }
                            catch (Exception exp)
                            {
                                // Errors in either unregister path are logged, handled under the
                                // general policy, and reported as a Failed status carrying the
                                // exception message for the same GUID. Registry fields written
                                // before the error stay changed.
                                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Warning, 
                                	"Exception::Error cooured on Un registering the client with duplex command : " 
                                	+ exp.Message);
                                NordaVoExceptionAndLogger.HandleException(exp, NordaVoExceptionPolicy.Policy);
                                UpdateCommandStatusPayload payLoad = new UpdateCommandStatusPayload();
                                payLoad.Guid = commandGUID;
                                payLoad.CommandStatus = UpdateCommandStatusPayload.PayLoadCommandStatus.Failed;
                                payLoad.Message = "Error occurred on Un registering client. Error :" + exp.Message;
                                NotificationManager.NotificationManager.NotificationManagerInstance
                                        .Publish(payLoad);
                            }
                        }
                        break;
                    case "UPDATEJAMCONFIG":
                        {
                            // An empty parameter publishes nothing and sends no status; the
                            // command queue ends it at its time-out.
                            if (!string.IsNullOrEmpty(cmdParameterValue.Trim()))
                            {
                                StringValuePayload stringPayload = new StringValuePayload();
                                stringPayload.StringValue = cmdParameterValue.Trim();
                                stringPayload.StringPayloadEnum = StringValuePayloadEnum.UpdateJamConfig;
                                stringPayload.CommandInterpreterGuid = commandGUID;
                                NotificationManager.NotificationManager.NotificationManagerInstance
                                    .Publish(stringPayload);
                            }
                        }
                        break;
                    // Names with no case do nothing after the popup and delay, and publish no
                    // status.
                    default:
                        break;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info,
                    "End::NotificationCommands:Execute");
            }
            catch (Exception exp)
            {
                // Errors outside the UNREGISTER inner catch, including XML parse and
                // missing-setting errors, are logged and passed to the ReThrow handler. They are
                // then rethrown with their original stack, so the caller sees them.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error,
                           "Exception::NotificationCommands:Execute:" + exp.Message);
                NordaVoExceptionAndLogger.HandleException(exp, NordaVoExceptionPolicy.ReThrow);
                throw;
            }
        }
        #endregion


    }
}
