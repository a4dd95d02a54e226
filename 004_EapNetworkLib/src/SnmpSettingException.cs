/*
 * Serializable EapNetworkException subtype for SNMP setting failures that can tell whether its
 * messages report a NoSuchName or NoSuchInstance condition.
 */
using System;

namespace EapNetworkLib
{
    [Serializable]
    public class SnmpSettingException : EapNetworkException
    {
        public SnmpSettingException(string message)
            :
                base(message)
        {
        }

        public SnmpSettingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }


        public bool NoSuchNameToItemNotSupported()
        {
            // Checks the inner exception's message, guarded against null, and then this
            // exception's own message. A case-sensitive substring match of either token in either
            // message returns true.
            if ((this.InnerException != null && (this.InnerException.Message.Contains("NoSuchName") ||
                this.InnerException.Message.Contains("NoSuchInstance"))) || this.Message.Contains("NoSuchName") ||
                this.Message.Contains("NoSuchInstance"))
            {
                return true;
            }
            return false;
        }
    }
}
