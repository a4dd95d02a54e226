namespace EapNetworkLib
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Setting not applied error.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Thrown only from library")]
    [SerializableAttribute]
    public class WebSettingVerifyException : EapSettingVerifyException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebSettingVerifyException"/> class.
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="settings">The list of settings that failed</param>
        public WebSettingVerifyException(string message, List<Setting> settings) : base(message, settings)
        {
        }
    }
}
