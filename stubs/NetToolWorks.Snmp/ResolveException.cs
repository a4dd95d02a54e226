// Stand-in for NetToolWorks.Snmp: raised when a manager cannot resolve the agent's host name.
using System;

namespace NetToolWorks.Snmp
{
    /// <summary>
    /// The agent's host name could not be resolved.
    /// </summary>
    public class ResolveException : Exception
    {
        public ResolveException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
