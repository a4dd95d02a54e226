namespace EapXmlRepository
{
    using System;

    /// <summary>
    /// Thrown when a node of a loaded XML document cannot be read or written.
    /// </summary>
    public class EapXmlDocumentException : EapXmlException
    {
        public EapXmlDocumentException(string message)
            : base(message)
        {
        }

        public EapXmlDocumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
