/*
 * Holds one node of a tree of collected values: a string Value, named string attributes and named
 * child elements. Each of the two tables is a synchronized Hashtable created on first write.
 */
using System.Collections;

namespace MPSBilling
{
	public class TrackedInfo : IAssetInfo
	{
		public virtual string Value
		{
			get { return _value; }
			set { this._value = value; }
			
		}
		
		protected internal string _value;
		protected internal Hashtable _attributes;
		protected internal Hashtable _elements;
		
		public TrackedInfo()
		{
		}
		
		/// <summary>
		/// Returns null when no attribute has been set yet or the key is absent.
		/// </summary>
		public virtual string getAttribute(string key)
		{
			if (_attributes == null)
				return null;
			return (string) _attributes[(object)key];
		}
		
		public virtual void  setAttribute(string key, string value_Renamed)
		{
			createAttributesTableIfNeeded();
			_attributes[(object)key] = value_Renamed;
		}
		
		public virtual TrackedInfo getElement(string key)
		{
			if (_elements == null)
			{
				return null;
			}
			return (TrackedInfo) _elements[(object)key];
		}
		
		/// <summary>
		/// Replaces any element already stored under the key. getElement casts the value back to
		/// TrackedInfo, so a value of another type stored here fails when read.
		/// </summary>
		public virtual void  setElement(string key, object value_Renamed)
		{
			createElementsTableIfNeeded();
			_elements[(object)key] = value_Renamed;
		}
		
		/* Allocate Attributes table if used for the first time */
		private void  createAttributesTableIfNeeded()
		{
			if (_attributes == null)
			{
				_attributes = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
			}
		}
		
		/* Allocate Elements table if used for the first time */
		private void  createElementsTableIfNeeded()
		{
			if (_elements == null)
			{
				_elements = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
			}
		}
	}
}
