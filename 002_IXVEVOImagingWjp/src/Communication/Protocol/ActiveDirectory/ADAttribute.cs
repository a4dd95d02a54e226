using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// An attribute
    /// </summary> 
    [Serializable]
    public class ADAttribute
    {
        #region Locals

        /// <summary>
        /// Wildcard character
        /// </summary>
        public const String WILDCARD = "*";

        /// <summary>
        /// Type of the attribute
        /// </summary> 
        private ADAttributeType type = ADAttributeType.NotDefined;

        /// <summary>
        /// Value of the attribute
        /// </summary> 
        private String value = null;

        #endregion
        #region Properties


        /// <summary>
        /// Gets or sets attribute type
        /// </summary>                 
        public ADAttributeType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        /// <summary>
        /// Gets or sets attribute value
        /// </summary>
        public String Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type of the attribute </param>
        /// <param name="value">Value of the attribute</param>
        public ADAttribute(ADAttributeType type, String value)
        {
            this.type = type;

            //value cannot be null as that will crash things
            if (value == null)
            {
                // A null value is rejected at construction. Equals relies on this, since it calls
                // Equals on the other attribute's value without a null check.
                throw new ADException("Value cannot be null");
            }

            //If the value is empty, add wildcard so it can be found with ALL values, suppresses entry
            //from being removed from the ADS Path.
            if (String.IsNullOrEmpty(value))
            {
                // An empty value becomes the wildcard "*", which matches any value rather than
                // being dropped from the filter.
                value = WILDCARD;
            }
            this.value = value;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Emits a string representation of the ADAttribute
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return "\nAttribute: " + this.type.ToString() + "\t\tValue: " + this.value;
        }

        /// <summary>
        /// Determines if this instance is equal to another instance
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>True if the instances are equal, otherwise false</returns>
        public override bool Equals(object obj)
        {
            ADAttribute attribute = obj as ADAttribute;

            if (attribute == null)
            {
                return false;
            }

            // The value comparison is ordinal and case-sensitive.
            if (!attribute.value.Equals(this.value))
            {
                return false;
            }

            if (attribute.Type != this.type)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hasch</returns>
        public override int GetHashCode()
        {
            // The hash is by reference, so two equal attributes can hash differently. Hashed
            // collections will not treat them as equal keys.
            return base.GetHashCode();
        }

        #endregion
    }
}
