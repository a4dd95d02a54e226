// Stand-in for Cassia's session class: one logged-in session of this machine.
using System.Security.Principal;

namespace Cassia
{
    public class TerminalServicesSession : ITerminalServicesSession
    {
        public TerminalServicesSession(int sessionId, string userName)
        {
            SessionId = sessionId;
            UserAccount = string.IsNullOrEmpty(userName) ? null : new NTAccount(userName);
        }

        public int SessionId { get; }

        public NTAccount UserAccount { get; }
    }
}
