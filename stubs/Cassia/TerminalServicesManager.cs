// Stand-in for Cassia.TerminalServicesManager: the local server and the session this process runs in
// (its Linux session id, from /proc/self/stat, and the process's user).
using System;
using System.IO;

namespace Cassia
{
    public class TerminalServicesManager : ITerminalServicesManager
    {
        public ITerminalServicesSession CurrentSession
        {
            get
            {
                int sessionId = 0;
                try
                {
                    string stat = File.ReadAllText("/proc/self/stat");
                    string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                    sessionId = int.Parse(fields[3]);
                }
                catch (IOException)
                {
                }

                return new TerminalServicesSession(sessionId, Environment.UserName);
            }
        }

        public ITerminalServer GetLocalServer()
        {
            return new TerminalServer();
        }
    }
}
