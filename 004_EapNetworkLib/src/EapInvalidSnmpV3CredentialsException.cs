namespace EapNetworkLib
{
    using System;

    /// <summary>
    /// An exception that occurred while communication with the device.
    /// </summary>
    [Serializable]
    public class EapInvalidSnmpV3CredentialsException : EapNetworkException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EapInvalidSnmpV3CredentialsException"/> class.
        /// </summary>
        /// <param name="message">The message to include.</param>
        public EapInvalidSnmpV3CredentialsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EapInvalidSnmpV3CredentialsException"/> class.
        /// </summary>
        /// <param name="message">The message to include.</param>
        /// <param name="innerException">The innerException that triggered this exception.</param>
        public EapInvalidSnmpV3CredentialsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
