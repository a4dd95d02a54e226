/*
 * Exception raised when XML REST settings fail verification, passing the message and the affected
 * settings to its base.
 */
using System.Collections.Generic;

namespace EapNetworkLib
{
    [System.Serializable]
    public class XmlRestSettingVerifyException : EapSettingVerifyException
    {
        public XmlRestSettingVerifyException(string message,
                                             List<Setting> settings) :
            base(message, settings) {}
    }
}
