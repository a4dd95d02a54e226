namespace EapXmlRepository
{
    using System;

    /// <summary>
    /// Thrown when an XML data file or document cannot be loaded, validated or created.
    /// </summary>
    public class EapXmlException : Exception
    {
        public EapXmlException(string message)
            : base(message)
        {
        }

        public EapXmlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
