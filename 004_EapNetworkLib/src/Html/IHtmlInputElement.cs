/*
 * Describes an input's name, settable value and checked state, and form inputs.
 */
using System.Collections.Generic;

namespace EapNetworkLib.Html
{
    public interface IHtmlInputElement
    {
        bool Checked { get; set; }
        IEnumerable<IHtmlElement> Form { get; }
        string Name { get; }
        string Value { get; set; }
    }
}
