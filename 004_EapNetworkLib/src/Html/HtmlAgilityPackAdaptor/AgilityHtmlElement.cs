/*
 * Wraps one HtmlAgilityPack node as an IHtmlElement and reads and writes attributes the way a form
 * field behaves. A select element reports its selected option as its value and takes a new value
 * by moving the selected attribute between its options. Other elements read and write their
 * attributes directly. The casting properties return input or select wrappers only when the tag
 * name matches.
 */
using System;
using System.Web;
using EapNetworkLib;
using HtmlAgilityPack;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    public class AgilityHtmlElement : IHtmlElement
    {
        private readonly HtmlNode htmlElement;

        public AgilityHtmlElement(HtmlNode htmlElement)
        {
            this.htmlElement = htmlElement;
        }

        public IHtmlInputElement AsHtmlInputElement
        {
            get
            {
                // The name comparison ignores case; for any other tag the result is null rather
                // than a wrapper.
                if (htmlElement.Name.Equals("INPUT", StringComparison.OrdinalIgnoreCase))
                {
                    return new AgilityHtmlInputElement(htmlElement);
                }

                return null;
            }
        }

        public IHtmlSelectElement AsSelectElement
        {
            get
            {
                if (htmlElement.Name.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
                {
                    return new AgilityHtmlSelectElement(htmlElement);
                }

                return null;
            }
        }

        public string InnerHtml
        {
            get { return htmlElement?.InnerHtml; }
        }

        /// <summary>
        /// OriginalName keeps the tag's casing as written in the source, unlike the Name checks
        /// used elsewhere in this class.
        /// </summary>
        public string TagName => htmlElement?.OriginalName;

        public object GetAttribute(string attributeName)
        {
            string attributeValue = null;

            // For a select, only name, id, type and value are answered; any other attribute name
            // returns null.
            if (htmlElement.Name.Equals("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                if (attributeName.Equals("name", StringComparison.OrdinalIgnoreCase))
                {
                    attributeValue = htmlElement.GetAttributeValue("name", null);
                }
                else if (attributeName.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    attributeValue = htmlElement.GetAttributeValue("id", null);
                }
                else if (attributeName.Equals("type", StringComparison.OrdinalIgnoreCase))
                {
                    // Always reports a single-choice select, whatever the element's own attributes
                    // say.
                    attributeValue = "select-one";
                }
                else if (attributeName.Equals("value", StringComparison.OrdinalIgnoreCase))
                {
                    // The break below leaves only the attribute loop, so the scan continues
                    // through all options and the last option marked selected wins. With options a
                    // and b both selected the result is b's value; with none selected it is null.
                    foreach (var option in htmlElement.Descendants())
                    {
                        if (option.Name.Equals("option", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var o in option.Attributes)
                            {
                                if (o.Name.Equals("selected", StringComparison.OrdinalIgnoreCase))
                                {
                                    attributeValue = option.GetAttributeValue("value", null);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Attribute names match ignoring case; if no attribute matches, the value stays
                // null.
                foreach (var att in htmlElement?.Attributes)
                {
                    if (att.Name.Equals(attributeName, StringComparison.OrdinalIgnoreCase))
                    {
                        attributeValue = htmlElement.GetAttributeValue(attributeName, null);
                        break;
                    }
                }
            }

            // Values are HTML-decoded, so entities such as &amp;amp; come back as plain
            // characters; null stays null.
            return HttpUtility.HtmlDecode(attributeValue);
        }

        /// <summary>
        /// On a select, the name argument is ignored and value chooses which option to select. On
        /// any other element, the named attribute is updated if present or added if not.
        /// </summary>
        public void SetAttribute(string name, object value)
        {
            
                if (htmlElement.Name.Equals("SELECT",StringComparison.OrdinalIgnoreCase))
                {
                    // Clearing every selected attribute first leaves at most one option selected
                    // afterwards, and none if no option matches.
                    foreach (var option in htmlElement.Descendants())
                    {
                        if (option.Name.Equals("option", StringComparison.OrdinalIgnoreCase) &&
                            option.Attributes.Contains("selected"))
                        {
                            option.Attributes.Remove("selected");
                        }
                    }

                    foreach (var option in htmlElement.Descendants())
                    {
                        if (option.Name.Equals("option", StringComparison.OrdinalIgnoreCase))
                        {
                            foreach (var o in option.Attributes)
                            {
                                // Every attribute of an option is compared, not only value, and
                                // case is ignored, so "us" selects an option written value="US".
                                // Returning straight after Add means the attribute list is never
                                // enumerated after it changes.
                                if (o.Value.Equals(value?.ToString(), StringComparison.OrdinalIgnoreCase))
                                {
                                    option.Attributes.Add("selected", "selected");
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var att in htmlElement?.Attributes)
                    {
                        if (att.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            // An existing attribute is overwritten, and a null value is stored as
                            // an empty string.
                            htmlElement.SetAttributeValue(name, value?.ToString() ?? string.Empty);
                            return;
                        }
                    }

                    // Reached only when no existing attribute matched; here a null value is passed
                    // on as null rather than as an empty string.
                    htmlElement?.Attributes?.Add(name, value?.ToString());
                }
            
        }
    }
}
