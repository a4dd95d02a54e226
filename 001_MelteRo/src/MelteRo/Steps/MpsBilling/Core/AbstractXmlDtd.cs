/*
 * Renders a subclass's document type name and DTD text as an XML declaration followed by a DOCTYPE
 * declaration with an inline subset.
 */
namespace MelteRo.Steps.MpsBilling.Core
{
    public abstract class AbstractXmlDtd
    {
        protected internal virtual string DocType { get; set; }
        protected internal virtual string DtdValue { get; set; }

        public virtual string ObjectType => DocType;
        public string ToXmlString()
        {
            return "<?xml version='1.0' ?>" + "<!DOCTYPE " + DocType + " [" + DtdValue + " ]>";
        }
    }
}
