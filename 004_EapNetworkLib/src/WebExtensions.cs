namespace EapNetworkLib
{
    using Html;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Provides extensions for HtmlElements so we can get and set values on web pages.
    /// </summary>
    public static class WebExtensions
    {
        /// <summary>
        /// Sets the value.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        public static void SetValue(this IHtmlElement element, string value)
        {
            var name = (string)element.GetAttribute("name");
            var type = (string)element.GetAttribute("type");

            if (type != null)
            {
                //// If this is a checkbox and the caller does not specify a valid bool string, set it to checked

                if (type.Equals("checkbox"))
                {
                    var checkbox = element.AsHtmlInputElement;
                    bool newValue;

                    // Any text that is not "true" or "false" (case-insensitive), including null,
                    // checks the box, yet the raw text is still written to the value attribute.
                    if (!bool.TryParse(value, out newValue))
                    {
                        newValue = true;
                    }

                    checkbox.Checked = newValue;
                    element.SetAttribute("value", value);
                    return;
                }

                if (type.Equals("radio"))
                {
                    //// If this is a radio button, we have to set the checked field of all the other radios
                    //// with the same name to false, since only one radio button in the group can be selected.
                    //// Do it this way because we can't search the parent element for a child radio control, since
                    //// there isn't a radio tag.

                    var radio = element.AsHtmlInputElement;

                    if (name != null)
                    {
                        // Every form element is treated as an input; each element with the same
                        // name is checked or unchecked depending on whether its value equals the
                        // given value.
                        foreach (IHtmlElement siblingElement in radio.Form)
                        {
                            var siblingInputElement = siblingElement.AsHtmlInputElement;

                            if (!name.Equals(siblingInputElement.Name))
                            {
                                continue;
                            }

                            // value must not be null here, or Equals throws.
                            if (value.Equals(siblingInputElement.Value))
                            {
                                siblingInputElement.Value = value;
                                siblingInputElement.Checked = true;
                            }
                            else
                            {
                                siblingInputElement.Checked = false;
                            }
                        }

                        return;
                    }
                }
            }

            // default case
            element.SetAttribute("value", value);
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>String.</returns>
        internal static string GetValue(this IHtmlElement element)
        {
            var type = (string)element.GetAttribute("type");

            if (type != null)
            {
                if (type.Equals("checkbox"))
                {
                    // A checkbox returns "True" or "False", the .NET bool text, rather than its
                    // value attribute.
                    return element.AsHtmlInputElement.Checked.ToString();
                }

                if (type.Equals("radio"))
                {
                    var name = (string)element.GetAttribute("name");
                    var radioControl = element.AsHtmlInputElement;
                    if (name != null)
                    {
                        foreach (IHtmlElement siblingElement in radioControl.Form)
                        {
                            var siblingInputElement = siblingElement.AsHtmlInputElement;
                            // Returns the value of the first checked radio in the group; if none
                            // is checked, the element's own value attribute is returned.
                            if (name.Equals(siblingInputElement.Name) && siblingInputElement.Checked)
                            {
                                return (string)siblingElement.GetAttribute("value");
                            }
                        }
                    }
                }
            }

            return (string)element.GetAttribute("value");
        }

        /// <summary>
        /// Gets the value by tag.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="isFormField">if set to <c>true</c> [is form field].</param>
        /// <returns>The inner html value of that tag.</returns>
        public static string GetValueByTag(this IHtmlDocument document, string tag, bool isFormField)
        {
            IHtmlElement htmlElement;
            string retVal = null;

            if (isFormField)
            {
                htmlElement = document.GetElementById(tag);
                if (htmlElement != null)
                {
                    retVal = htmlElement.GetValue();
                }
                else
                {
                    // Missing form fields throw, while a missing plain tag list below returns
                    // null.
                    throw new WebSettingException(string.Format("Form field with id '{0}' not found in document '{1}'", tag, document.Title));
                }
            }
            else
            {
                var htmlElements = document.GetElementsByTagName(tag);
                if (htmlElements != null)
                {
                    // Only the first matching tag is read, and its inner HTML is returned rather
                    // than text.
                    htmlElement = htmlElements.First;
                    if (htmlElement != null)
                    {
                        retVal = htmlElement.InnerHtml;
                    }
                    else
                    {
                        throw new WebSettingException(string.Format("Tag with id '{0}' not found in document '{1}'", tag, document.Url));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets a list of options from the selectlist with the specified tag.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="tag">The tag with which we need xpath details.</param>
        /// <returns>The list of option values.</returns>
        public static string GetSelectOptionListByTag(this IHtmlDocument document, string tag)
        {
            string retVal = null;
            var selectElement = document.GetElementById(tag)?.AsSelectElement;

            if (selectElement != null)
            {
                List<string> options = new List<string>();
                foreach (IHtmlElement option in selectElement.Options)
                {
                    options.Add((string)option.GetAttribute("value"));
                }

                // Option values are joined with "|", e.g. "a|b|c"; an option value containing "|"
                // cannot be told apart. A missing select returns null.
                retVal = string.Join("|", options.ToArray());
            }

            return retVal;
        }

        /// <summary>
        /// Gets the <see cref="IHtmlFormElement"/> that contains the specified field.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="field">The field.</param>
        /// <returns><see cref="IHtmlFormElement"/> containing the <paramref name="field"/>, or null if no form contains it.</returns>
        public static IHtmlFormElement GetFormByFieldName(this IHtmlDocument document, string field)
        {
            IHtmlFormElement formWithField = null;
            foreach (IHtmlFormElement form in document.Forms)
            {
                // The first form that has the field wins; null if no form has it.
                if (form.Item(field) != null)
                {
                    formWithField = form;
                    break;
                }
            }

            return formWithField;
        }
    }
}
