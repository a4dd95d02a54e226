namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    /// <summary>
    /// Status of a command in the queue, stored as its number in the queue's Status attribute
    /// (Aborted is 2).
    /// </summary>
    public enum CommandStatus
    {
        InQueue = 0,
        Accepted = 1,
        Aborted = 2,
        InProcess = 3,
        Success = 4,
        SuccessWithResultFile = 5,
        Failed = 6,
        Error = 7,
        NotAccepted = 8,
        Repicked = 9
    }
}
