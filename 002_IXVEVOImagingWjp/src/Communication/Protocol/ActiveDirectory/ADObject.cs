/*
 * Carries one directory entry: its ADsPath, attribute collection, group memberships, domain,
 * object class, trust values, IP address and credential, plus the raw DirectoryServices property
 * collections it was built from. The two raw collections are NonSerialized, so a deserialized copy
 * has them null while the other fields survive. Equals checks path, IP address, object class,
 * domain, attributes, memberships in order, credential and both flags, and ignores the trust
 * values and raw collections. ToString builds a multi-line text dump that skips null fields.
 */
using System;
using System.Text;
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Net;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
	[Serializable]
	public class ADObject
	{
		private ADAttributeCollection attributes = new ADAttributeCollection();
		private string adsPath;
		private IPAddress ipAddress;
		private StringCollection memberOf;
		/// <summary>
		/// Excluded from serialization, so after a round trip this and propertyCollection are null.
		/// </summary>
		[NonSerialized]
		ResultPropertyCollection resultPropertyCollection;
		[NonSerialized]
		PropertyCollection propertyCollection;
		bool isGroup;
		bool isLocal;
		string domain;
		string objectClass;
		ActiveDirectoryCredential cred;

		// Trust attributes
		int trustAttributes;
		/// <summary>
		/// Both trust values are stored exactly as given and are left out of Equals and ToString.
		/// </summary>
		int trustDirection;

		#region getters and setters
		public string ObjectClass
		{
			get { return objectClass; }
			set { this.objectClass = value; }
		}
		public ADAttributeCollection Attributes
		{
			get { return this.attributes; }
			set { this.attributes = value; }
		}

		public ActiveDirectoryCredential ADCred
		{
			get { return this.cred; }
			set { this.cred = value; }
		}

		public string Domain
		{
			get { return this.domain; }
			set { this.domain = value; }
		}

		public bool IsGroup
		{
			get { return this.isGroup; }
			set { this.isGroup = value; }
		}

		public bool IsLocal
		{
			get { return this.isLocal; }
			set { this.isLocal = value; }
		}

		public PropertyCollection PropertyCollection
		{
			get { return this.propertyCollection; }
			set { this.propertyCollection = value; }
		}

		public ResultPropertyCollection ResultPropertyCollection
		{
			get { return this.resultPropertyCollection; }
			set { this.resultPropertyCollection = value; }
		}

		public int TrustAttributes
		{
			get { return this.trustAttributes; }
			set { this.trustAttributes = value; }
		}

		public int TrustDirection
		{
			get { return this.trustDirection; }
			set { this.trustDirection = value; }
		}

		public string AdsPath
		{
			get { return this.adsPath; }
			set { this.adsPath = value; }
		}

		public System.Net.IPAddress IpAddress
		{
			get { return this.ipAddress; }
			set { this.ipAddress = value; }
		}

		public System.Collections.Specialized.StringCollection MemberOf
		{
			get { return this.memberOf; }
			set { this.memberOf = value; }
		}
		#endregion

		public ADObject()
		{
		}

		/// <summary>
		/// Sets only the path. The attribute collection is still the empty one from the field
		/// initializer, and memberOf stays null.
		/// </summary>
		public ADObject(String adsPath)
		{
			this.adsPath = adsPath;
		}

		public override bool Equals(object obj)
		{
			ADObject other = obj as ADObject;
			if (other == null)
				return false;
			// Every field check below follows one pattern: two nulls match, a single null fails,
			// and otherwise the field's own Equals decides. For strings this is case-sensitive,
			// unlike the lowercased path match in ADObjectCollection.ContainsAdsPath.
			if (adsPath == null)
			{
				if (other.AdsPath != null)
					return false;
			}
			else if (!adsPath.Equals(other.AdsPath))
				return false;

			if (ipAddress == null)
			{
				if (other.IpAddress != null)
					return false;
			}
			else if (!ipAddress.Equals(other.IpAddress))
				return false;

			if (ObjectClass == null)
			{
				if (other.ObjectClass != null)
					return false;
			}
			else if (!ObjectClass.Equals(other.ObjectClass))
				return false;


			if (domain == null)
			{
				if (other.domain != null)
					return false;
			}
			else if (!domain.Equals(other.Domain))
				return false;

			// Delegates to ADAttributeCollection.Equals, which is order-sensitive.
			if (attributes == null)
			{
				if (other.Attributes != null)
					return false;
			}
			else if (!Attributes.Equals(other.Attributes))
				return false;

			// The two-argument Equals call binds to the protected StringCollection overload below,
			// so memberships must match entry by entry, in the same order.
			if (memberOf == null)
			{
				if(other.MemberOf!=null)
					return false;
			}
			else if(!Equals(memberOf, other.MemberOf))
				return false;

			if (cred == null)
			{
				if (other.ADCred != null)
					return false;
			}
			else if (!cred.Equals(other.ADCred))
				return false;

			// The flags are compared by value. Two objects that differ only in trust values or raw
			// collections are still equal.
			if (!isGroup.Equals(other.IsGroup))
				return false;

			if (!IsLocal.Equals(other.IsLocal))
				return false;

			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override String ToString()
		{
			StringBuilder sb = new StringBuilder("Active Directory Object:\n");
			sb.Append("Path: ");
			// A null path appends nothing, which leaves "Path: " empty.
			sb.Append(adsPath);
			if (ipAddress != null)
			{
				sb.Append("\nIP Address: ");
				sb.Append(ipAddress.ToString());
			}
			if (domain != null)
			{
				sb.Append("\nDomain: ");
				sb.Append(domain);
			}
			if (ObjectClass != null)
			{
				sb.Append("\nObjectClass: ");
				sb.Append(ObjectClass);
			}

			if (memberOf != null)
			{
				sb.Append("\nMember Of: ");
				foreach (String memberOfStr in memberOf)
				{
					sb.Append("\n\t");
					sb.Append(memberOfStr);
				}
			}

			// Each attribute's own ToString is appended with no separator, so that text sets its
			// layout. With default fields the output is the header, the path, "Attributes:" and
			// the two flag lines.
			if (Attributes != null)
			{
				sb.Append("\nAttributes:");
				foreach (ADAttribute attr in Attributes)
				{
					sb.Append(attr.ToString());
				}
			}

			sb.Append("\nIs Group = " + isGroup.ToString());

			sb.Append("\nIs Local = " + isLocal.ToString());

			return sb.ToString();
		}

		/// <summary>
		/// Two nulls are equal and one null is not. Otherwise the counts must agree and the strings
		/// must match position by position, case-sensitively. For example, ["A","B"] against
		/// ["A","b"] gives false at index 1.
		/// </summary>
		protected bool Equals(StringCollection sc1, StringCollection sc2)
		{
			if (sc1 == null || sc2 == null)
			{
				if (sc1 == null && sc2 == null)
					return true;
				else
					return false;
			}

			if (sc1.Count != sc2.Count)
				return false;

			int index = 0;
			bool retVal = true;
			foreach (String str in sc1)
			{
				// The string at this position in sc1 is matched against the same index in sc2. The
				// loop stops at the first mismatch.
				if (!str.Equals(sc2[index]))
				{
					retVal = false;
					break;
				}
				index++;
			}

			return retVal;
		}
	}
}
