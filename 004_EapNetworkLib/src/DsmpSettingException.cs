namespace EapNetworkLib
{
    using System;

    /// <summary>
    /// An exception that occurred while communication with the device.
    /// </summary>
    [Serializable]
    public class DsmpSettingException : EapNetworkException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DsmpSettingException"/> class.
        /// </summary>
        /// <param name="message">The message to include.</param>
        public DsmpSettingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmpSettingException"/> class.
        /// </summary>
        /// <param name="message">The message to include.</param>
        /// <param name="innerException">The innerException that triggered this exception.</param>
        public DsmpSettingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
