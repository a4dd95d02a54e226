namespace IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp
{
    using System;

    /// <summary>
    /// Exception class for all Snmp exceptions.
    /// </summary>
    public class SnmpException : CommunicationException
    {
        /// <summary>
        /// Initializes a new instance of the SnmpException class.
        /// </summary>
        public SnmpException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpException with a message.
        /// </summary>
        /// <param name="message">Message</param>
        public SnmpException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpException.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="e">Exception occurred</param>
        public SnmpException(string message, Exception e)
            : base(message, e)
        {
        }
    }

    /// <summary>
    /// Exception class for all Snmp Timeout exceptions.
    /// </summary>
    public class SnmpTimeoutException : SnmpException
    {
        /// <summary>
        /// Initializes a new instance of the SnmpException class.
        /// </summary>
        public SnmpTimeoutException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpException with a message.
        /// </summary>
        /// <param name="message">Message</param>
        public SnmpTimeoutException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpException.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="e">Exception occurred</param>
        public SnmpTimeoutException(string message, Exception e)
            : base(message, e)
        {
        }
    }

    /// <summary>
    /// Exception class for Snmp Authorization exceptions.
    /// </summary>
    public class SnmpCredentialsException : SnmpException
    {
        /// <summary>
        /// Initializes a new instance of the SnmpCredentialsException.
        /// </summary>
        public SnmpCredentialsException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpCredentialsException with a message.
        /// </summary>
        /// <param name="message">Message</param>
        public SnmpCredentialsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpCredentialsException.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="e">Exception occurred</param>
        public SnmpCredentialsException(string message, Exception e)
            : base(message, e)
        {
        }
    }

    /// <summary>
    /// Exception class for Snmp NoSuchName exceptions.
    /// </summary>
    public class SnmpNoSuchNameException : SnmpException
    {
        /// <summary>
        /// Initializes a new instance of the SnmpNoSuchNameException.
        /// </summary>
        public SnmpNoSuchNameException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpNoSuchNameException with a message.
        /// </summary>
        /// <param name="message">Message</param>
        public SnmpNoSuchNameException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpNoSuchNameException.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="e">Exception occurred</param>
        public SnmpNoSuchNameException(string message, Exception e)
            : base(message, e)
        {
        }
    }

    /// <summary>
    /// Exception class for Snmp TooBig exceptions.
    /// </summary>
    public class SnmpTooBigDataException : SnmpException
    {
        /// <summary>
        /// Initializes a new instance of the SnmpTooBigException.
        /// </summary>
        public SnmpTooBigDataException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpTooBigException with a message.
        /// </summary>
        /// <param name="message">Message</param>
        public SnmpTooBigDataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the SnmpTooBigException.
        /// </summary>
        /// <param name="message">Message</param>
        /// <param name="e">Exception occurred</param>
        public SnmpTooBigDataException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
