using System;
using System.Xml;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	/// <summary>
	/// Implementation of <see cref="ConfigurationItem"/> with a single string property.
	/// </summary>
    [Serializable]
    public class ConfigurationItemString : ConfigurationItem
    {
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ConfigurationItemString() : base() {}

        /// <summary>
        /// Constructor:  Sets userid and name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="userId"></param>
        public ConfigurationItemString(String name, String userId) :
            base(name, userId) {}

        /// <summary>
        /// Gets or sets a string.
        /// </summary>
        public String StringValue
        {
            get
            {
                return this.stringContent;
            }
            set
            {
                this.stringContent = value;
            }
        }
        /// <summary>
        /// Deserializes the <see cref="StringValue"/> attribute from an xml element.
        /// </summary>
        /// <param name="el"></param>
        public override void FromXmlElement(XmlElement el)
        {
            // InnerText joins all descendant text; markup inside <value> is lost.
            this.stringContent = el.InnerText;
        }
        /// <summary>
        /// Serializes the <see cref="StringValue"/> property to an xml element.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            XmlElement rtnVal = doc.CreateElement(VALUE_ELEMENT);
            // Setting InnerText escapes markup, so the value round-trips as plain text.
            rtnVal.InnerText = this.stringContent;
            return rtnVal;
        }

        protected String stringContent;
    }
}
