/*
 * Declares a serializable subclass of EapNetworkException that only forwards its message, and
 * optionally an inner exception, to the base constructors.
 */
namespace EapNetworkLib
{
    using System;

    [Serializable]
    public class JsonRestSettingException : EapNetworkException
    {
        public JsonRestSettingException(string message) : base(message)
        {
        }

        /// <summary>
        /// Pass the original exception as innerException to keep its details and stack trace.
        /// </summary>
        public JsonRestSettingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
