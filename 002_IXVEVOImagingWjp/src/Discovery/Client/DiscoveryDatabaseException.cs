using System;
using System.Runtime.Serialization;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    /// <summary>
    /// The exception that is thrown when there is an error in the discovery database.
    /// </summary>
    [Serializable()]
    public class DiscoveryDatabaseException : WjpException
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the DiscoveryDatabaseException class.
        /// </summary>
        public DiscoveryDatabaseException() { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryDatabaseException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DiscoveryDatabaseException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryDatabaseException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public DiscoveryDatabaseException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryDatabaseException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoveryDatabaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion Constructors
    }

    /// <summary>
    /// The exception that is throw when there is an error in discovery.
    /// </summary>
    [Serializable()]
    public class DiscoveryException : WjpException
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the DiscoveryException class.
        /// </summary>
        public DiscoveryException() { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public DiscoveryException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public DiscoveryException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Initializes a new instance of the DiscoveryException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoveryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion Constructors
    }

    /// <summary>
    /// Used when an address is invalid.
    /// </summary>
    [Serializable()]
    public class InvalidAddressException : DiscoveryException
    {
        /// <summary>
        /// Initializes a new instance of the InvalidAddressException class.
        /// </summary>
        public InvalidAddressException() { }

        /// <summary>
        /// Initializes a new instance of the InvalidAddressException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidAddressException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the InvalidAddressException class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public InvalidAddressException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Thrown when an address within a specified IP range is invalid (i.e. 127.0.0.0 within a range
    /// from 0.0.0.0 - 255.255.255.255) or when no invalid addresses exist within the specified
    /// range.
    /// </summary>
    [Serializable()]
    public class DiscoveryIpRangeInvalidAddressException : DiscoveryException
    {
        #region Data Members
        /// <summary>
        /// May be null, as the constructor stores the address without checking it.
        /// </summary>
        private System.Net.IPAddress address;

        #endregion Data Members

        #region Properties
        /// <summary>
        /// The invalid IP address.
        /// </summary>
        public System.Net.IPAddress Address
        {
            get
            {
                return this.address;
            }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the DiscoveryIpRangeInvalidAddressException class.
        /// </summary>
        /// <param name="address">The invalid IP address.</param>
        public DiscoveryIpRangeInvalidAddressException(System.Net.IPAddress address)
            : base("The address is invalid")
        {
            // Stored as given. The exception message is always the fixed text above, whatever the
            // address.
            this.address = address;
        }

        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected DiscoveryIpRangeInvalidAddressException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion Constructors
    }
}
