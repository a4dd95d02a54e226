/*
 * Bundles a file name, parameters string, command name, command GUID and CommandInvokeType as
 * settable properties, with no validation.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class ExternalCommandExecuterPayLoad
    {
        public string FileName { get; set; }
        
        public string CommandGuid { get; set; }
        
        public string Parameters { get; set; }
        
        public CommandInvokeType CommandInvokeType { get; set; }
        
        public string CommandName { get; set; }
    }
}
