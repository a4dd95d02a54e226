using System;
namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{
    public class UpdateCommandStatusPayload

    {
        /// <summary>
        /// Explicit values from 1, so 0 means no status was set. Values rise as the command moves
        /// forward, and 4, 6, 7 and 8 are the ends.
        /// </summary>
        public enum PayLoadCommandStatus
        {
            InQueue = 1,//The command is kept in queue after it is received from DC.
            CommandPicked = 2,//The command is picked from queue for processing, the command is not yet validated, by validated i mean to say that check whether the command is supported by MCC , check whetehr required parameters are provided, check whether it is formated correctly...etc..,
            CommandAccepted = 3,// Command is validated return Command accepted
            CommandCancelled = 4,//Command is cacnelled 
            InProcess = 5,// The command is triggered by command interpreter.
            ProcessCompleted = 6,// Command completed.
            ProcessFailed = 7,//Command is not successfully completed.
            ProcessTimedOut = 8, //If provided timeout has elapsed while executing the specified command.
            // Names the command interpreter of another version uses for the same states.
            Accepted = CommandAccepted,
            Repicked = CommandPicked,
            Success = ProcessCompleted,
            Failed = ProcessFailed,
            Error = ProcessFailed,
            NotAccepted = 9,
            SuccessWithResultFile = 10
        }

        /// <summary>
        /// Same GUID as the command's CommandGuid, so the status can be matched to it.
        /// </summary>
        public string Guid { get; set; }
        public PayLoadCommandStatus CommandStatus { get; set; }
        public string Message { get; set; }        
        /// <summary>
        /// Set only when the command wrote a result file.
        /// </summary>
        public string ResultFileName { get; set; }
    }

}
