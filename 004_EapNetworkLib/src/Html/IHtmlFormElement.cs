/*
 * Describes a form's action, name, contained elements and field lookup by name.
 */
using System.Collections.Generic;

namespace EapNetworkLib.Html
{
    public interface IHtmlFormElement
    {
        string Action { get; }
        IEnumerable<IHtmlElement> Elements { get; }
        object Item(string fieldName);
        string Name { get; }
    }
}
