/*
 * Base for the named commands that CommandInterpreter loads from the command library and looks up
 * by CommandName; a command is either run through Execute or has its CommandMessage passed on for
 * user action.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.CommandInterpreter
{
    using System;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;

    public abstract class Command
    {
        private string commandName;
        private string commandMessage;

        /// <summary>
        /// Any exception here is logged and handed to the public-facing policy instead of being
        /// rethrown, so the subclass constructor still goes on after a failure.
        /// </summary>
        protected Command(string command, string message)
        {
            try
            {
                // Entry for all logs
                // 1) log entry of the method
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "Begin::Command:Command");

                this.commandName = command;
                this.commandMessage = message;

                // 3) log method exit
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Other, "End::Command:Command");
            }
            catch (Exception e)
            {
                // 2) log for errors
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::Command:Command:Exception occurred while intializing in constructor" + e.Message);
                NordaVoExceptionAndLogger.HandleException(e, NordaVoExceptionPolicy.PublicFacingExceptionPolicy);
            }
        }

        public string CommandName
        {
            get { return this.commandName; }
        }

        public string CommandMessage
        {
            get { return this.commandMessage; }
        }

        /// <summary>
        /// RunCommand calls this with the trimmed command XML with CRLF pairs removed. An exception
        /// thrown here is published as an Error status for the command's Guid.
        /// </summary>
        public abstract void Execute(string commandXmlString);
    }
}
