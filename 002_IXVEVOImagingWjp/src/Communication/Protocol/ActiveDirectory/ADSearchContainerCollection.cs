/*
 * Ordered collection of ADSearchContainer items that compares two collections by their contents
 * rather than by reference, so separately built but matching search setups are equal.
 */
using System;
using System.Collections.ObjectModel;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	/// <summary>
	/// Collection of ADSearchContainer objects.
	/// </summary>
	[Serializable]
    public class ADSearchContainerCollection : Collection<ADSearchContainer>
    {
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			ADSearchContainerCollection o = obj as ADSearchContainerCollection;
			if (o==null)
				return false;

			if (o.Count != this.Count)
				return false;

			// Containers are compared index by index, so the same containers in a different order
			// make the collections unequal.
			for (int i=0;i<this.Count;i++)
			{
				if (!o[i].Equals(this[i]))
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
