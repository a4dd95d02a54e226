namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    // Interface defines the contract of an SNMP version 1 and 2C messages sent from an agent (i.e. 'response', 'trap', and 'inform' messages).
    // Each SNMP factory instance will create subclass of this type in order to implement
    // the behavior required by the underlying SNMP library.
    public abstract class V1V2CResponseMessage : V1V2CMessage
    {
    }
}
