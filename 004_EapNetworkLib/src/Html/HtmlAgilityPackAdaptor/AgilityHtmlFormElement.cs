using System;
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib.Html.HtmlAgilityPackAdaptor
{
    /// <summary>
    /// Wraps an HtmlAgilityPack form node. Every member tolerates a null node except Item, which
    /// reads the node's descendants directly.
    /// </summary>
    public class AgilityHtmlFormElement : IHtmlFormElement
    {
        private readonly HtmlAgilityPack.HtmlNode htmlFormElement;

        public AgilityHtmlFormElement(HtmlAgilityPack.HtmlNode htmlFormElement)
        {
            this.htmlFormElement = htmlFormElement;
        }

        public string Action
        {
            get
            {
                // The first attribute named "action" in any case is used, and "&amp;" is turned
                // back into "&" so the URL can be requested as written. A form with no action
                // attribute gives null.
                return htmlFormElement?.Attributes?.FirstOrDefault(attribute => attribute.Name.Equals("action", StringComparison.OrdinalIgnoreCase))?.Value?.Replace("&amp;", "&");
            }
        }

        public IEnumerable<IHtmlElement> Elements
        {
            get
            {
                // The query is deferred, so each enumeration walks the node's descendants again
                // and yields new wrappers.
                return htmlFormElement?.Descendants().Select(ele => new AgilityHtmlElement(ele));
            }
        }

        public string Name
        {
            get
            {
                return htmlFormElement?.GetAttributeValue("name", null);
            }
        }

        /// <summary>
        /// Matches the field by id or name (attribute names in any case, value case-sensitive) and
        /// returns the matching element's node. It returns null when nothing matches.
        /// </summary>
        public object Item(string fieldName)
        {
            foreach (var element in htmlFormElement.Descendants())
            {
                foreach (var attribute in element.Attributes)
                {
                    if (attribute.Name.Equals("id", StringComparison.OrdinalIgnoreCase) ||
                        attribute.Name.Equals("name", StringComparison.OrdinalIgnoreCase))
                    {
                        if (attribute.Value.Equals(fieldName))
                        {
                            return element;
                        }
                    }
                }
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type match is required, so a subclass never equals this class.
            return obj.GetType() == GetType() && Equals((AgilityHtmlFormElement)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 11;
                // Hashes the same two values that Equals compares, so equal forms always share a
                // hash code.
                hashCode = hashCode * 397 ^ (Action != null ? Action.GetHashCode() : 0);
                hashCode = hashCode * 397 ^ (htmlFormElement?.Id != null ? htmlFormElement.Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(AgilityHtmlFormElement other)
        {
            return other != null && string.Equals(Action, other.Action) && htmlFormElement?.Id == other.htmlFormElement?.Id;
        }
    }
}
