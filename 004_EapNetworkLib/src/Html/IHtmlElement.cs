/*
 * Describes one HTML element with attribute access, inner markup, tag name, and select or input
 * views.
 */
namespace EapNetworkLib.Html
{
    public interface IHtmlElement
    {
        object GetAttribute(string attributeName);
        string InnerHtml { get; }
        void SetAttribute(string name, object value);
        string TagName { get; }
        IHtmlSelectElement AsSelectElement { get; }
        IHtmlInputElement AsHtmlInputElement { get; }
    }
}
