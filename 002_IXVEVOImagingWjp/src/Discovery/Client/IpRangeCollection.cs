/*
 * Ordered collection of IpRange with value equality: two collections are equal when they hold the
 * same number of ranges and every pair at the same index matches. Any object that is not an
 * IpRangeCollection is unequal.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Permissions;

namespace IXVEVO.Imaging.Wjp.Discovery.Client
{
    [Serializable]
    public class IpRangeCollection : System.Collections.ObjectModel.Collection<IpRange>
    {

        public override bool Equals(object obj)
        {
            bool eq = true;

            IpRangeCollection other = obj as IpRangeCollection;

            if (other == null)
            {
                return false;
            }
            else
            {
                if (this.Count != other.Count)
                {
                    return false;
                }

                for (int i = 0; i < this.Count; i++)
                {
                    // Resolves to IpRange.Equals(IpRange), which enumerates both ranges, so
                    // comparing collections also moves each range's enumeration position.
                    if (!this[i].Equals(other[i]))
                    {
                        eq = false;
                        break;
                    }
                }
            }

            return eq;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
