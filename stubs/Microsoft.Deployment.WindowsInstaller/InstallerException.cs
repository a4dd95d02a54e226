// Stand-in for DTF's InstallerException: a database that cannot be opened or read.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class InstallerException : Exception
    {
        public InstallerException(string message)
            : base(message)
        {
        }
    }
}
