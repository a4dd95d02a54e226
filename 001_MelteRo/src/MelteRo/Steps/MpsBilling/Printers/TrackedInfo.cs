using Newtonsoft.Json;
using System.Collections;


namespace MelteRo.Steps.MpsBilling.Printers
{
	/// <summary>
	/// Tracked info for each one of the billing items
	/// </summary>
    public class TrackedInfo : IAssetInfo
	{
        protected internal string _value;

                /// the table is created on-demand
                // so some of them may be null 
                protected internal Hashtable _attributes = null;
                // the hierarchy of info, it contains the child elements value
        protected internal Hashtable _elements = null;

        public virtual string Value
        {
            set { _value = value; }
            get { return _value; }
        }

                // /////////////////////////////////////////////////////////////////////////
                // Attributes
                // /////////////////////////////////////////////////////////////////////////
                /// <summary>
                /// returns the requested attribute's value if any
                /// returns null if there's no such an attribute with the given name   
                /// </summary>
                /// <param name="key"></param>
                /// <returns></returns>
                public virtual string getAttribute(string key)
        {
                        // Before the first setAttribute no table exists, so any key returns null.
                        // Once the table exists, a null key throws ArgumentNullException.
                        string retVal = (_attributes != null) ? (string)_attributes[key] : null;
            return retVal;
        }

                /// <summary>
                /// append an attribute with its value if not there (or override its value is attribute already exists)     
                /// </summary>
                /// <param name="key"></param>
                /// <param name="value"></param> 
                public virtual void setAttribute(string key, string value)
        {
                        // The table must exist before the indexer assignment below, which would
                        // otherwise throw NullReferenceException.
                        createAttributesTableIfNeeded();
                        _attributes[key] = value;
        }

                /// <summary>
                /// create the hashtable on demand
                /// </summary>
                private void createAttributesTableIfNeeded()
        {
                        if (_attributes == null)
                        {
                                // Hashtable.Synchronized wraps every write in a lock on the table,
                                // so concurrent setAttribute calls don't corrupt it.
                                _attributes = Hashtable.Synchronized(new Hashtable());
                        }
        }

        public virtual TrackedInfo getElement(string key)
        {
                        // Hashtable's indexer returns null for a missing key, so absent and
                        // never-set both give null. The cast throws InvalidCastException if
                        // setElement stored a value that is not a TrackedInfo.
                        TrackedInfo retVal = (_elements != null) ? (TrackedInfo)_elements[key] : null;
            return retVal;
        }

        /// <summary>
        /// The value is typed as object, but getElement casts it back, so only TrackedInfo or null
        /// should be stored here. An existing key is overwritten.
        /// </summary>
        public virtual void setElement(string key, object value)
        {
                        createElementsTableIfNeeded();
                        _elements[key] = value;
        }

        private void createElementsTableIfNeeded()
        {
                        if (_elements == null)
                        {
                                _elements = Hashtable.Synchronized(new Hashtable());
                        }
        }
    }
}
