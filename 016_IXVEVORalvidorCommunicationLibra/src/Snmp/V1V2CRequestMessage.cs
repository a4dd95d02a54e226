namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Interface defines the contract of an SNMP version 1 and 2C messages sent from a client (i.e. a 'get' and 'set' messages).
    // Each SNMP factory instance will create subclass of this type in order to implement
    // the behavior required by the underlying SNMP library.
    public abstract class V1V2CRequestMessage : V1V2CMessage
    {
        /// <summary>
        /// Sends the request and returns the agent's response message.
        /// </summary>
        public abstract V1V2CResponseMessage Execute();

        /// <summary>
        /// The kind of request, such as a get or a set.
        /// </summary>
        public SnmpOperation Operation { get; set; }
    }
}
