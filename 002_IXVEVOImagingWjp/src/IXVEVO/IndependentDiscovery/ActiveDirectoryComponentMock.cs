/*
 * Stands in for the IActiveDirectory interface with canned results. Every member throws
 * NotSupportedException except the GetObjects overload that takes a SearchScope and no referral
 * option. That overload returns two print-queue objects when the search root and credential match
 * fixed values, and null otherwise. It keeps no state: each call builds a new collection, so calls
 * can come in any order.
 */
using System;
using System.Collections.Specialized;
using System.DirectoryServices;

using IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory;

namespace IXVEVO.IndependentDiscovery
{
	using System.Security.Principal;

	/// <summary>
	/// Implements the whole interface so it can be passed where an IActiveDirectory is expected,
	/// even though only one search path yields data.
	/// </summary>
	internal class ActiveDirectoryComponentMock : IActiveDirectory
	{
		#region GetObjects

		/// <summary>
		/// The shorter GetObjects overloads don't forward to the working overload, so callers must
		/// pass a credential and a SearchScope to get results.
		/// </summary>
		public ADObjectCollection GetObjects(ADClassType classType)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter)
		{
			throw new NotSupportedException();
		}
		
		public ADObjectCollection GetObjects(ADClassType classType, ActiveDirectoryCredential adCred)
		{
			throw new NotSupportedException();
		}
		
		public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Only searchFilter and adCred decide the outcome; classType and searchScope are ignored.
		/// searchFilter is read without a null check, so a null filter raises
		/// NullReferenceException.
		/// </summary>
		public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope)
		{
			// Stays null unless the match below succeeds, so callers get null rather than an empty
			// collection on a miss.
			ADObjectCollection objects = null;

			// This is an example of a required mock: allowing a mock admin account to authenticate to a mock AD domain.
			if (searchFilter.SearchRoot != null && searchFilter.SearchRoot.ToLower() == "ldap://directorymock.example"
				&& adCred != null && adCred.Domain == "mockdomain" && adCred.DomainUser == "mockadmin" && adCred.Password == "PASSWORD_PLACEHOLDER")
			{
				// Reached only when the search root matches after lowercasing, so its case doesn't
				// matter, while domain, user and password must match exactly, case included.
				objects = new ADObjectCollection();

				ADObject ado = new ADObject();
				// Every object built here is a print queue, whatever classType asked for.
				ado.ObjectClass = "printqueue";

				string ip = "203.0.113.51";

				System.Net.IPAddress ipAsObject = null;
				// The TryParse result is ignored; ipAsObject carries the parsed address into the
				// object.
				System.Net.IPAddress.TryParse(ip, out ipAsObject);

				ado.IpAddress = ipAsObject;
				ado.Attributes.SetAttribute(new ADAttribute(ADAttributeType.PortName, "IP_" + ip));

				objects.Add(ado);

				// The second object is built the same way, reusing the ip and ipAsObject
				// variables.
				ADObject ado2 = new ADObject();
				ado2.ObjectClass = "printqueue";

				ip = "203.0.113.52";

				// Cleared before reuse so the second object never inherits the first address.
				ipAsObject = null;
				System.Net.IPAddress.TryParse(ip, out ipAsObject);

				ado2.IpAddress = ipAsObject;
				ado2.Attributes.SetAttribute(new ADAttribute(ADAttributeType.PortName, "IP_" + ip));

				objects.Add(ado2);
			}

			// A null result means the filter or credential didn't match.
			return objects;
		}

		/// <summary>
		/// Adding a referral-chasing option drops back to NotSupportedException instead of reusing
		/// the working overload.
		/// </summary>
		public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope, ReferralChasingOption referralChasing)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Single-object lookups aren't served, even for the credential that GetObjects accepts.
		/// </summary>
		public ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope)
		{
			throw new NotSupportedException();
		}

		public ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope, ReferralChasingOption referralChasing)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region GetUserOrGroup

		/// <summary>
		/// User and group queries, local or domain, all throw, so nothing resolves principals
		/// through this component.
		/// </summary>
		public ADObject GetUserOrGroup(string domain, string samAccountName, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObject GetUserOrGroup(string domain, string samAccountName, bool memberOf, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObject GetUserOrGroupLocal(string user, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObject GetUserOrGroupLocal(string user, bool memberOf, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region GetUsersOrGroups

		public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, int pageSize, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, bool memberOf, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region GetGroups/GetUserBySid/GetSidByUser

		/// <summary>
		/// Group lists and SID lookups in either direction throw as well.
		/// </summary>
		public StringCollection GetLocalGroupsForDomainUser(string domain, string samAccountName)
		{
			throw new NotSupportedException();
		}
		
		public StringCollection GetGroups(string path, ActiveDirectoryCredential adCred)
		{
			throw new NotSupportedException();
		}

		public ADObject GetUserBySid(SecurityIdentifier sid, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObject GetUserBySid(string path, SecurityIdentifier sid, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		
		public SecurityIdentifier GetSidByUser(string samAccountName, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		
		public SecurityIdentifier GetSidByUser(string path, string samAccountName, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region GetLocations/GetOUs/GetComputer/TestDomain

		/// <summary>
		/// Location, OU, computer and domain tests throw too; only the printer search above returns
		/// data.
		/// </summary>
		public ADObjectCollection GetLocations(string adsPath, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetLocations(ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		
		public ADObjectCollection GetLocations(ActiveDirectoryCredential cred, bool includeOneWayTrusts)
		{
			throw new NotSupportedException();
		}

		public ADObjectCollection GetOUs(string adsPath, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		public ADObject GetComputer(string computerName, string domain, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}

		public ADObject TestDomain(string domain, ActiveDirectoryCredential cred)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
