/*
 * Kinds of OzXpath target: Attribute (0, the default) or Element.
 */
namespace McoTranslation.CustomProcessors.Supplies
{
    public enum OzXpathType
    {
        Attribute,
        Element,
    }
}
