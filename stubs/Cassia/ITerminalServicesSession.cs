// Stand-in for Cassia.ITerminalServicesSession.
using System.Security.Principal;

namespace Cassia
{
    public interface ITerminalServicesSession
    {
        int SessionId { get; }

        NTAccount UserAccount { get; }
    }
}
