/*
 * Simple container that carries encoded print data and its MIME type.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.PrintQuality
{
    public class PrintData
    {
        public string Base64Representation { get; set; }

        public string MimeType { get; set; }
    }
}
