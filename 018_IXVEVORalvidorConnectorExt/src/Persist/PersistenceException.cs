/*
 * Exception for persistence failures, offering the usual constructors for a message, a wrapped
 * inner exception and serialization.
 */
using System;
using System.Runtime.Serialization;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
    [Serializable]
    public class PersistenceException : Exception
    {
        public PersistenceException()
        {
        }

        public PersistenceException(string message) : base(message)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, as Serializable exception types
        /// require.
        /// </summary>
        protected PersistenceException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public PersistenceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
