namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Base class for SNMP version 1 messages sent from a client (i.e. a 'get' and 'set' messages).
    public abstract class V1RequestMessage : V1V2CRequestMessage
    {
        /// <summary>
        /// Fixes the version for all version 1 requests.
        /// </summary>
        public override SnmpVersion Version
        {
            get { return SnmpVersion.Version1; }
        }
    }
}
