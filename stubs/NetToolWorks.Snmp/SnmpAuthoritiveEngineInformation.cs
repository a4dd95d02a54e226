// Stand-in for NetToolWorks.Snmp: the authoritative engine's id, boots and time carried in USM parameters.
namespace NetToolWorks.Snmp
{
    /// <summary>
    /// Authoritative SNMP engine information (msgAuthoritativeEngineID, -Boots, -Time).
    /// </summary>
    public class SnmpAuthoritiveEngineInformation
    {
        public byte[] EngineID { get; set; }

        public int Boots { get; set; }

        public int Time { get; set; }
    }
}
