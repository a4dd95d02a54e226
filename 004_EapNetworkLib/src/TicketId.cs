/*
 * Parses a dot-separated ticket string into a package, an optional document and an optional hint,
 * where a reserved document token means "no document".
 */
using System.Linq;

namespace EapNetworkLib
{
    public class TicketId
    {
        private const string DefaultDocumentIdentifier = "DefaultDocument";

        private string documentId = string.Empty;
        private string hintId = string.Empty;
        private string packageId;

        public TicketId(string ticketId)
        {
            // The input needs at least two dot-separated parts, or temp[1] throws, and any parts
            // after the third are ignored. For example, "pkg.DefaultDocument.h" gives package
            // "pkg", an empty document (so HasDocument is false) and hint "h".
            var temp = ticketId.Split('.');
            packageId = temp[0];
            if (!temp[1].Equals(DefaultDocumentIdentifier))
            {
                documentId = temp[1];
            }
            if (temp.Count() > 2)
            {
                hintId = temp[2];
            }
        }

        public string Package
        {
            get { return packageId; }
            set { packageId = value; }
        }

        public bool HasDocument
        {
            get { return documentId.Length > 0; }
        }

        public string Document
        {
            get { return documentId; }
            set { documentId = value; }
        }

        public bool HasHint
        {
            get { return hintId.Length > 0; }
        }

        public string Hint
        {
            get { return hintId; }
            set { hintId = value; }
        }
    }
}
