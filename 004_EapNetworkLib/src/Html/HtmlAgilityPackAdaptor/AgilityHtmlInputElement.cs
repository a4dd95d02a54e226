/*
 * Wraps one HtmlAgilityPack node as an input element, so reading and writing Checked and Value act
 * directly on that node's attributes in the parsed document. Form looks outward from the node to
 * the inputs of its enclosing forms.
 */
using System;
using System.Collections.Generic;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlInputElement : IHtmlInputElement
    {
        private readonly HtmlAgilityPack.HtmlNode htmlInputElement;

        public AgilityHtmlInputElement(HtmlAgilityPack.HtmlNode htmlInputElement)
        {
            this.htmlInputElement = htmlInputElement;
        }

        /// <summary>
        /// The input counts as checked when a checked attribute of any case is present, whatever
        /// its value. Setting true adds checked="checked" and setting false removes it.
        /// </summary>
        public bool Checked
        {
            get
            {
                var attributes = htmlInputElement?.Attributes;
                if (attributes == null)
                    return false;

                foreach (var attribute in htmlInputElement?.Attributes)
                {
                    if (attribute.Name.Equals("checked", StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
            set
            {
                if (value)
                    htmlInputElement?.Attributes?.Add("checked", "checked");
                else htmlInputElement?.Attributes?.Remove("checked");

            }
        }

        /// <summary>
        /// Builds a new list of wrappers for every input descendant of each form ancestor, so an
        /// element outside any form gives an empty list.
        /// </summary>
        public IEnumerable<IHtmlElement> Form
        {
            get
            {
                var inputCapture = new List<IHtmlElement>();
                foreach (var forms in htmlInputElement.Ancestors("form"))
                {
                    foreach (var submitDetail in forms.Descendants("input"))
                    {
                        inputCapture.Add(new AgilityHtmlElement(submitDetail));
                    }
                }
                return inputCapture;
            }
        }

        public string Name
        {
            get
            {
                return htmlInputElement?.GetAttributeValue("name", null);
            }
        }

        /// <summary>
        /// Reads null when there is no value attribute.
        /// </summary>
        public string Value
        {
            get
            {
                return htmlInputElement?.GetAttributeValue("value", null);
            }
            set
            {
                htmlInputElement?.SetAttributeValue("value", value);
            }
        }

    }
}
