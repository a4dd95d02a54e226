/*
 * Declares a small exception hierarchy for web settings: WebSettingException derives from
 * EapNetworkException, and the illegal-value and not-found exceptions both derive from it. Each
 * type only forwards its message and optional inner exception to its base.
 */
using log4net;
using System;

namespace EapNetworkLib
{

    /// <summary>
    /// Common base of both exceptions below, so catching it handles either case.
    /// </summary>
    [Serializable]
    public class WebSettingException : EapNetworkException
    {        
        public WebSettingException(string message) : base(message)
        {
        }

        public WebSettingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class WebSettingIllegalOptionValueException : WebSettingException 
    {       
        public WebSettingIllegalOptionValueException(string message) : base(message)
        {
        }        

        public WebSettingIllegalOptionValueException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class WebSettingNotFoundException : WebSettingException
    {        
        public WebSettingNotFoundException(string message) : base(message)
        {
        }        

        public WebSettingNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
