/*
 * Describes an element collection that exposes only its first element.
 */
namespace EapNetworkLib.Html
{
    public interface IHtmlElementCollection
    {
        IHtmlElement First { get; }
    }
}
