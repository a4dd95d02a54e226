/*
 * Process exit codes returned by the client service: zero means success, 100 means error.
 */
namespace IXVEVO.NordaVo.ManagementConsole.ClientServiceInterface
{
    public enum ExitCode : int
    {
        Success = 0,
        Error = 100
    }
}
