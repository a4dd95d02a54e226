namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Base class for SNMP version 2c messages sent from a client (i.e. a 'get' and 'set' messages).
    public abstract class V2CRequestMessage : V1V2CRequestMessage
    {
        /// <summary>
        /// Fixes the version for all version 2c requests.
        /// </summary>
        public override SnmpVersion Version
        {
            get { return SnmpVersion.Version2C; }
        }
    }
}
