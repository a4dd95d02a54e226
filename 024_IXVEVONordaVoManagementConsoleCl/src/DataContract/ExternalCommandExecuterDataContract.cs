using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Runtime.Serialization;
namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract
{
    /// <summary>
    /// Data contract for the executer to execute client commands
    /// </summary>
    [DataContract]
    public class ExternalCommandExecuterDataContract
    {
        /// <summary>
        /// Name of the executable file to append to current executable file path on the machine
        /// </summary>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Identifier of the command execution
        /// </summary>
        [DataMember]
        public string CommandGuid { get; set; }

        /// <summary>
        /// Command Parameters
        /// </summary>
        [DataMember]
        public string Parameters { get; set; }

        /// <summary>
        /// Enum sent by member name, so both ends need the same CommandInvokeType member set or
        /// deserialization fails.
        /// </summary>
        [DataMember]
        public CommandInvokeType CommandInvokeType { get; set; }
        /// <summary>
        /// Added after the older members; with no Order set, the serializer still sorts members
        /// alphabetically, so placement here does not change wire order.
        /// </summary>
        [DataMember]
        public string CommandName { get; set; }
    }
}
