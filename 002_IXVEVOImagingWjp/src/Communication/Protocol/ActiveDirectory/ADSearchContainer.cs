using System;
using System.DirectoryServices;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	/// <summary>
	/// Summary description for ADSearchContainer.
	/// </summary>
	[Serializable]
    public class ADSearchContainer
    {
        private ADSearchFilter sf;
        public ADSearchFilter SearchFilter
        {
            get { return sf; }
            set { sf = value; }
        }

        private ADClassType classType;
        public ADClassType ClassType
        {
            get { return classType; }
            set { classType = value; }
        }

        /// <summary>
        /// Defaults to Subtree, but the constructor always overwrites it with the scope passed in.
        /// </summary>
        private SearchScope scope = SearchScope.Subtree;
        public SearchScope Scope
        {
            get { return scope; }
            set { scope = value; }
        }

		
        /// <summary>
        /// Creates an ADSearchContainer
        /// </summary>
        /// <param name="sf">Search Filter has the search tree</param>
        /// <param name="classType">ClassType specifies the type of Active Directory class to search for</param>
        /// <param name="scope">Scope of the search ie. just 1 level or all levels</param>
		public ADSearchContainer(ADSearchFilter sf, ADClassType classType, SearchScope scope)          
        {
            // A null filter is rejected here because Equals dereferences SearchFilter without a
            // null check.
            if (sf == null)
            {
                throw new ADException("Search Filter cannot be null");
            }
            this.sf = sf;
            this.classType = classType;
            this.scope = scope;
		}

		/// <summary>
		/// Two containers are equal when class type, scope and filter all match.
		/// </summary>
		public override bool Equals(object obj)
		{
			ADSearchContainer o = obj as ADSearchContainer;
			if (o == null)
				return false;
			if (o.ClassType != this.ClassType)
				return false;

			if (o.Scope != this.Scope)
				return false;

			if (!o.SearchFilter.Equals(this.SearchFilter))
				return false;

			return true;
		}
		
        /// <summary>
        /// Returns the reference-based hash, so containers that are Equals can still hash
        /// differently; don't rely on them as dictionary or set keys by value.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
