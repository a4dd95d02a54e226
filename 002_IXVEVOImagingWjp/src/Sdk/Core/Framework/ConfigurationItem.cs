using System;
using System.Xml;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region ConfigurationItem
	/// <summary>
	/// An abstract object used for persisting configuration data.
	/// </summary>
	/// <remarks>
	/// Inheritors must define how to serialize/deserialize the object to/from an XML element.
	/// </remarks>
    [Serializable]
    public abstract class ConfigurationItem
    {
        protected String nameProperty;
        protected String userIDProperty;

		/// <summary>
		/// Serialize the properties of this object to an XmlElement.
		/// </summary>
		/// <param name="doc">An XmlDocument object that the element will be attached to.</param>
		/// <returns>An XmlElement representing this object.</returns>
		public abstract XmlElement ToXmlElement(XmlDocument doc);

		/// <summary>
		/// Restores this object to its serialized state from an XmlElement.
		/// </summary>
		/// <param name="el">An XmlElement tree created earlier by ToXmlElement.</param>
		public abstract void FromXmlElement(XmlElement el);

		/// <summary>
		/// Default Constructor.
		/// </summary>
		protected ConfigurationItem()
		{
		}

        /// <summary>
        /// Constructor that sets the name and userid
        /// </summary>
        /// <param name="name"></param>
        /// <param name="userId"></param>
        protected ConfigurationItem(String name, String userId)
        {
            this.nameProperty = name;
            this.userIDProperty = userId;
        }

        /// <summary>
        /// Gets the type name of this configuration item
        /// </summary>
        public String TypeName
        {
            get
            {
                return this.GetType().ToString();
            }
        }

        /// <summary>
        /// Gets or sets the name for this configuration item.
        /// </summary>
        public String Name
        {
            get
            {
                return this.nameProperty;
            }
            set
            {
                this.nameProperty = value;
            }
        }

        /// <summary>
        /// Gets the key used by this configuration item for lookup:  [Name]::[UserID]
        /// </summary>
        public String Key
        {
            get
            {
                // Example: Name "Port" and UserID "bob" give "Port::bob"; with a null UserID the
                // key is "Port".
                return CreateKey(this.Name, this.UserID);
            }
        }

        /// <summary>
        /// Creates a key from an itemName and userID
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="itemUserId"></param>
        /// <returns></returns>
        public static string CreateKey(string itemName, string itemUserId)
        {
            // A null user gives the bare name, so a name that already holds "::" can clash with a
            // name-plus-user key.
            if (itemUserId == null)
                return itemName;
            return itemName + NAMEUSEDELIMETER + itemUserId;
        }

        /// <summary>
        /// Gets or sets a userid.  This userId is associated with the Name to build the key for this configuration item.
        /// </summary>
        /// <remarks>Not all users must use this field - it is for userid-specific configurations</remarks>
        public String UserID
        {
            get
            {
                return this.userIDProperty;
            }
            set
            {
                this.userIDProperty = value;
            }
        }

		const string PROPERTY_ELEMENT = "property";
		const string NAME_ATTRIBUTE = "name";
		const string TYPE_ELEMENT = "type";
        protected const string VALUE_ELEMENT = "value";
        const string USER_ATTRIBUTE = "user";
        const string NAMEUSEDELIMETER = "::";

        /// <summary>
        /// Serializes this configuration item to an XmlElement.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public XmlElement ToPropertyXmlElement(XmlDocument doc)
        {
			XmlElement propertyElement = doc.CreateElement(PROPERTY_ELEMENT);
			propertyElement.SetAttribute(NAME_ATTRIBUTE, this.Name);

            XmlElement typeElement = doc.CreateElement(TYPE_ELEMENT);
            typeElement.InnerText = this.TypeName;
            XmlElement valueElement = this.ToXmlElement(doc);
            // The user is written as an attribute on <value>, not on <property>.
            if (this.UserID != null)
                valueElement.SetAttribute(USER_ATTRIBUTE, this.UserID);
            
            propertyElement.AppendChild(typeElement);
			propertyElement.AppendChild(valueElement);
            return propertyElement;
        }

        /// <summary>
        /// Deserializes from an XmlElement and sets the properties of this configuration item.
        /// </summary>
        /// <param name="el"></param>
        public void FromPropertyXmlElement(XmlElement el)
        {
            this.Name = el.GetAttribute(NAME_ATTRIBUTE);
            // Searches direct children only. If several <value> elements are found, the last one sets
            // both the value and the UserID.
            foreach (XmlElement valueElement in el.SelectNodes(VALUE_ELEMENT))
            {
                this.FromXmlElement(valueElement);
                if (valueElement.HasAttribute(USER_ATTRIBUTE))
                {
                    this.UserID = valueElement.GetAttribute(USER_ATTRIBUTE);
                }
                else
                {
                    // A <value> with no user attribute clears any UserID set earlier.
                    this.UserID = null;
                }
            }
        }
    }
    #endregion
}
