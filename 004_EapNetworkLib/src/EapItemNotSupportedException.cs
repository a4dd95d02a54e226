using System;

namespace EapNetworkLib
{
    /// <summary>
    /// The device does not support the item asked for.
    /// </summary>
    [Serializable]
    public class EapItemNotSupportedException : EapNetworkException
    {
        public EapItemNotSupportedException()
            : base("The item is not supported by the device.")
        {
        }

        public EapItemNotSupportedException(string message)
            : base(message)
        {
        }

        public EapItemNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
