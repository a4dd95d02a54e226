/*
 * Defines a serializable EapNetworkException subtype whose two constructors only pass a message,
 * and optionally a wrapped cause, to the base.
 */
using System;

namespace EapNetworkLib
{
    [Serializable]
    public class XmlRestSettingException : EapNetworkException
    {
        public XmlRestSettingException(string message)
            : base(message)
        {
        }

        public XmlRestSettingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
