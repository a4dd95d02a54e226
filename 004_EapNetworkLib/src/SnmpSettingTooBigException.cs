/*
 * Subtype of SnmpSettingException that can also carry a count of attempted OIDs. It inherits the
 * NoSuchName and NoSuchInstance check from its base.
 */
using System;

namespace EapNetworkLib
{
    [Serializable]
    public class SnmpSettingTooBigException : SnmpSettingException
    {
        /// <summary>
        /// Only the message-and-count constructor sets this field, so the other two constructors
        /// leave it at zero.
        /// </summary>
        private readonly int attemptedOidCount;

        public int AttemptedOidCount
        {
            get { return attemptedOidCount; }
        }

        public SnmpSettingTooBigException(string message)
            : base(message)
        {
        }

        public SnmpSettingTooBigException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public SnmpSettingTooBigException(string message, int attemptedGetOidCount)
            : base(message)
        {
            attemptedOidCount = attemptedGetOidCount;
        }
    }
}
