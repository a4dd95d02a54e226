/*
 * An ordered list of directory objects with order-sensitive equality and four duplicate checks.
 * ContainsAdsPath compares paths. ContainsObjectGuid compares the ObjectGUID attribute.
 * ContainsName compares the Name attribute, and ContainsNameUnqualified compares Name cut at its
 * first dot. All four compare lowercased text and return false for a null item. Add does not run
 * any of these checks, so duplicates get in unless a caller tests first.
 */
using System;
using System.Collections.ObjectModel;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	[Serializable]
    public class ADObjectCollection : Collection<ADObject>
    {
        public override bool Equals(object obj)
        {
            ADObjectCollection other = obj as ADObjectCollection;
            if (other == null)
                return false;
            if (Count != other.Count)
                return false;
            // Uses ADObject.Equals at each index, so equal contents in a different order do not
            // count as equal.
            for (int i = 0; i < Count; i++)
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

        /// <summary>
        /// Tests whether we already have included an entry with the same adsPath.
        /// </summary>
        public bool ContainsAdsPath(ADObject item)
        {
            if (item == null)
                return false;

            foreach (ADObject obj in this)
            {
                // Both paths are lowercased, so "CN=X" and "cn=x" count as the same entry.
                if (item.AdsPath.ToLower().Equals(obj.AdsPath.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the collection already contains an entry with the same objectguid
        /// </summary>
        public bool ContainsObjectGuid(ADObject item)
        {
            if (item == null)
                return false;

            ADAttribute attr1 = item.Attributes.GetAttribute(ADAttributeType.ObjectGUID);
            // An item with no GUID, or a null GUID value, is never reported as a duplicate, even
            // when other entries also lack one.
            if (attr1 == null || attr1.Value == null)
                return false;

            foreach (ADObject obj in this)
            {
                ADAttribute attr2 = obj.Attributes.GetAttribute(ADAttributeType.ObjectGUID);
                // Entries without a usable GUID are skipped, not treated as matches.
                if (attr2 != null && attr2.Value != null &&
                         attr1.Value.ToLower().Equals(attr2.Value.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the collection already contains the same name.
        /// </summary>
        public bool ContainsName(ADObject item)
        {
            if (item == null)
                return false;

            ADAttribute attr1 = item.Attributes.GetAttribute(ADAttributeType.Name);
            // As with the GUID check, an item without a name never matches.
            if (attr1 == null || attr1.Value == null)
                return false;

            foreach (ADObject obj in this)
            {
                ADAttribute attr2 = obj.Attributes.GetAttribute(ADAttributeType.Name);
                if (attr2 != null && attr2.Value != null &&
                         attr1.Value.ToLower().Equals(attr2.Value.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the collection already contains the same name, ignoring everything after the first dot.
        /// </summary>
        public bool ContainsNameUnqualified(ADObject item)
        {
            if (item == null)
                return false;

            ADAttribute attr1 = item.Attributes.GetAttribute(ADAttributeType.Name);
            if (attr1 == null || attr1.Value == null)
                return false;

            // The item's name is reduced first, for example "HOST1.sub.dom" becomes "HOST1". It is
            // then compared, ignoring case, with each entry's name reduced the same way.
            String attr1Domain = null;
            try
            {
                attr1Domain = GetUnqualifiedDomain(attr1.Value);
            }
            catch (FormatException)
            {
                // A FormatException from the helper is treated as no match for the item.
                return false;
            }

            if (attr1Domain == null)
                return false;

            foreach (ADObject obj in this)
            {
                ADAttribute attr2 = obj.Attributes.GetAttribute(ADAttributeType.Name);
                if (attr2 != null && attr2.Value != null)
                {
                    String attr2Domain = null;
                    try
                    {
                        attr2Domain = GetUnqualifiedDomain(attr2.Value);
                    }
                    catch (FormatException)
                    {
                        // An entry whose name cannot be reduced is skipped, and the search
                        // continues.
                        continue;
                    }
                    
                    if (attr2Domain != null && attr2Domain.ToLower().Equals(attr1Domain.ToLower()))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws FormatException for null and otherwise returns the text before the first dot.
        /// "a.b.c" gives "a", and "abc" is returned unchanged.
        /// </summary>
        private String GetUnqualifiedDomain(String domain)
        {
            if (domain == null)
                throw new FormatException("Domain cannot be null");

            int index = domain.IndexOf(".");
            // The test is index > 0, not >= 0. A leading dot therefore keeps the whole string, so
            // ".abc" stays ".abc" instead of becoming empty.
            if (index > 0)
            {
                domain = domain.Substring(0, index);
            }
            return domain;
        }
    }
}
