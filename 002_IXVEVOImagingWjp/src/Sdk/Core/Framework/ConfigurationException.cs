namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// An exception thrown when an error in configuration of is detected.
    /// </summary>
    [Serializable]
    public class ConfigurationException : CoreFrameworkException
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationException class.
        /// </summary>
        public ConfigurationException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationException class with the supplied message.
        /// </summary>
        /// <param name="message">A message to be included in the exception.</param>
        public ConfigurationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationException class with the supplied message and
        /// the supplied inner exception which is the cause of this exception.
        /// </summary>
        /// <param name="message">A message to be included in the exception.</param>
        /// <param name="innerException">The inner exception which has caused this exception to be thrown.</param>
        public ConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationException class using serialization.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected ConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
