// Stand-in for Cassia.ITerminalServer.
using System;
using System.Collections.Generic;

namespace Cassia
{
    public interface ITerminalServer : IDisposable
    {
        void Open();

        IList<ITerminalServicesSession> GetSessions();
    }
}
