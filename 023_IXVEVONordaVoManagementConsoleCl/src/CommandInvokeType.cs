/*
 * Names the ways a command can be invoked; COMMAND is 0, the default.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common
{
    public enum CommandInvokeType
    {
        COMMAND = 0,
        SYSTEMTRAY,
        STANDALONE,
        AgentLite
    }
}
