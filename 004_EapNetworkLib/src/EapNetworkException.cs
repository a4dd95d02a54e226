using System;
using System.Collections.Generic;

namespace EapNetworkLib
{
    /// <summary>
    /// Base of the exceptions the managers and steps raise for a device request. SettingsErrorList holds the
    /// settings the failure concerns; it is never null, so handlers can add to it.
    /// </summary>
    [Serializable]
    public class EapNetworkException : Exception
    {
        public EapNetworkException(string message)
            : base(message)
        {
        }

        public EapNetworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public EapNetworkException(string message, List<Setting> settingsErrorList)
            : base(message)
        {
            if (settingsErrorList != null)
            {
                SettingsErrorList = settingsErrorList;
            }
        }

        /// <summary>
        /// The settings this exception concerns.
        /// </summary>
        public List<Setting> SettingsErrorList { get; } = new List<Setting>();
    }
}
