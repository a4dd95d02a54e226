namespace EapNetworkLib
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Thrown when a particular field in a file does not exist in that file.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors", Justification = "Thrown only from library")]
    [SerializableAttribute]
    public class WebSettingFieldNotFoundException : WebSettingException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebSettingFieldNotFoundException"/> class.
        /// </summary>
        /// <param name="message">The exception Message</param>
        public WebSettingFieldNotFoundException(string message) : base(message)
        {
        }
    }
}
