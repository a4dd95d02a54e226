using System;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	/// <summary>
	/// ADSearchFilter contains search query of the active directory.
	/// Use MemberOf to access members of nested groups
	/// </summary>
	[Serializable]
    public class ADSearchFilter
    {
        private string searchRoot;

        private bool isLocal;
        private bool memberOf;
        private int sizeLimit;
        /// <summary>
        /// Default page size for paged directory searches.
        /// </summary>
        public const int DEFAULT_PAGE_SIZE = 1000;
        private int pageSize = DEFAULT_PAGE_SIZE;
        private bool includeOneWayTrusts;

        // Operational Properties...

        /// <summary>
        /// For future Use
        /// </summary>
        public bool MemberOf
        {
            get { return memberOf; }
            set { memberOf = value; }
        }

        //public property definitions
        /// <summary>
        /// for future use
        /// </summary>
        public int SizeLimit
        {
            get { return sizeLimit; }
            set { sizeLimit = value; }
        }

        /// <summary>
        /// page size for paged search
        /// </summary>        
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }
        

        /// <summary>
        /// when true the search looks outside of the domain also
        /// </summary>
        public bool IncludeOneWayTrusts
        {
            get { return includeOneWayTrusts; }
            set { includeOneWayTrusts = value; }
        }

        // PropertyDefinitions

        /// <summary>
        /// When true Active Directory access methods are disabled
        /// </summary>
        public bool IsLocal
        {
            get { return isLocal; }
            set { isLocal = value; }
        }

        /// <summary>
        /// editable search tree root
        /// </summary>
        public string SearchRoot
        {
            get { return searchRoot; }
            set { searchRoot = value; }
        }

        
        /// <summary>
        /// gets/sets the property definition information
        /// </summary>
        private ADAttributeCollection attributes = new ADAttributeCollection();
        public ADAttributeCollection Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

		
        // End PropertyDefinitions
        /// <summary>
        /// Constructor
        /// </summary>
        public ADSearchFilter() :this(null)
		{


		}

        /// <summary>
        /// Construct a new search filter.
        /// </summary>
        /// <param name="searchRoot">The root of the search tree.</param>
		public ADSearchFilter(string searchRoot)
		{
            this.searchRoot = searchRoot;
        }

        /// <summary>
        /// Prepare the LDAP filter string out of the LDAP attribtues in the property "Attributes".
        /// </summary>
        /// <returns>LDAP Search filter string</returns>
		public string GetLdapFilterString()
		{
			// Stays null while there are no attributes, so an empty collection yields a null
			// filter rather than an empty string.
			StringBuilder sbRtn = null;
			foreach (ADAttribute ldap in this.attributes)
			{
				if (sbRtn == null)
				{
					sbRtn = new StringBuilder();
				}
				// Each attribute type appends at most one term. Values are appended verbatim, so
				// any LDAP special characters must already be escaped by the caller.
				if (ldap.Type == ADAttributeType.Description)
				{
					sbRtn.Append("(description=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}

				if (ldap.Type == ADAttributeType.Location)
				{
					sbRtn.Append("(location=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}
				if (ldap.Type == ADAttributeType.Name)
				{
					sbRtn.Append("(name=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}

                if (ldap.Type == ADAttributeType.SAMAccountName)
                {
                    sbRtn.Append("(sAMAccountName=");
                    sbRtn.Append(ldap.Value);
                    sbRtn.Append(")");
                }

				if (ldap.Type == ADAttributeType.Sid)
				{
					sbRtn.Append("(objectsid=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}

				if (ldap.Type == ADAttributeType.UserAccountControlDisabled)
				{
					// Bitwise-AND matching rule on userAccountControl; the term excludes entries
					// with bit value 2 set, and it ignores ldap.Value.
					sbRtn.Append("(!(userAccountControl:1.2.840.113556.1.4.803:=2))");
				}

				if (ldap.Type == ADAttributeType.OperatingSystem)
				{
					sbRtn.Append("(operatingSystem=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}

				if (ldap.Type == ADAttributeType.OperatingSystemVersion)
				{
					sbRtn.Append("(operatingSystemVersion=");
					sbRtn.Append(ldap.Value);
					sbRtn.Append(")");
				}
			}

			// With two or more attributes the terms are OR-ed, e.g. "(name=a)(location=b)" becomes
			// "(|(name=a)(location=b))". A single term is left unwrapped.
			if (sbRtn != null && this.attributes.Count > 1)
			{
				// Count counts all attributes, so an attribute type that appends nothing still
				// counts toward the wrapping.
				sbRtn.Insert(0,"(|",1);
				sbRtn.Append(")");
			}

			if (sbRtn != null)
				return sbRtn.ToString();

			return null;
		}

		/// <summary>
		/// Value equality over attributes, flags, limits and search root; the search root is
		/// compared case-sensitively.
		/// </summary>
		public override bool Equals(object obj)
		{
			ADSearchFilter o = obj as ADSearchFilter;
			if (o == null)
				return false;

			if (o.Attributes != null)
			{
				if (this.Attributes == null)
					return false;
				if (!this.Attributes.Equals(o.attributes))
					return false;
			}
			else if (this.Attributes != null)
				return false;

			if (o.IsLocal != this.isLocal)
				return false;
			if (o.MemberOf != this.memberOf)
				return false;
			if (o.SizeLimit != this.SizeLimit)
				return false;
			if (o.PageSize != this.PageSize)
				return false;
			if (o.IncludeOneWayTrusts != this.IncludeOneWayTrusts)
				return false;

			if (o.SearchRoot != null)
			{
				if (this.searchRoot == null)
					return false;
				if (!o.SearchRoot.Equals(this.searchRoot))
					return false;
			}
			else if (this.searchRoot != null)
				return false;

			return true;
		}
				
        /// <summary>
        /// Reference-based hash, not consistent with the value Equals above.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
