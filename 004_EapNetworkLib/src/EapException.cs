using System;

namespace EapNetworkLib
{
    /// <summary>
    /// A general error of the request engine.
    /// </summary>
    [Serializable]
    public class EapException : Exception
    {
        public EapException(string message)
            : base(message)
        {
        }

        public EapException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
