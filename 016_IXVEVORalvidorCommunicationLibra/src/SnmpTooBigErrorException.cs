using System;

namespace IXVEVO.Ralvidor.CommunicationLibrary
{
    /// <summary>
    /// Thrown when a device answers that the response to a get would be too big.
    /// </summary>
    [Serializable]
    public class SnmpTooBigErrorException : Exception
    {
        public SnmpTooBigErrorException()
        {
        }

        public SnmpTooBigErrorException(string message) : base(message)
        {
        }

        public SnmpTooBigErrorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Gets or sets the number of object identifiers the rejected request held.
        /// </summary>
        public int AttemptedGetOidCount { get; set; }
    }
}
