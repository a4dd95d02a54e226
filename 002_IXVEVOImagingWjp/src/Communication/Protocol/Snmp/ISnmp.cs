/*
 * Declares an SNMP client with tunable retries and separate timeouts for version 1, version 3 and
 * the general case, plus a default port and a maximum packet size. SnmpRequest runs a request
 * described by BaseSnmpArgs, and CreateEncodedSnmpPacket only encodes a packet.
 */
namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    //======================================================================================
    // ISnmp
    // 
    /// <summary>
    /// An interface defintion for calling and using SNMP.
    /// </summary>
    //======================================================================================
    public interface ISnmp
    {
        int Retries { get; set; }

        int TimeoutV1 { get; set; }

        int Timeout { get; set; }

        int TimeoutV3 { get; set; }

        int DefaultPort { get; set; }

        int MaxPacketSize { get; set; }

        SnmpResults SnmpRequest(BaseSnmpArgs args);

        byte[] CreateEncodedSnmpPacket(SnmpVar var, SnmpRequestType type, SnmpVersionType version, string communityName);
    }
}
