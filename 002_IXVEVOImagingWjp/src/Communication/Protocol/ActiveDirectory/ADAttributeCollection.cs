/*
 * Holds a directory object's attributes as an ordered list and finds them by type with a linear
 * scan. SetAttribute either overwrites the value of the first attribute with a matching type or
 * appends the new one. Equals compares two collections element by element, in order.
 */
using System;
using System.Collections.ObjectModel;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	[Serializable]
	public class ADAttributeCollection : Collection<ADAttribute>
	{
		public ADAttribute GetAttribute(ADAttributeType type)
		{
			lock (this)
			{
				foreach (ADAttribute attr in this)
				{
					// Returns the first match. If two attributes of one type were added with Add,
					// the later one is never returned here.
					if (attr.Type == type)
                        return attr;
                }
 			}
			return null;
		}

        public void SetAttribute(ADAttribute attr)
        {
            ADAttribute existingAttr = GetAttribute(attr.Type);
            if (existingAttr != null)
            {
                // Only the value is copied into the existing attribute. The passed object is not
                // stored, so later changes to it do not reach the collection.
                existingAttr.Value = attr.Value;
            }
            else
            {
                this.Add(attr);
            }
        }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			ADAttributeCollection other = obj as ADAttributeCollection;
			if (other == null)
				return false;
            if (other.Count != this.Count)
                return false;
            // The comparison is positional, so the same attributes in a different order are not
            // equal.
            for(int i=0; i<this.Count; i++)
            {
                if (!this[i].Equals(other[i]))
                    return false;
            }
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}


	}
}
