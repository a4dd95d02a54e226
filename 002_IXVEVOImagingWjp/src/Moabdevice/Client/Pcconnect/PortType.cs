/*
 * Enumerates local port kinds, with UNKNOWN as zero and default.
 */
using System.Management;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client.Pcconnect
{
    public enum PortType
    {
        UNKNOWN = 0,
        LPT = 1,
        USB = 2,
        DOT4 = 3
    }
}
