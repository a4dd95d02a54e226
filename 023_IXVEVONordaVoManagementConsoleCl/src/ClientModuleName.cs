using System;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    /// <summary>
    /// ClientModuleName Enum
    /// </summary>
    public enum ClientModuleName
    {
        /// <summary>
        /// Names the module that sent a message. The numbers follow this order, so new modules go
        /// at the end.
        /// </summary>
        Common,
        CommunicationManager,
        CommunicationManagerContract,
        ConfigManager,
        Controller,
        Downloader,
        Executer,
        Interpreter,
        LicenseManager,
        NotificationManager,
        RegistrationManager,
        Scheduler,
        VersionManager,
        ClientService,
        // The name the executer of another version reports under.
        ExecutorModule = Executer
    }
}
