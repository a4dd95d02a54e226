namespace EapXmlRepository
{
    using System;
    using System.IO;

    /// <summary>
    /// An opened XML data resource: a file of the XML data directory or a resource embedded in the owner's assembly.
    /// </summary>
    public sealed class XmlResourceStream : IDisposable
    {
        public XmlResourceStream(string name, Stream innerStream)
        {
            Name = name;
            InnerStream = innerStream;
        }

        public string Name { get; private set; }

        public Stream InnerStream { get; private set; }

        public void Dispose()
        {
            InnerStream.Dispose();
        }
    }
}
