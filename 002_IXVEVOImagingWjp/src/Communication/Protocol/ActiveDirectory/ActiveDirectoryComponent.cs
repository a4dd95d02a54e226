namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    using System;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.Management;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Principal;

    /// <summary>
    /// Component for performing Active Directory operations
    /// </summary>
    public class ActiveDirectoryComponent : AbstractProtocolComponent, IActiveDirectory
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ActiveDirectoryComponent()
        {
            tracer.Info("Creation");
        }

        #endregion

        #region GetObjects() methods
        
        /// <summary>
        /// Gets all objects in Active Directory of the given class type
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>        
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType)
        {
            // Defaults to a subtree search with no filter and the default credential; the
            // five-argument overload then adds referral chasing over all referrals.
            return GetObjects(classType, null, null, System.DirectoryServices.SearchScope.Subtree);
        }

        /// <summary>
        /// Gets all objects in Active Directory of the given class type and matching the given search filter
        /// </summary>
        /// <param name="classType">Active Directory class type</param>   
        /// <param name="searchFilter">Search filter</param>        
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter)
        {
            return GetObjects(classType, searchFilter, null, System.DirectoryServices.SearchScope.Subtree);
        }

        /// <summary>
        /// Gets all objects in Active Directory of the given class type
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param>        
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType, ActiveDirectoryCredential adCred)
        {
            return GetObjects(classType, null, adCred, System.DirectoryServices.SearchScope.Subtree);
        }

        /// <summary>
        /// Gets all objects in Active Directory of the given class type and matching the given search filter
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>   
        /// <param name="searchFilter">Search filter</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param>   
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred)
        {
            return GetObjects(classType, searchFilter, adCred, System.DirectoryServices.SearchScope.Subtree);
        }

        /// <summary>
        /// Gets all objects in Active Directory of the given class type and matching the given search filter
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>   
        /// <param name="searchFilter">Search filter</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param> 
        /// <param name="searchScope">Search scope</param>   
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, System.DirectoryServices.SearchScope searchScope)
        {
            // The collection overloads chase all referrals by default, while the single-object
            // GetObject overload without a referral option chases none.
            return GetObjects(classType, searchFilter, adCred, searchScope, System.DirectoryServices.ReferralChasingOption.All);
        }

        /// <summary>
        /// Gets all objects in Active Directory of the given class type and matching the given search filter
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>   
        /// <param name="searchFilter">Search filter</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param> 
        /// <param name="searchScope">Search scope</param> 
        /// <param name="referralChasing">Referral chasing option</param>   
        /// <returns>Collection of ADObject's</returns> 
        public ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, System.DirectoryServices.SearchScope searchScope, System.DirectoryServices.ReferralChasingOption referralChasing)
        {
            // A fresh search object is built for each call, so the categories added by the helpers
            // below never carry over between calls.
            IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(searchFilter, searchScope, referralChasing, adCred);
            ADObjectCollection adObjects = null;

            // Any class type not listed here, Location included, falls through to a location
            // search rather than failing. GetObject throws for unknown types instead.
            switch (classType)
            {
                case ADClassType.Computer:
                    adObjects = this.GetComputers(adSearch);
                    break;
                case ADClassType.Domain:
                    adObjects = this.GetDomains(adSearch);
                    break;
                case ADClassType.Group:
                    adObjects = this.GetGroups(adSearch);
                    break;
                case ADClassType.OU:
                    adObjects = this.GetOUs(adSearch);
                    break;
                case ADClassType.PrintQueue:
                    adObjects = this.GetPrintQueues(adSearch);
                    break;
                case ADClassType.User:
                    adObjects = this.GetUsers(adSearch);
                    break;
                case ADClassType.UserGroup:
                    adObjects = this.GetUsersOrGroups(adSearch);
                    break;
                case ADClassType.TrustedDomain:
                    adObjects = this.GetTrustedDomains(adSearch);
                    break;
                default:
                    adObjects = this.GetLocations(adSearch);
                    break;
            }

            return adObjects;
        }
        #endregion

        #region GetObject() methods
        /// <summary>
        /// Gets an object in Active Directory of the given class type
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>        
        /// <param name="searchFilter">Search filter</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param> 
        /// <param name="searchScope">Search scope</param> 
        /// <returns>ADObject</returns>        
        public ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, System.DirectoryServices.SearchScope searchScope)
        {
            return GetObject(classType, searchFilter, adCred, searchScope, System.DirectoryServices.ReferralChasingOption.None);
        }

        /// <summary>
        /// Gets an object in Active Directory of the given class type
        /// </summary>        
        /// <param name="classType">Active Directory class type</param>        
        /// <param name="searchFilter">Search filter</param>        
        /// <param name="adCred">Active Directory credential, can be null for use default credential</param> 
        /// <param name="searchScope">Search scope</param> 
        /// <param name="referralChasing">Referral chasing option</param> 
        /// <returns>ADObject</returns>        
        public ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, System.DirectoryServices.SearchScope searchScope, System.DirectoryServices.ReferralChasingOption referralChasing)
        {
            IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(searchFilter, searchScope, referralChasing, adCred);
            ADObject adObject = null;

            switch (classType)
            {
                case ADClassType.Computer:
                    adObject = this.GetComputer(adSearch);                    
                    break;
                case ADClassType.Domain:
                    adObject = this.GetDomain(adSearch);
                    break;
                case ADClassType.Group:
                    // Group resolves through the user-or-group path, so the search takes both the
                    // "user" and "group" categories and may return a user.
                    adObject = this.GetUserOrGroup(adSearch);
                    break;
                case ADClassType.OU:
                    adObject = this.GetOU(adSearch);
                    break;
                case ADClassType.PrintQueue:
                    adObject = this.GetPrintQueue(adSearch);
                    break;
                case ADClassType.User:
                    adObject = this.GetUser(adSearch);
                    break;
                case ADClassType.UserGroup:
                    adObject = this.GetUserOrGroup(adSearch);
                    break;
                case ADClassType.Location:
                    adObject = this.GetLocation(adSearch);
                    break;
                case ADClassType.TrustedDomain:
                    adObject = this.GetTrustedDomain(adSearch);
                    break;
                default:
                    // Only the single-object path rejects an unknown class type; GetObjects maps
                    // it to locations instead.
                    throw new ADException("GetObject() - ClassType Not Supported : " + classType.ToString());
            }

            return adObject;
        }
        #endregion

        #region GetLocations() methods

        /// <summary>
        /// Gets a list of domains and OUs beginning at the given ADS path
        /// </summary>
        /// <param name="adsPath">ADS Path to beginning of domain/OU lookup, null for the current domain</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObject domain and OU locations</returns>
        public ADObjectCollection GetLocations(String adsPath, ActiveDirectoryCredential cred)
        {
            ADSearchFilter filter = null;

            // A null path delegates to the root-domain overload, which also returns trusted
            // domains, not one level of children under a path.
            if (adsPath == null)
            {
                return GetLocations(cred);
            }

            filter = new ADSearchFilter(adsPath);

            // Search with LDAP instead of the global catalog
            if (filter.SearchRoot != null && filter.SearchRoot.Contains("GC:"))
            {
                // Replace swaps every "GC:" in the root, not only the scheme prefix.
                filter.SearchRoot = filter.SearchRoot.Replace("GC:", "LDAP:");
            }

            // A page size of zero asks for an unpaged search; the result count of that search
            // decides whether a paged retry is needed.
            filter.PageSize = 0;

            //Perform query for places (domains and OUs) returning one level objects from the server.
            ADObjectCollection adObjects = GetObjects(ADClassType.Location, filter, cred, System.DirectoryServices.SearchScope.OneLevel, System.DirectoryServices.ReferralChasingOption.All);
            // A count of 999 or more is taken to mean the unpaged search may have hit a server
            // size limit of about 1000 entries.
            if ((adObjects != null) && (adObjects.Count >= 999))
            {
                //The result may be truncated, so do an explicit search with a page size of 1000.
                filter.PageSize = 1000;
                // The paged result is merged by ADS path, so entries from the first search are
                // neither duplicated nor reordered.
                ADObjectCollection explicitADObjects = GetObjects(ADClassType.Location, filter, cred, System.DirectoryServices.SearchScope.OneLevel, System.DirectoryServices.ReferralChasingOption.All);

                //Add the objects that are not yet in the result
                if (explicitADObjects != null)
                {
                    foreach (ADObject explicitObj in explicitADObjects)
                    {
                        if (!adObjects.ContainsAdsPath(explicitObj))
                        {
                            adObjects.Add(explicitObj);
                        }
                    }
                }
            }

            return adObjects;
        }
        
        /// <summary>
        /// Gets a list of domains and OUs from the root domain
        /// </summary>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObject domain and OU locations</returns>
        public ADObjectCollection GetLocations(ActiveDirectoryCredential cred)
        {
            return GetLocations(cred, false);
        }

        /// <summary>
        /// Gets a list of domains and OUs from the root domain
        /// </summary>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <param name="includeOneWayTrusts">Include one way trust domains</param>
        /// <returns>Collection of ADObject domain and OU locations</returns>
        public ADObjectCollection GetLocations(ActiveDirectoryCredential cred, bool includeOneWayTrusts)
        {
            ADObjectCollection matchingADObjects = null;
            ADObjectCollection trustedADObjects = null;

            //Search for the root domain             
            ADObject rootADObject = this.GetObject(ADClassType.Domain, null, cred, System.DirectoryServices.SearchScope.Base, System.DirectoryServices.ReferralChasingOption.All);
            if (rootADObject != null)
            {
                tracer.Debug("GetLocations() - Found Root Domain " + rootADObject.ToString());

                //The root domain is the first object in the collection
                matchingADObjects = new ADObjectCollection();
                matchingADObjects.Add(rootADObject);
            }

            ADSearchFilter matchingFilter = new ADSearchFilter();            
            // One-way trusts are left out unless the caller asks for them.
            matchingFilter.IncludeOneWayTrusts = includeOneWayTrusts;

            //Discover all the trusted domains, if any
            trustedADObjects = this.GetObjects(ADClassType.TrustedDomain, matchingFilter, cred, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.All);

            //Use the trusted domains if the root was not found, otherwise add the trusted domains
            //that are not duplicates of the root domain.
            if ((matchingADObjects == null) && (trustedADObjects != null))
            {
                matchingADObjects = trustedADObjects;
            }
            else if ((matchingADObjects != null) && (trustedADObjects != null))
            {
                foreach (ADObject trustedADObject in trustedADObjects)
                {
                    // A trusted domain counts as a duplicate if it matches an existing entry by
                    // name, unqualified name, ADS path or object GUID.
                    if (matchingADObjects.ContainsName(trustedADObject)
                       || matchingADObjects.ContainsNameUnqualified(trustedADObject)
                       || matchingADObjects.ContainsAdsPath(trustedADObject)
                       || matchingADObjects.ContainsObjectGuid(trustedADObject))
                    {
                        tracer.Debug("GetLocations() - Duplicate found " + trustedADObject.ToString());
                    }
                    else
                    {
                        tracer.Debug("GetLocations() - Adding trusted domain as a location " + trustedADObject.ToString());
                        matchingADObjects.Add(trustedADObject);
                    }
                }
            }

            // Returns null, not an empty collection, when neither the root domain nor any trusted
            // domain was found.
            if (matchingADObjects == null)
            {
                return null;
            }

           return matchingADObjects;
        }
        #endregion

        #region GetUserOrGroup() methods
        /// <summary>
        /// Gets a user given a domain and user name and returns the basic information and the credentials, if not succssful, returns null
        /// </summary>
        /// <param name="domain">Domain to search</param>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject domain user object, otherwise null</returns>
        public ADObject GetUserOrGroup(string domain, string samAccountName, ActiveDirectoryCredential cred)
        {
            return this.GetUserOrGroup(domain, samAccountName, false, cred);
        }

        /// <summary>
        /// Gets a user given a domain and user name and returns the basic information and the credentials, if not succssful, returns null
        /// </summary>
        /// <param name="domain">Domain to search</param>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="memberOf">Include MemberOf, set to true to include member of</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject domain user object, otherwise null</returns>
        public ADObject GetUserOrGroup(string domain, string samAccountName, bool memberOf, ActiveDirectoryCredential cred)
        {
            ADObject adObject = null;
            ADSearchFilter filter;

            // A null account name logs an error and returns null without searching. An empty one
            // becomes a wildcard inside ADAttribute.
            if (samAccountName == null)
            {
                tracer.Error("GetUserOrGroup() - SAM Account Name specified is NULL");
                return null;
            }

            //Get a new ADSearch Instance and specify the user and group categories along
            //with a starting point for the search, if none is specified, start at the root    
            IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(null, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.All, cred);
            adSearch.Categories.Add("user");
            adSearch.Categories.Add("group");

            filter = new ADSearchFilter();
                                    
            // The domain could be a fully qualified name or a short name
            if (domain != null)
            {
                try
                {
                    ADObject domainObject = adSearch.GetDomain(domain);
                    if ((domainObject != null) && (domainObject.AdsPath != null))
                    {
                        filter.SearchRoot = domainObject.AdsPath;
                    }
                }
                catch (Exception e)
                {
                    tracer.Warning("GetUserOrGroup() - An error occurred trying to GetDomain()", e);
                }
            }
            // The name may still carry a "domain\" prefix. The shared user lookup splits it off
            // and can point the search root at the global catalog.
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, samAccountName));
            filter.MemberOf = memberOf;

            adSearch.SearchFilter = filter;

            adObject = null;
            try
            {
                // ADExceptions are logged and rethrown. Other exceptions pass through to the
                // caller unlogged.
                adObject = this.GetUserOrGroup(adSearch);
            }
            catch (ADException e)
            {
                tracer.Error("GetUserOrGroup() - ADException caught", e);
                throw;
            }           

            return adObject;
        }

        /// <summary>
        /// Gets groups given an ADS path
        /// </summary>
        /// <param name="path">ADS Path, must resolve, null to use the current domain context, in which case a domain of null is returned from each group</param>        
        /// <param name="adCred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Colleciton of groups</returns>        
        public StringCollection GetGroups(string path, ActiveDirectoryCredential adCred)
        {                        
            ADSearchFilter filter = new ADSearchFilter(path);
            return ADSearchFactory.Instance.GetADSearch(filter, System.DirectoryServices.SearchScope.Base, System.DirectoryServices.ReferralChasingOption.All, adCred).GetGroups();
        }

        /// <summary>
        /// Gets local groups for a domain user
        /// 
        /// The returned group names are qualified with the name of the local computer.
        /// </summary>    
        /// <param name="domain">Domain to search</param>
        /// <param name="samAccountName">SAM Account Name</param>
        /// <returns>StringCollection of local group names</returns>        
        public StringCollection GetLocalGroupsForDomainUser(string domain, string samAccountName)
        {
            StringCollection localGroups = null;

            // Both a domain and an account name are required. Either one null gives null, not an
            // empty collection.
            if ((samAccountName == null) || (domain == null))
            {
                return null;
            }
            
            // The call is made with a null server and a "domain\account" name. Each returned group
            // name is then rewritten to carry this machine's name as its prefix.
            localGroups = NetUserGetLocalGroupsWrapper.GetUserLocalGroups(null, domain + "\\" + samAccountName, 0);
            this.SetMemberOfLocal(localGroups);

            return localGroups;
        }

        /// <summary>
        /// Gets a user or group locally given a username, returns the basic information and the credentials (to include if a member of groups - call GetMemberOf()), if not succssful, returns null        
        /// </summary>        
        /// <param name="samAccountName">Sam Account Name</param>        
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject user, otherwise null</returns>
        public ADObject GetUserOrGroupLocal(string samAccountName, ActiveDirectoryCredential cred)
        {
            return GetUserOrGroupLocal(samAccountName, false, cred);
        }

        /// <summary>
        /// Gets a user or group locally given a username, returns the basic information and the credentials (to include if a member of groups - call GetMemberOf()), if not succssful, returns null        
        /// </summary>        
        /// <param name="samAccountName">Sam Account Name</param>        
        /// <param name="memberOf">Include MemberOf, set to true to include member of</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject user, otherwise null</returns>
        public ADObject GetUserOrGroupLocal(string samAccountName, bool memberOf, ActiveDirectoryCredential cred)
        {
            ADObject adObject = null;

            if (samAccountName == null)
            {
                tracer.Error("GetUserOrGroupLocal() - SAM Account Name cannot be NULL");
                return null;
            }

            //Get a new ADSearch Instance and specify a LOCAL user search criteria
            ADSearchFilter filter = new ADSearchFilter("WinNT://" + Environment.MachineName);
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, samAccountName));
            // IsLocal sends the lookup to the search's local-user methods instead of the directory
            // query.
            filter.IsLocal = true;
            filter.MemberOf = memberOf;
  
            IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(filter, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.External, cred);
            adSearch.Categories.Add("user");
            adSearch.Categories.Add("group");
            
            adObject = this.GetUserOrGroup(adSearch);

            // Group names from a local lookup are rewritten in place to carry this machine's name
            // as their prefix.
            if ((adObject != null) && (adObject.MemberOf != null) && (adObject.MemberOf.Count > 0))
            {
                this.SetMemberOfLocal(adObject.MemberOf);
            }
            return adObject;
        }        
        
        #endregion
        
        #region GetUsersOrGroups() methods

        /// <summary>
        /// Gets users and groups given a username and ADS path
        /// </summary>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="adsPath">ADS Path</param>        
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects matching users and/or groups</returns>        
        public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, ActiveDirectoryCredential cred)
        {
            return this.GetUsersOrGroups(samAccountName, adsPath, false, cred);
        }

        /// <summary>
        /// Gets users and groups given a username and ADS path
        /// </summary>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="adsPath">ADS Path</param>      
        /// <param name="memberOf">Include MemberOf, set to true to include member of</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects matching users and/or groups</returns>        
        public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, ActiveDirectoryCredential cred)
        {
            // The default page size is 1000, so large result sets come back paged rather than
            // capped at a server limit.
            return this.GetUsersOrGroups(samAccountName, adsPath, memberOf, 1000, cred);
        }

        /// <summary>
        /// Gets users and groups given a username and ADS path, specific page size
        /// </summary>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="adsPath">ADS Path</param>
        /// <param name="memberOf">Include MemberOf, set to true to include member of</param>
        /// <param name="pageSize">Page size of query return, if 0, unlimited</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects matching users and/or groups</returns>        
        public ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, int pageSize, ActiveDirectoryCredential cred)
        {
            ADObjectCollection matchingADObjects =null;

            ADSearchFilter filter = new ADSearchFilter(adsPath);   
            filter.PageSize = pageSize;
            // A null account name searches without a name condition. Otherwise a trailing wildcard
            // turns the account name into a prefix match, applied to both the account name and the
            // name attributes. For example "jsm" matches "jsm*".
            if (samAccountName != null)
            {
                filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, samAccountName + "*"));
                filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, samAccountName + "*"));
            }
            filter.MemberOf = memberOf;
            try
            {

                matchingADObjects = this.GetObjects(ADClassType.UserGroup, filter, cred, System.DirectoryServices.SearchScope.Subtree);
            }
            catch (ADException e)
            {
                tracer.Error("GetUsersOrGroups - ADException caught", e);
                throw;
            }

            return matchingADObjects;
        }

        /// <summary>
        /// Gets users and groups given a username and ADS path
        /// </summary>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects matching users and/or groups</returns>        
        public ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, ActiveDirectoryCredential cred)
        {
            return GetUsersOrGroupsLocal(samAccountName, false, cred);
        }

        /// <summary>
        /// Gets users and groups given a username and ADS path
        /// </summary>
        /// <param name="samAccountName">Sam Account Name</param>
        /// <param name="memberOf">Include MemberOf, set to true to include member of</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects matching users and/or groups</returns>        
        public ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, bool memberOf, ActiveDirectoryCredential cred)
        {
            ADObjectCollection matchingADObjects = null;

            if (samAccountName == null)
            {
                tracer.Error("GetUsersOrGroupsLocal() - SAM Account Name cannot be NULL");
                return null;
            }

            //Search the local machine
            ADSearchFilter filter = new ADSearchFilter("WinNT://" + Environment.MachineName);
            filter.IsLocal = true;
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, samAccountName));
            filter.MemberOf = memberOf;


            try
            {
                matchingADObjects = this.GetObjects(ADClassType.UserGroup, filter, cred, System.DirectoryServices.SearchScope.Subtree);
            }
            catch (ADException e)
            {
                tracer.Error("GetUsersOrGroupsLocal() - ADException caught", e);
                throw;
            }

            if (matchingADObjects != null)
            {
                foreach (ADObject adObject in matchingADObjects)
                {
                    if ((adObject.MemberOf != null) && (adObject.MemberOf.Count > 0))
                    {
                        // Rewrites each group name in place to carry this machine's name as its
                        // prefix.
                        this.SetMemberOfLocal(adObject.MemberOf);
                    }
                }
            }

            return matchingADObjects;
        }
        
        #endregion

        #region GetObjectBySID() methods
        /// <summary>
        /// Gets a user by its SID
        /// </summary>        
        /// <param name="sid">SID to search for</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject</returns>        
        public ADObject GetUserBySid(SecurityIdentifier sid, ActiveDirectoryCredential cred)
        {
            return GetUserBySid(null, sid, cred);
        }

        /// <summary>
        /// Gets a user by its SID
        /// </summary>
        /// <param name="path">Path to search, if null, a domain is resolved from the SID to help the search</param>
        /// <param name="sid">SID to search for</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject</returns>        

        public ADObject GetUserBySid(string path, SecurityIdentifier sid, ActiveDirectoryCredential cred)
        {
            if (sid == null)
            {
                tracer.Error("GetUserBySid() - SID cannot be null");
                return null;
            }
            // Without a path, the domain part of the translated account name narrows the search to
            // that domain. Any failure along the way leaves the path null and the search runs from
            // the default root.
            if (path == null)
            {
                NTAccount account = null;

                // If the SID cannot be translated, no domain is resolved for the search
                try
                {
                    // Translate throws when the SID cannot be mapped; the empty catch turns that
                    // into "no domain".
                    account = (NTAccount)sid.Translate(typeof(NTAccount));
                }
                catch (Exception)
                {                 
                }
                
                if (account != null)
                {
                    string domain = null;
                    string[] parsedDomain = account.Value.Split('\\');
                    // Only a "DOMAIN\name" form with exactly one backslash yields a domain. Any
                    // other shape leaves the path null.
                    if (parsedDomain.Length == 2)
                    {
                        domain = parsedDomain[0];
                    }
                    if (domain != null)
                    {
                        IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(new ADSearchFilter(), System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.All, cred);
                        ADObject domainObject = null;

                        try
                        {
                            domainObject = adSearch.GetDomain(domain);
                        }
                        catch (Exception)
                        {                            
                        }

                        if ((domainObject != null) && (domainObject.AdsPath != null))
                        {
                            path = domainObject.AdsPath;
                        }
                    }
                }
            }
            
            ADSearchFilter filter = new ADSearchFilter();
            filter.SearchRoot = path;
            // The SID is matched by its string form, for example "S-1-5-21-...".
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Sid, sid.ToString()));

            ADObject adObject = null;
            try
            {
                // ADClassType.User goes through GetUser, which only adds the "user" category. A
                // SID that belongs to a group is not looked for.
                adObject = GetObject(ADClassType.User, filter, cred, System.DirectoryServices.SearchScope.Subtree);
            }
            catch (ADException e)
            {
                tracer.Error("GetUserBySid() - ADException caught", e);
                throw;
            }

            return adObject;
        }

        /// <summary>
        /// Gets a SID for a user
        /// </summary>        
        /// <param name="user">username (not fully qualified)</param>        
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>SecurityIdentifier</returns>        

        public SecurityIdentifier GetSidByUser(string user, ActiveDirectoryCredential cred)
        {
            return GetSidByUser(null, user, cred);
        }

        /// <summary>
        /// Gets a SID for a user within the specified path
        /// </summary>
        /// <param name="path">Path to search, if null, defaults to current system path which is most likely wrong, unspecified results may occur</param>
        /// <param name="user">username (not fully qualified)</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>SecurityIdentifier</returns>        

        public SecurityIdentifier GetSidByUser(string path, string user, ActiveDirectoryCredential cred)
        {
            if (user == null)
            {
                tracer.Error("GetSidByUser() - User cannot be NULL");
                return null;
            }


            SecurityIdentifier sid = null;

            ADSearchFilter filter = new ADSearchFilter();
            filter.SearchRoot = path;
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, user));

            ADObject adObject = null;
            try
            {
                adObject = GetObject(ADClassType.User, filter, cred, System.DirectoryServices.SearchScope.Subtree);
            }
            catch (ADException e)
            {
                tracer.Error("GetSidByUser() - ADException caught", e);
                throw;
            }
            if (adObject != null)
            {
                ADAttribute adAttribute = adObject.Attributes.GetAttribute(ADAttributeType.Sid);
                // No match, or a match without a SID attribute, returns null rather than throwing.
                if (adAttribute != null)
                {
                    // The SID attribute value is passed to the string-form SecurityIdentifier
                    // constructor.
                    sid = new SecurityIdentifier(adAttribute.Value);
                }
            }

            return sid;
        }
        #endregion

        #region GetOUs() methods

        /// <summary>
        /// Gets a complete list of available OUs
        /// </summary>
        /// <param name="adsPath">Specific ADS path to search, can be null to search full entire ds</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>Collection of ADObjects representing OU entries</returns>        
        public ADObjectCollection GetOUs(string adsPath, ActiveDirectoryCredential cred)
        {
            ADSearchFilter filter = new ADSearchFilter();
            if (adsPath != null)
            {
                filter.SearchRoot = adsPath;
            }
            // OU searches never chase referrals, so OUs held in other domains are not returned.
            return GetObjects(ADClassType.OU, filter, cred, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.None);
        }

        #endregion

        #region GetComputer() methods

        /// <summary>
        /// Gets a computer by name
        /// </summary>
        /// <param name="computerName">Computer name to search for, schema specific</param>
        /// <param name="domain">Domain for search lookup</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject computer</returns>        
        public ADObject GetComputer(string computerName, string domain, ActiveDirectoryCredential cred)
        {
            if (computerName == null)
            {
                return null;
            }

            ADSearchFilter filter = new ADSearchFilter();
            if (domain != null)
            {                
                // A value that already has an LDAP scheme is used as given; any other domain name
                // is turned into an LDAP path.
                if (domain.ToUpper().StartsWith("LDAP:"))
                {
                    filter.SearchRoot = domain;                
                }
                else
                {
                    filter.SearchRoot = "LDAP://" + domain;
                }
            }

            // The trailing wildcard makes this a prefix match, so "PC1" can return "PC10". Only
            // the single object the search yields is returned.
            filter.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, computerName + "*"));
            filter.PageSize = 0;

            return GetObject(ADClassType.Computer, filter, cred, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.All);
        }

        #endregion

        #region TestDomain() method

        /// <summary>
        /// Tests domain and returns domain AD object
        /// </summary>
        /// <param name="domain">Domain for search lookup</param>
        /// <param name="cred">Active Directory credential, can be null for using default credential</param>
        /// <returns>ADObject domain</returns>   
        public ADObject TestDomain(string domain, ActiveDirectoryCredential cred)
        {
            if (domain == null)
            {
                return null;
            }

            ADSearchFilter filter = new ADSearchFilter();

            if (domain.ToUpper().StartsWith("LDAP:"))
            {
                filter.SearchRoot = domain;
            }
            else
            {
                filter.SearchRoot = "LDAP://" + domain;
            }

            filter.PageSize = 0;

            IADSearch adSearch = ADSearchFactory.Instance.GetADSearch(filter, System.DirectoryServices.SearchScope.Subtree, System.DirectoryServices.ReferralChasingOption.All, cred);
            adSearch.Categories.Add("domain");
            
            // Returns null when no domain object is found at the path. Connection errors are left
            // to the search implementation.
            return adSearch.GetObject();
        }

        #endregion        

        #region Private methods - Computer

        /// <summary>
        /// Gets a computer using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject</returns>        
        private ADObject GetComputer(IADSearch adSearch)
        {
            adSearch.Categories.Add("computer");
            ADObject obj = adSearch.GetObject();
            if (obj == null)
            {
                return null;
            }

            return obj;
        }

        /// <summary>
        /// Gets a collection of Computers using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetComputers(IADSearch adSearch)
        {
            adSearch.Categories.Add("computer");
            ADObjectCollection objs = adSearch.GetObjects();
            if (objs == null)
            {
                return null;
            }

            return objs;
        }

        #endregion

        #region Private methods - Domains

        /// <summary>
        /// Gets a collection of Domains using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetDomains(IADSearch adSearch)
        {

            // With no search root, all domains are enumerated instead of a filtered query. Those
            // results are then filled in with class and name below.
            bool scopeCacheEverything = false;
            if (adSearch.SearchFilter.SearchRoot == null)
            {                
                scopeCacheEverything = true;
            }
            
            adSearch.Categories.Add("domain");
            ADObjectCollection adObjects_Domain = null;

            if (scopeCacheEverything)
            {
                adObjects_Domain = adSearch.GetAllDomains();                
            }
            else
            {
                adObjects_Domain = adSearch.GetObjects();
            }

            // Trusted domains are always fetched, even for a rooted search, and are merged into
            // the result.
            ADObjectCollection adObjects_TrustedDomain= adSearch.GetAllTrustedDomains();

            if ((adObjects_Domain == null) && (adObjects_TrustedDomain != null))
            {
                adObjects_Domain = adObjects_TrustedDomain;
            }
            else if ((adObjects_Domain != null) && (adObjects_TrustedDomain != null))
            {
                foreach(ADObject adObject in adObjects_TrustedDomain)
                {
                    // The same four duplicate tests are used as in GetLocations, so the first
                    // matching entry wins.
                    if (adObjects_Domain.ContainsName(adObject) || adObjects_Domain.ContainsNameUnqualified(adObject) || adObjects_Domain.ContainsAdsPath(adObject) || adObjects_Domain.ContainsObjectGuid(adObject))
                    {
                        tracer.Debug("GetDomains() - Duplicate found " + adObject.ToString());
                    }
                    else
                    {
                        adObjects_Domain.Add(adObject);
                    }
                }                
            } 
              
            if (adObjects_Domain == null)
            {
                return null;
            }
                        
            foreach (ADObject adObject in adObjects_Domain)
            {
                // The defaults below are applied only to unscoped results, where class and name
                // may come back empty.
                if ((adObject.ObjectClass == null) && (scopeCacheEverything))
                {
                    adObject.ObjectClass = "domain";
                }
                // A missing name falls back to the domain value, so callers can rely on a name
                // being set.
                if ((adObject.Attributes.GetAttribute(ADAttributeType.Name) == null) && (scopeCacheEverything) && (adObject.Domain != null))
                {
                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, adObject.Domain));
                }
            }

            
            return adObjects_Domain;
        }




        /// <summary>
        /// Gets a domain using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject domain</returns>        
        private ADObject GetDomain(IADSearch adSearch)
        {
            // An unscoped domain lookup gets the same class and name defaults as GetDomains.
            bool scopeCacheEverything = false;
            if (adSearch.SearchFilter.SearchRoot == null)
            {
                scopeCacheEverything = true;
            }
            
            ADObject adObject_Domain = null;
            adSearch.Categories.Add("domain");

            // A name in the filter selects lookup by domain name, which replaces a generic query.
            ADAttribute domainName = adSearch.SearchFilter.Attributes.GetAttribute(ADAttributeType.Name);
            if ((domainName != null) && (domainName.Value != null))
            {
                    //Remove wildcard that was added by the search filter, if any
                    string checkDomainNull = domainName.Value;
                    // A "corp*" name arrives from wildcard filters; trailing asterisks are trimmed
                    // so "corp*" looks up "corp".
                    if (checkDomainNull.EndsWith("*"))
                    {
                        char[] tokens = { '*' };
                        checkDomainNull = checkDomainNull.TrimEnd(tokens);
                    }

                    adObject_Domain = adSearch.GetDomain(checkDomainNull);                
            }
            else
            {
                adObject_Domain = adSearch.GetObject();
            }

            if (adObject_Domain == null)
            {                  
                return null;
            }

            if ((adObject_Domain.ObjectClass == null) && (scopeCacheEverything))
            {
                adObject_Domain.ObjectClass = "domain";
            }
            domainName = adObject_Domain.Attributes.GetAttribute(ADAttributeType.Name);
            if ((domainName == null) && (scopeCacheEverything) && (adObject_Domain.Domain != null))
            {
                adObject_Domain.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, adObject_Domain.Domain));
            }

            return adObject_Domain;
        }


        #endregion

        #region Private methods - Groups

        /// <summary>
        /// Gets a collection of Groups using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>                
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetGroups(IADSearch adSearch)
        {
            adSearch.Categories.Add("group");
            ADObjectCollection objs = null;
            try
            {
                objs = adSearch.GetObjects();
            }
            catch (ADException e)
            {
                tracer.Error("GetGroups() - ADException caught", e);
                throw;
            }

            if (objs == null)
            {
                return null;
            }

            foreach (ADObject obj in objs)
            {
                // Mark the objects of class group as groups
                if ((obj.ObjectClass != null) && (obj.ObjectClass.ToLower().Equals("group")))
                {
                    obj.IsGroup = true;
                }
            }

            return objs;
        }
        #endregion

        #region Private methods - OUs

        /// <summary>
        /// Gets a collection of OU Containers using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetOUs(IADSearch adSearch)
        {
            adSearch.Categories.Add("organizationalUnit");
            ADObjectCollection objs = adSearch.GetObjects();
            if (objs == null)
            {
                return null;
            }

            
            return objs;
        }

        /// <summary>
        /// Gets a OU Container using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject</returns>        
        private ADObject GetOU(IADSearch adSearch)
        {
            adSearch.Categories.Add("organizationalUnit");
            ADObject obj = adSearch.GetObject();
            if (obj == null)
            {
                return null;
            }

            return obj;
        }
        #endregion

        #region Private methods - Printers

        /// <summary>
        /// Gets a printer using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject</returns>        
        private ADObject GetPrintQueue(IADSearch adSearch)
        {
            adSearch.Categories.Add("printQueue");
            ADObject obj = adSearch.GetObject();

            if (obj == null)
            {
                return null;
            }

            ADAttribute portName = obj.Attributes.GetAttribute(ADAttributeType.PortName);
            if (portName != null)
            {
                obj.IpAddress = GetIpFromPort(portName.Value);

                if (obj.IpAddress == null)
                {
                    obj.Attributes.SetAttribute(new ADAttribute(ADAttributeType.DnsHostName, portName.Value));
                }
            }

            return obj;
        }

        /// <summary>
        /// Gets printers using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetPrintQueues(IADSearch adSearch)
        {
            adSearch.Categories.Add("printQueue");
            
            // Forces an unpaged first pass so the truncation check below can detect a server size
            // limit.
            if (adSearch.SearchFilter != null)
            {
                adSearch.SearchFilter.PageSize = 0;
            }

            ADObjectCollection objs = adSearch.GetObjects();
            if (objs == null)
            {
                return null;
            }

            //The result may be truncated, so do an explicit search with a page size of 1000.
            if (objs.Count >= 999)
            {                                
                // Results are merged by ADS path, the same way as in GetLocations.
                adSearch.SearchFilter.PageSize = 1000;
                ADObjectCollection explicitADObjects = adSearch.GetObjects();

                //Add the objects that are not yet in the result
                if (explicitADObjects != null)
                {
                    foreach (ADObject explicitObj in explicitADObjects)
                    {
                        if (!objs.ContainsAdsPath(explicitObj))
                        {
                            objs.Add(explicitObj);
                        }
                    }
                }
            }

            foreach (ADObject obj in objs)
            {
                ADAttribute portName = obj.Attributes.GetAttribute(ADAttributeType.PortName);
                if (portName != null)
                {
                    // The IP address is parsed from the port name. When no IP can be found, the
                    // whole port name is stored as the DNS host name instead.
                    obj.IpAddress = GetIpFromPort(portName.Value);
                   
                    if (obj.IpAddress == null)
                    {
                        obj.Attributes.SetAttribute(new ADAttribute(ADAttributeType.DnsHostName, portName.Value));
                    }
                }
            }
            
            return objs;
        }



        #endregion

        #region Private methods - Users

        /// <summary>
        /// Gets a collection of users using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetUsers(IADSearch adSearch)
        {
            adSearch.Categories.Add("user");
            return GetUsersGroups(adSearch);            
        }

        /// <summary>
        /// Gets a collection of users and groups using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection ADObjects</returns>        
        private ADObjectCollection GetUsersOrGroups(IADSearch adSearch)
        {
            // The checks keep categories from being added twice when this runs after a caller
            // already added them.
            if (!adSearch.Categories.Contains("user"))
            {
                adSearch.Categories.Add("user");
            }
            if (!adSearch.Categories.Contains("group"))
            {
                adSearch.Categories.Add("group");
            }

            return GetUsersGroups(adSearch);
        }

        private ADObjectCollection GetUsersGroups(IADSearch adSearch)
        {
            // split the samAccount from the domain if it has been included on the sam account around
            this.SetUnqualifiedSamAccountName(adSearch);

            ADObjectCollection adObjects = null;
            try
            {
                // Local searches use the local-user methods. All others go to the directory.
                if (adSearch.SearchFilter.IsLocal)
                {
                    adObjects = adSearch.GetLocalUsers();
                }
                else
                {
                    adObjects = adSearch.GetObjects();
                }
            }
            catch (ADException e)
            {
                tracer.Error("GetUsersGroups() - ADException caught", e);
                throw;
            }

            if (adObjects == null)
            {
                return null;
            }

            foreach (ADObject adObject in adObjects)
            {
                // Mark the objects of class group as groups
                if ((adObject.ObjectClass != null) && (adObject.ObjectClass.ToLower().Equals("group")))
                {
                    adObject.IsGroup = true;
                }
            }

            return adObjects;
        }

        /// <summary>
        /// Gets a user using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObjects</returns>        
        private ADObject GetUserOrGroup(IADSearch adSearch)
        {
            if (adSearch == null)
            {
                return null;
            }

            // Adds "group" and delegates to GetUser, which adds "user", so either kind can match.
            if (!adSearch.Categories.Contains("group"))
            {
                adSearch.Categories.Add("group");
            }  
            return GetUser(adSearch);
        }

        /// <summary>
        /// Gets a user using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObjects</returns>        
        private ADObject GetUser(IADSearch adSearch)
        {
            if (adSearch == null)
            {
                return null;
            }
            

            if (!adSearch.Categories.Contains("user"))
            {
                adSearch.Categories.Add("user");
            }                          
            // Must precede the query so the account-name attribute holds the bare name when the
            // filter is built.
            this.SetUnqualifiedSamAccountName(adSearch);

            ADObject adObject = null;
            try
            {
                if (adSearch.SearchFilter.IsLocal)
                {
                    adObject = adSearch.GetLocalUser();                
                }
                else
                {
                    adObject = adSearch.GetObject();
                }
            }
            catch (ADException e)
            {
                tracer.Error("GetUser() - ADException caught", e);
                throw;
            }            
            
            if (adObject == null)
            {
                return null;
            }

            //Mark an object of class group as group
            if ((adObject.ObjectClass != null) && (adObject.ObjectClass.ToLower().Equals("group")))
            {                
                adObject.IsGroup = true;                
            }

            return adObject;
        }
        #endregion

        #region Private methods - Locations

        /// <summary>
        /// Gets a location (a domain or a container, such as an OU) using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject</returns>        
        private ADObject GetLocation(IADSearch adSearch)
        {   
            bool scopeCacheEverything = false;
            // With no search root, objects whose class or name comes back empty are treated as
            // domains and named after their domain value.
            if (adSearch.SearchFilter.SearchRoot == null)
            {
                //Special condition when no scope is specified, in which it will search
                //for ALL OUs and Entries in the domain, unless we add the domain context back
                scopeCacheEverything = true;
            }
            
            // Locations cover OUs, builtin domains, generic containers, lost-and-found and
            // domains.
            adSearch.Categories.Add("organizationalUnit");
            adSearch.Categories.Add("builtinDomain");
            adSearch.Categories.Add("container");
            adSearch.Categories.Add("lostAndFound");
            adSearch.Categories.Add("domain");


            ADObject adObject = adSearch.GetObject();
            if (adObject == null)
            {
                return null;
            }

            if ((adObject.ObjectClass == null) && (scopeCacheEverything))
            {
                adObject.ObjectClass = "domain";
            }
            if ((adObject.Attributes.GetAttribute(ADAttributeType.Name) == null) && (scopeCacheEverything) && (adObject.Domain != null))
            {
                adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, adObject.Domain));
            }


            return adObject;
        }

        /// <summary>
        /// Gets locations (domains or containers, such as an OU) using the specified ADSearch instance
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection of ADObject</returns>        
        private ADObjectCollection GetLocations(IADSearch adSearch)
        {
            bool scopeCacheEverything = false;
            if (adSearch.SearchFilter.SearchRoot == null)
            {
                //Special condition when no scope is specified, in which it will search
                //for ALL OUs and Entries in the domain, unless we add the domain context back
                scopeCacheEverything = true;
            }
            
            adSearch.Categories.Add("organizationalUnit");
            adSearch.Categories.Add("builtinDomain");
            adSearch.Categories.Add("container");
            adSearch.Categories.Add("lostAndFound");
            adSearch.Categories.Add("domain");

            ADObjectCollection adObjects_OrganizationalUnits = adSearch.GetObjects();
            if (adObjects_OrganizationalUnits == null)
            {
                return null;
            }

            
            foreach (ADObject adObject in adObjects_OrganizationalUnits)
            {
                if ((adObject.ObjectClass == null) && (scopeCacheEverything))
                {
                    adObject.ObjectClass = "domain";
                }
                if ((adObject.Attributes.GetAttribute(ADAttributeType.Name) == null) && (scopeCacheEverything) && (adObject.Domain != null))
                {
                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, adObject.Domain));
                }
            }
    
            return adObjects_OrganizationalUnits;
        }
        #endregion

        #region Private methods - Trusted Domains

        /// <summary>
        /// Gets a list of trusted domains
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>Collection of ADObjects</returns>        
        private ADObjectCollection GetTrustedDomains(IADSearch adSearch)
        {
            ADObjectCollection adObjects = null;

            try
            {
                // Failures are logged and yield null rather than being rethrown, unlike the user
                // and group lookups.
                adObjects = adSearch.GetAllTrustedDomains();
            }
            catch (ADException e)
            {
                tracer.Error("GetTrustedDomains() - ADException caught", e);
                
            }

            return adObjects;
        }

        /// <summary>
        /// Gets a specific trusted domain by name, extracted from the search filter added by the client
        /// </summary>
        /// <param name="adSearch">ADSearch instance</param>        
        /// <returns>ADObject</returns>        
        private ADObject GetTrustedDomain(IADSearch adSearch)
        {
            ADObject adObject = null;
            
            // Only the name attribute of the filter is used; without it no lookup is made and null
            // is returned.
            ADAttribute nameAttribute = adSearch.SearchFilter.Attributes.GetAttribute(ADAttributeType.Name);
            string domainName = (nameAttribute != null) ? nameAttribute.Value : null;

            if (domainName != null)
            {
                //Remove wildcard that was added by the search filter, if any
                if (domainName.EndsWith("*"))
                {
                    char[] tokens = { '*' };
                    domainName = domainName.TrimEnd(tokens);
                }

                try
                {
                    adObject = adSearch.GetTrustedDomain(domainName);
                }
                catch (ADException e)
                {
                    tracer.Error("GetTrustedDomain() - ADException caught", e);                    
                }
            }

            return adObject;
        }        
        #endregion

        #region Private methods - Helper

        /// <summary>
        /// Gets an ip address from a port name string
        /// </summary>
        /// <param name="portName">String port name</param>
        /// <returns>IPAdress, or null if none could be found</returns>
        private IPAddress GetIpFromPort(String portName)
        {
            if (portName == null)
            {
                return null;
            }

            IPAddress ip = null;

            try
            {
                IPAddress parsedIp;

                // Pure IPv6 literals are returned at once. IPv4 strings, and names that merely
                // contain an address, go through the prefix stripping below.
                if (IPAddress.TryParse(portName, out parsedIp) && parsedIp.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    //Looks like a valid V6 address so simply return the ip address
                    return parsedIp;
                }
                else
                {
                    //Strip a known prefix in front of the ip address
                    if (portName.ToLower().StartsWith("ip_"))
                    {
                        portName = portName.Remove(0, 3);
                    }
                    else if (portName.ToLower().StartsWith("mt:"))
                    {
                        portName = portName.Remove(0, 3);
                    }
                    else
                    {
                        int index = portName.ToLower().IndexOf("ip_");
                        if (index != -1)
                        {
                            portName = portName.Remove(0, (index + 3));
                        }
                    }
                    char[] tokens = { '-', ':', '_', ' ' };

                    //The length of the ip address is never going to be less than 6, so simply start the next IndexOfAny method
                    //at that position so can eliminate any accidental matches before the start of ip address appears.
                    int end = portName.IndexOfAny(tokens, 6);
                    if (end != -1)
                    {
                        portName = portName.Remove(end, portName.Length - end);
                    }

                    // Parse throws FormatException on a host name; the catch returns null, and the
                    // callers then store the port name as a DNS host name.
                    ip = IPAddress.Parse(portName);
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (FormatException)
            {
            }
            
            return ip;
        }

        /// <summary>
        /// Sets SAMAccountName if the SAM account name indicates a fully qualified domain account name ex: corp.example\user
        /// 
        /// The search root is appended to GC: and the samname value is replaced with the actual value
        /// </summary>
        /// <param name="search">IADSearch search</param>
        private void SetUnqualifiedSamAccountName(IADSearch search)
        {
            try
            {
                //If the SAM Account Name is defined in the search filter, then, remember the SearchRoot, which is the domain
                ADAttribute attribute = search.SearchFilter.Attributes.GetAttribute(ADAttributeType.SAMAccountName);
                if (attribute != null)
                {
                    //Split the domain from the account name
                    int index = attribute.Value.IndexOf("\\");
                    if (index == -1)
                    {
                        index = attribute.Value.IndexOf("/");
                    }
                    if (index != -1)
                    {
                        string domain = attribute.Value.Substring(0, index);
                        index++;
                        attribute.Value = attribute.Value.Substring(index, (attribute.Value.Length - index));

                        //Set global catalog search scope
                        if (search.SearchFilter.SearchRoot == null)
                        {
                            search.SearchFilter.SearchRoot = "GC://" + domain;
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Sets the MemberOf group to have the local computer name in front of the group name
        /// </summary>
        /// <param name="groups">StringCollection containing group names to set local</param>
        private void SetMemberOfLocal(StringCollection groups)
        {       
            if (groups == null)
            {
                return;
            }
            
            char[] tokens = { '/', '\\' };
            for(int i = 0; i < groups.Count; i++)
            {
                try
                {
                    int index = groups[i].IndexOfAny(tokens);
                    // An index of 0, a leading separator, prepends the machine name like an
                    // unprefixed name does.
                    if (index > 0)
                    {
                        // For example "DOM\Admins" on machine "PC1" becomes "PC1\Admins".
                        string prefix = groups[i].Substring(0, index);                        
                        // Replace swaps every occurrence of the prefix, not only the leading one.
                        // If the prefix also appears later in the name, that part changes too.
                        groups[i] = groups[i].Replace(prefix, Environment.MachineName);
                    }
                    else
                    {
                        // An unqualified name such as "Users" becomes "PC1\Users".
                        groups[i] = Environment.MachineName + "\\" + groups[i];
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (IndexOutOfRangeException)
                {
                }
                catch (NullReferenceException)
                {
                }

            }
        }
#endregion
    }
}
