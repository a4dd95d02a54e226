/*
 * Declares a single server-enumeration call and the bit flags that choose which kinds of servers
 * it returns. A caller combines ServerType values with a bitwise OR and passes them, with a domain
 * name, to NetServerEnum, which returns an array of ServerInfo101 entries.
 */
namespace IXVEVO.Imaging.Wjp.Communication.Protocol.NetApi
{
    //======================================================================================
    // INetApi
    //
    /// <summary>
    /// Interface for acting upon and querying the windows NetApi.
    /// </summary>
    //======================================================================================
    public interface INetApi
    {
        ServerInfo101[] NetServerEnum(ServerType serverType, string domain);
    }

    //======================================================================================
    // ServerType
    //
    /// <summary>
    /// The server type flags
    /// </summary>
    //======================================================================================
    public enum ServerType : long
    {
        /// <summary>
        /// Each value is a single bit except the alias below and SV_TYPE_ALL, so flags combine with
        /// OR. For example, WORKSTATION | SERVER gives 0x00000003.
        /// </summary>
        SV_TYPE_WORKSTATION        = 0x00000001,
        SV_TYPE_SERVER             = 0x00000002,
        SV_TYPE_SQLSERVER          = 0x00000004,
        SV_TYPE_DOMAIN_CTRL        = 0x00000008,
        SV_TYPE_DOMAIN_BAKCTRL     = 0x00000010,
        SV_TYPE_TIME_SOURCE        = 0x00000020,
        SV_TYPE_AFP                = 0x00000040,
        SV_TYPE_NOVELL             = 0x00000080,
        SV_TYPE_DOMAIN_MEMBER      = 0x00000100,
        SV_TYPE_PRINTQ_SERVER      = 0x00000200,
        SV_TYPE_DIALIN_SERVER      = 0x00000400,
        SV_TYPE_XENIX_SERVER       = 0x00000800,
        /// <summary>
        /// Shares bit 0x00000800 with SV_TYPE_XENIX_SERVER, so the two names are interchangeable
        /// and formatting that value may show either name.
        /// </summary>
        SV_TYPE_SERVER_UNIX        = 0x00000800, // XENIX
        SV_TYPE_NT                 = 0x00001000,
        SV_TYPE_WFW                = 0x00002000,
        SV_TYPE_SERVER_MFPN        = 0x00004000,
        SV_TYPE_SERVER_NT          = 0x00008000,
        SV_TYPE_POTENTIAL_BROWSER  = 0x00010000,
        SV_TYPE_BACKUP_BROWSER     = 0x00020000,
        SV_TYPE_MASTER_BROWSER     = 0x00040000,
        SV_TYPE_DOMAIN_MASTER      = 0x00080000,
        SV_TYPE_SERVER_OSF         = 0x00100000,
        SV_TYPE_SERVER_VMS         = 0x00200000,
        SV_TYPE_WINDOWS            = 0x00400000,
        SV_TYPE_DFS                = 0x00800000,
        SV_TYPE_CLUSTER_NT         = 0x01000000,
        SV_TYPE_TERMINALSERVER     = 0x02000000,
        SV_TYPE_CLUSTER_VS_NT      = 0x04000000,
        /// <summary>
        /// No member uses bit 0x08000000, so that bit has no name here.
        /// </summary>
        SV_TYPE_DCE                = 0x10000000,
        SV_TYPE_ALTERNATE_XPORT    = 0x20000000,
        SV_TYPE_LOCAL_LIST_ONLY    = 0x40000000,
        /// <summary>
        /// 0x80000000 and 0xffffffff are beyond int range, which is why the enum is backed by long;
        /// SV_TYPE_ALL sets all 32 low bits.
        /// </summary>
        SV_TYPE_DOMAIN_ENUM        = 0x80000000,
        SV_TYPE_ALL                = 0xffffffff
    }
}
