using System;
using System.Xml;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// Implementation of <see cref="ConfigurationItem"/> with a single XmlElement property.
    /// </summary>
    [Serializable]
    public class ConfigurationItemElement : ConfigurationItem
    {
		/// <summary>
		/// Default Constructor
		/// </summary>
		public ConfigurationItemElement()
			: base()
		{
		}

        /// <summary>
        /// Get or sets an XmlElement.
        /// </summary>
        public XmlElement Element
        {
            get
            {
                return this.theElement;
            }
            set
            {
                this.theElement = value;
            }
        }

        /// <summary>
        /// Deserializes the <see cref="Element"/> attribute from an XmlElement.
        /// </summary>
        /// <param name="el"></param>
        public override void FromXmlElement(XmlElement el)
        {
            // Takes the first child node; a text or comment node there makes the cast throw.
            this.theElement = (XmlElement)el.FirstChild;
        }

        /// <summary>
        /// Serializes the <see cref="Element"/> attribute to an XmlElement.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override XmlElement ToXmlElement(XmlDocument doc)
        {
            XmlElement rtnVal = doc.CreateElement(VALUE_ELEMENT);
            // Imports a deep copy into the target document; a null Element throws here.
            rtnVal.AppendChild(doc.ImportNode(this.theElement, true));
            return rtnVal;
        }

		/// <summary>
		/// Not binary-serialized, so the element is null after deserialization.
		/// </summary>
		[NonSerialized]protected XmlElement theElement;
    }
}
