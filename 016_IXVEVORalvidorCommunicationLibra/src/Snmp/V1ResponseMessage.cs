namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Base class for SNMP version 1 messages sent from an agent (i.e. 'response', 'trap', and 'inform' messages).
    public abstract class V1ResponseMessage : V1V2CResponseMessage
    {
        /// <summary>
        /// Fixes the version for all version 1 responses.
        /// </summary>
        public override SnmpVersion Version
        {
            get { return SnmpVersion.Version1; }
        }
    }
}
