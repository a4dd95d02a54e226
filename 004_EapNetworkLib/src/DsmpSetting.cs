namespace EapNetworkLib
{    
    /// <summary>
    /// Notifies the client that a setting verification failed.
    /// </summary>
    [System.Serializable]
    public class DsmpSettingVerifyException : EapSettingVerifyException
    {
        /// <summary>
        /// Initializes a new instance of the DsmpSettingVerifyException class.
        /// </summary>
        /// <param name="message">Specifies the exception message to return.</param>
        /// <param name="settings">Specifies the settings that caused the exception to be thrown.</param>
        public DsmpSettingVerifyException(string message, System.Collections.Generic.List<Setting> settings)
            : base(message, settings)
        {    
        }
    }

    /// <summary>
    /// Stores a Dsmp setting and status.
    /// </summary>
    public class DsmpSetting : Setting
    {
        private string element;

        private string attribute;

        private string domainNameHint;

        /// <summary>
        /// Defaults to 0 unless set.
        /// </summary>
        private int indexHint;

        /// <summary>
        /// Initializes a new instance of the DsmpSetting class.
        /// </summary>
        /// <param name="element">Holds the type of the DSM element.</param>
        /// <param name="atribute">Holds the attribute of the DSM element.</param>
        public DsmpSetting(string element, string atribute)
        {
            // Routed through the properties; neither part is checked for null.
            this.Element = element;
            this.Attribute = atribute;
        }

        /// <summary>
        /// Initializes a new instance of the DsmpSetting class.
        /// </summary>
        /// <param name="element">Holds the type of the DSM element.</param>
        /// <param name="attribute">Holds the attribute of the DSM element.</param>
        /// <param name="value">Holds the value of the DSM element's attribute.</param>
        public DsmpSetting(string element, string attribute, string value)
            : this(element, attribute)
        {
            // Chaining to the two-argument constructor sets Element and Attribute before Value.
            this.Value = value;
        }

        /// <summary>
        /// Gets the unique Id of the dsm setting.
        /// </summary>
        public string Id
        {
            // The Id joins the two parts with a dot, so "a.b" + "c" and "a" + "b.c" give the same
            // Id; a null part gives an empty segment.
            get { return this.element + "." + this.attribute; }
        }

        /// <summary>
        /// Gets or sets the type of the DSM element.
        /// </summary>
        public string Element
        {
            get { return this.element; }
            set { this.element = value; }
        }

        /// <summary>
        /// Gets or sets the attribute of the DSM element.
        /// </summary>
        public string Attribute
        {
            get { return this.attribute; }
            set { this.attribute = value; }
        }

        /// <summary>
        /// Gets or sets the attribute used to help find the domain name.
        /// </summary>
        public string DomainNameHint
        {
            get { return this.domainNameHint; }
            set { this.domainNameHint = value; }
        }

        /// <summary>
        /// Gets or sets the index to use when resolving a collection.
        /// </summary>
        public int DomainIndexHint
        {
            get { return this.indexHint; }
            set { this.indexHint = value; }
        }
    }
}
