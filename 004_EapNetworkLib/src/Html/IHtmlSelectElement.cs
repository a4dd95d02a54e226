/*
 * Describes a select element by its name and option elements.
 */
using System.Collections.Generic;

namespace EapNetworkLib.Html
{
    public interface IHtmlSelectElement
    {
        string Name { get; }
        IEnumerable<IHtmlElement> Options { get; }
    }
}
