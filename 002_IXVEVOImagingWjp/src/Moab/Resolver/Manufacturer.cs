/*
 * Lists vendors and platforms with explicit integer values from 0 through 23, so each name keeps a
 * fixed number wherever the value is stored or compared.
 */
namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    public enum Manufacturer
    {
        HP = 0,
        Microsoft = 1,
        NetWare = 2,
        Tektronix = 3,
        FastPort = 4,
        Lexmark = 5,
        IBM = 6,
        Canon = 7,
        Xerox = 8,
        Kyocera = 9,
        Ricoh = 10,
        Konica = 11,
        Sun = 12,
        Cisco = 13,
        Linux = 14,
        COMPAQ = 15,
        SCO = 16,
        FreeBSD = 17,
        VxWorks = 18,
        NetworkGeneralSniffer = 19,
        NetworkAssociates = 20,
        APC = 21,
        Macintosh = 22,
        Samsung = 23
    };
}
