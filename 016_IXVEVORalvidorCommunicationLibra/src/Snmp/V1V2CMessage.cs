using System.Collections.Generic;

namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Defines the contract of an SNMP version 1 and 2C message.
    // Each SNMP factory instance will create subclass of this type in order to implement
    // the behavior required by the underlying SNMP library.
    public abstract class V1V2CMessage
    {
        public abstract SnmpVersion Version { get; }
        public abstract byte[] ToBytes();

        /// <summary>
        /// Community string sent with the message as its access credential.
        /// </summary>
        public string Community { get; set; }

        public ISnmpError Error { get; set; }

        /// <summary>
        /// Identifies the message so a response can be paired with its request.
        /// </summary>
        public int MessageId { get; set; }

        public IEnumerable<ISnmpVariable> Variables { get; set; }
    }
}
