/*
 * Three work request kinds for the SDA converters: Snmp, Ledm and Pml.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    public enum WorkRequestType
    {
        Snmp,
        Ledm,
        Pml
    }
}
