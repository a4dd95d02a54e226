/*
 * Exception type for PJL setting failures, extending EapNetworkException with message-only and
 * message-plus-inner-exception constructors.
 */
namespace EapNetworkLib
{
    public class PjlSettingException : EapNetworkException
    {
        public PjlSettingException(string message)
            :
                base(message)
        {
        }

        public PjlSettingException(string message, System.Exception innerException)
            :
                base(message, innerException)
        {
        }
    }
}
