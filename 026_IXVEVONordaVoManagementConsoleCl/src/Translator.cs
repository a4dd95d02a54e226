/*
 * Translates the client's own enums into the service-reference contract enums through one shared
 * instance. TranslatorInstance creates that instance lazily under a lock. Each Convert method
 * takes the member's name, walks an if/else chain comparing it with known member names, and
 * returns the contract member named in the matching branch. A value that no branch matches falls
 * back to a fixed default. Every method writes begin and end traces, and any exception is logged
 * and rethrown.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    using IXVEVO.NordaVo.ManagementConsole.Client.Common;
    using IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using System;

    /// <summary>
    /// Holds no instance state, so the one instance can be shared across threads.
    /// </summary>
    public class Translator
    {
        /// <summary>
        /// Private, so TranslatorInstance is the only way to obtain an instance.
        /// </summary>
        private Translator() { }

        /// <summary>
        /// Lock object used only for the one-time creation below.
        /// </summary>
        private static object syncRoot = new Object();
        private static Translator translator = null;
        public static Translator TranslatorInstance
        {
            get
            {
                // Unlocked first check: once the instance exists, callers return it without taking
                // the lock.
                if (translator == null)
                {
                    lock (syncRoot)
                    {
                        // Second check inside the lock: two threads can both pass the first test,
                        // and only the first to enter creates the instance. The second finds it
                        // set and skips creation.
                        if (translator == null)
                        {
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Creating Translator Instance");
                            translator = new Translator();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Created Translator Instance");
                        }
                    }
                }

                // After creation, every call returns the same object.
                return translator;
            }
        }


        /// <summary>
        /// This method converts enums of the type 
        /// IXVEVO.NordaVo.ManagementConsole.Client.Common.ClientModuleName to
        /// IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.EnumsClientModuleName
        /// </summary>
        public EnumsClientModuleName ConvertModuleEnumToModuleContractEnum(
                        ClientModuleName clientModuleName)
        {
            // Both sides of each test come from ClientModuleName, so a test matches exactly the
            // member passed in. The contract member is named in each branch body, so the numeric
            // values of the two enums need not line up.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Begin::Translator::ConveConvertModuleEnumToModuleContractEnum()");
                // Returned when nothing matches: ClientModuleName.Controller itself, any member
                // without a branch, or an undefined value. An undefined value's ToString gives
                // digits such as "42", which equal no member name.
                EnumsClientModuleName moduleContractEnum = EnumsClientModuleName.Controller;
                // For a defined member, ToString returns its name, for example "Downloader".
                string module = clientModuleName.ToString();

                // Example: Scheduler gives "Scheduler", fails the Downloader and Executer tests
                // and returns EnumsClientModuleName.Scheduler. A member added to ClientModuleName
                // without a branch here returns Controller with no error.
                if (ClientModuleName.Downloader.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.Downloader;
                }
                else if (ClientModuleName.Executer.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.Executer;
                }
                else if (ClientModuleName.Scheduler.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.Scheduler;
                }
                else if (ClientModuleName.ConfigManager.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.ConfigManager;
                }
                else if (ClientModuleName.LicenseManager.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.LicenseManager;
                }
                else if (ClientModuleName.NotificationManager.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.NotificationManager;
                }
                else if (ClientModuleName.Common.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.Common;
                }
                else if (ClientModuleName.ClientService.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.ClientService;
                }
                else if (ClientModuleName.CommunicationManager.ToString() == module)
                {
                    // The test is exact string equality, so "CommunicationManager" never matches
                    // "CommunicationManagerContract", and the order of these two branches does not
                    // matter.
                    moduleContractEnum = EnumsClientModuleName.CommunicationManager;
                }
                else if (ClientModuleName.CommunicationManagerContract.ToString() == module)
                {
                    moduleContractEnum = EnumsClientModuleName.CommunicationManagerContract;
                }

                // Reached on both the matched and the defaulted path, so this trace does not show
                // whether the default was used.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "End::Translator::ConveConvertModuleEnumToModuleContractEnum()");
                return moduleContractEnum;

            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Translator::ConveConvertModuleEnumToModuleContractEnum():Exception occurred while converting module enum to contract enum:" + e.Message);
                // throw; rethrows the original exception with its stack trace intact after
                // logging.
                throw;
            }
        }

        /// <summary>
        /// This method converts enums of the type 
        /// IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationErrorType to
        /// IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.EnumsNotificationErrorType
        /// </summary>
        public EnumsNotificationErrorType
            ConvertNotificationErrorEnumToContractEnum(
                NotificationErrorType notificationErrorType)
        {
            // Same pattern as the module conversion: names are compared within
            // NotificationErrorType, and each branch picks the contract member.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Begin::Translator::ConvertNotificationErrorEnumToContractEnum()");
                // NoError is returned whenever none of the seventeen branches below matches,
                // including for undefined numeric values.
                EnumsNotificationErrorType notificationErrorTypeContract =
                    EnumsNotificationErrorType.NoError;
                string eventType = notificationErrorType.ToString();

                if (NotificationErrorType.BackupFailed.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.BackupFailed;
                }
                else if (NotificationErrorType.EmptyUrl.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.EmptyUrl;
                }
                else if (NotificationErrorType.InstallationFailed.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.InstallationFailed;
                }
                else if (NotificationErrorType.InvalidUrl.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.InvalidUrl;
                }
                else if (NotificationErrorType.RestoreFailed.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.RestoreFailed;
                }
                else if (NotificationErrorType.VersionNotFound.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.VersionNotFound;
                }
                else if (NotificationErrorType.RestoreCompleted.ToString() == eventType)
                {
                    // RestoreCompleted is handled in this error chain, so it is sent as an
                    // error-type contract value.
                    notificationErrorTypeContract = EnumsNotificationErrorType.RestoreCompleted;
                }
                else if (NotificationErrorType.ChecksumFailed.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.ChecksumFailed;
                }
                else if (NotificationErrorType.TransientError.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.TransientError;
                }
                else if (NotificationErrorType.InstallationTimeout.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.InstallationTimeout;
                }
                else if (NotificationErrorType.InvalidSignature.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.InvalidSignature;
                }
                else if (NotificationErrorType.SuspendedError.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.SuspendedError;
                }
                else if (NotificationErrorType.UpdateLimitCrossed.ToString() == eventType)
                {
                    // UpdateLimitCrossed and VersionNotFound also exist in the information enum.
                    // Which contract enum they end up in depends only on the converter the caller
                    // picks.
                    notificationErrorTypeContract = EnumsNotificationErrorType.UpdateLimitCrossed;
                }
                else if (NotificationErrorType.FileNotFound.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.FileNotFound;
                }
                else if (NotificationErrorType.AccessDenied.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.AccessDenied;
                }
                else if (NotificationErrorType.FileExtractFailed.ToString() == eventType)
                {
                    notificationErrorTypeContract = EnumsNotificationErrorType.FileExtractFailed;
                }
                else if (NotificationErrorType.JAMCRegisterationFailure.ToString() == eventType)
                {
                    // Last branch; any name not matched by this point keeps NoError.
                    notificationErrorTypeContract = EnumsNotificationErrorType.JAMCRegisterationFailure;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "End::Translator::ConvertNotificationErrorEnumToContractEnum()");
                return notificationErrorTypeContract;

            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Translator::ConvertNotificationErrorEnumToContractEnum():Exception occurred while converting error enum to contract enum:" + e.Message);
                // Rethrown after logging so the caller still sees the failure.
                throw;
            }
        }


        /// <summary>
        /// This method converts enums of the type 
        /// IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationInformationType to
        /// IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.EnumsNotificationInformationType
        /// </summary>
        public EnumsNotificationInformationType
            ConvertNotificationInfoEnumToContractEnum(
                NotificationInformationType notificationInfoType)
        {
            // Four names are checked. Example: UpdatesNotRequired fails the first two tests and
            // returns EnumsNotificationInformationType.UpdatesNotRequired.
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Begin::Translator::ConvertNotificationInfoEnumToContractEnum()");
                // Fallback when no branch matches, including undefined values.
                EnumsNotificationInformationType notificationInfoTypeContract =
                    EnumsNotificationInformationType.NoInformation;

                string eventType = notificationInfoType.ToString();

                if (NotificationInformationType.UpdateLimitCrossed.ToString() == eventType)
                {
                    notificationInfoTypeContract = EnumsNotificationInformationType.UpdateLimitCrossed;
                }
                else if (NotificationInformationType.UpdatesAvailable.ToString() == eventType)
                {
                    notificationInfoTypeContract = EnumsNotificationInformationType.UpdatesAvailable;
                }
                else if (NotificationInformationType.UpdatesNotRequired.ToString() == eventType)
                {
                    notificationInfoTypeContract = EnumsNotificationInformationType.UpdatesNotRequired;
                }
                else if (NotificationInformationType.VersionNotFound.ToString() == eventType)
                {
                    notificationInfoTypeContract = EnumsNotificationInformationType.VersionNotFound;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "End::Translator::ConvertNotificationInfoEnumToContractEnum()");
                return notificationInfoTypeContract;
            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Translator::ConvertNotificationInfoEnumToContractEnum():Exception occurred while converting info enum to contract enum:" + e.Message);
                throw;
            }
        }


        /// <summary>
        /// This method converts enums of the type 
        /// IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationEventType to
        /// IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.EnumsNotificationEventType
        /// </summary>
        public EnumsNotificationEventType
            ConvertNotificationEventEnumToContractEnum(
                NotificationEventType notificationEventType)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "Begin::Translator::ConvertNotificationEventEnumToContractEnum()");
                // Only Error and Warning are tested, so Information is both the default and the
                // result for NotificationEventType.Information or any other member.
                EnumsNotificationEventType notificationEventTypeContract =
                    EnumsNotificationEventType.Information;
                string eventType = notificationEventType.ToString();

                // Example: Warning gives "Warning", fails this test, matches the next one and
                // returns EnumsNotificationEventType.Warning.
                if (NotificationEventType.Error.ToString() == eventType)
                {
                    notificationEventTypeContract = EnumsNotificationEventType.Error;
                }
                else if (NotificationEventType.Warning.ToString() == eventType)
                {
                    notificationEventTypeContract = EnumsNotificationEventType.Warning;
                }

                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Trace, "End::Translator::ConvertNotificationEventEnumToContractEnum()");
                return notificationEventTypeContract;

            }
            catch (Exception e)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Translator::ConvertNotificationEventEnumToContractEnum():Exception occurred while converting event enum to contract enum:" + e.Message);
                // Logged and rethrown in the same way as the other converters.
                throw;
            }
        }



    }
}
