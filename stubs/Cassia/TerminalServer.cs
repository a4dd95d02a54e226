// Stand-in for Cassia's local terminal server: the sessions of the users logged in to this machine,
// read from the login records that `who` prints (one session per login line; its id is the
// position of the line, starting at 1, as session 0 is the services' session on Windows).
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Cassia
{
    public class TerminalServer : ITerminalServer
    {
        private bool open;

        public void Open()
        {
            open = true;
        }

        public IList<ITerminalServicesSession> GetSessions()
        {
            if (!open)
            {
                throw new InvalidOperationException("The server is not open.");
            }

            var sessions = new List<ITerminalServicesSession>();
            var info = new ProcessStartInfo("who")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                int id = 1;
                foreach (string line in output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length > 0)
                    {
                        sessions.Add(new TerminalServicesSession(id++, fields[0]));
                    }
                }
            }

            return sessions;
        }

        public void Dispose()
        {
            open = false;
        }
    }
}
