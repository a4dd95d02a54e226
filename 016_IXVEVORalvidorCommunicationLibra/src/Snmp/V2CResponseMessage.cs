namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Base class for SNMP version 2c messages sent from an agent (i.e. 'response', 'trap', and 'inform' messages).
    public abstract class V2CResponseMessage : V1V2CResponseMessage
    {
        /// <summary>
        /// Fixes the version for all version 2c responses.
        /// </summary>
        public override SnmpVersion Version
        {
            get { return SnmpVersion.Version2C; }
        }
    }
}
