/*
 * Team tag; any value other than Unknown prefixes traced messages.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public enum TDTeam
    {
        Unknown = 0,
        Dyno = 1,
        Judo = 2,
        Nitro = 3,
        Raltevan = 4
    }
}
