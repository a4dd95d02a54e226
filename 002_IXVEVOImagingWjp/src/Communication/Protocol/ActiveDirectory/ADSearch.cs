using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;



namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// One instance holds one search configuration: filter, scope, referral option, categories and
    /// credential. Every public query reads that same state, and several write back into it:
    /// GetObjects stores the discovered SearchRoot on the filter, GetObject sets SizeLimit, and the
    /// search and domain paths update the credential's State.
    /// </summary>
    public class ADSearch : ADSearchBase, IADSearch
    {
        /// <summary>
        /// Per-type tracer. Every failure path below logs through it before rethrowing, wrapping or
        /// swallowing the exception, so the log is often the only trace of a swallowed error.
        /// </summary>
        private IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ITracer tracer =
            IXVEVO.Imaging.Wjp.Sdk.Core.Framework.InstrumentationFactory.CreateTracer(typeof(ADSearch));
        /// <summary>
        /// Optional alternate credential. When it is null, all directory access runs under the
        /// process identity. When it is set, it is used for every non-local DirectoryEntry bind and
        /// for the second attempt after an authentication or operations error, and its State is set
        /// to Worked after a completed search or Failed after a logon failure.
        /// </summary>
        private ActiveDirectoryCredential cred = null;
        /// <summary>
        /// Replaced by an empty ADSearchFilter in the constructor when none is supplied, because
        /// the public methods read SearchRoot, Attributes, IsLocal and SizeLimit from it without a
        /// null check.
        /// </summary>
        private ADSearchFilter searchFilter = null;
        /// <summary>
        /// objectCategory values. In directory searches each becomes an (objectCategory=x) term,
        /// and several are OR-ed together. When enumerating local children they become schema
        /// filters. The exact entries "printQueue" and "computer" also add extra attributes to
        /// load.
        /// </summary>
        StringCollection categories = new StringCollection();
		/// <summary>
		/// Default scope; the constructor overwrites it with the value it is given.
		/// </summary>
		SearchScope searchScope = SearchScope.Subtree;
        /// <summary>
        /// Default referral option; the constructor overwrites it as well, and the value is passed
        /// straight to DirectorySearcher.ReferralChasing.
        /// </summary>
        ReferralChasingOption referralChasing = ReferralChasingOption.All;

        /// <summary>
        /// Selects, inside GetDomains and its helpers, whether to list the domains of a forest or
        /// the trust relationships of the current and root domains.
        /// </summary>
        private enum DomainType { Domain, TrustedDomain };

        #region public methods & properties
        /// <summary>
        /// Exposes the same object as cred. The error paths read it through this property and set
        /// its State, so swapping it between calls changes which account the retries use.
        /// </summary>
        public ActiveDirectoryCredential ADCred
        {
            get { return cred; }
            set { cred = value; }
        }

        /// <summary>
        /// Replacing the filter also replaces its SearchRoot, so the next GetObjects call
        /// rediscovers a root if the new filter has none.
        /// </summary>
        public ADSearchFilter SearchFilter
        {
            get { return searchFilter; }
            set { searchFilter = value; }
        }

        /// <summary>
        /// Returns the live collection rather than a copy, so callers add categories to it directly
        /// before searching, and later searches see those additions.
        /// </summary>
        public StringCollection Categories
        {
            get { return categories; }
        }

        /// <summary>
        /// Passed unchanged to DirectorySearcher.SearchScope by the directory search. The
        /// local-user methods enumerate direct children and ignore it.
        /// </summary>
        public SearchScope SearchScope
        {
            get { return searchScope; }
            set { searchScope = value; }
        }

        /// <summary>
        /// Used only by the DirectorySearcher path. The domain and trust lookups do not read it.
        /// </summary>
        public ReferralChasingOption ReferralChasing
        {
            get { return referralChasing; }
            set { referralChasing = value; }
        }

        /// <summary>
        /// Stores the configuration without contacting the directory; the search root is resolved
        /// lazily on the first GetObjects call. The credential may be null, which makes every bind
        /// and lookup run under the process identity.
        /// </summary>
        public ADSearch(ADSearchFilter searchFilter, SearchScope searchScope, ReferralChasingOption referralChasing, ActiveDirectoryCredential cred)
        {
            if (searchFilter != null)
            {
                this.searchFilter = searchFilter;
                // this sets the searchroot on the filter to whatever the filter 
                // has as a search root
                this.searchFilter.SearchRoot = searchFilter.SearchRoot;
            }
            else
            {
                // An empty filter keeps later property reads on searchFilter from throwing when
                // the caller passed null.
                this.searchFilter = new ADSearchFilter();
            }
            this.searchScope = searchScope;
            this.referralChasing = referralChasing;
            this.cred = cred;
        }

        /// <summary>
        /// Returns null both when no search root can be found and when the search matches nothing,
        /// because GetObjectsNoExceptionHandling creates its collection only on the first hit. A
        /// discovered root is stored on the filter, so later calls on this instance skip discovery.
        /// GetSearchRoot itself may throw ActiveDirectoryAuthenticationException or ADException
        /// before any search runs.
        /// </summary>
        public ADObjectCollection GetObjects()
        {
            // If we don't have a search root, try to get one
            if (searchFilter.SearchRoot == null)
            {
                // Try to get a serach root
                searchFilter.SearchRoot = GetSearchRoot();
            }

            // If we have a search root
            if (searchFilter.SearchRoot != null)
            {
                // Logs the full root path, for example an LDAP path to the forest root, so the log
                // shows which of the discovery techniques supplied it.
                tracer.Info("GetObjects() - Using SearchRoot = " + searchFilter.SearchRoot);
            }
            else
            {
                // we don't have one, tell the world we screwed up.
                tracer.Info("GetObjects() - COULD NOT get a search root !");
                // The caller cannot tell this null from a search that found nothing; only the
                // trace message separates the two cases.
                return null;
            }

            ADObjectCollection results = null;
            // COM errors from the bind or the search are sorted by masking ErrorCode with
            // ERROR_BITMASK and comparing the result with the named error constants. Every branch
            // except the swallowed NotSupportedException ends in a throw or in the null that
            // results stays at.
            try
            {
                // search for the objects
                results = GetObjectsNoExceptionHandling();
            }
            catch (COMException ce)
            {
                // Logged before classification so the raw HRESULT is kept even when it is later
                // wrapped in an ADException.
                tracer.Error("GetObjects() - COMException caught,ErrorCode : " + ce.ErrorCode.ToString());

                // The extended error is only available on DirectoryServicesCOMException. For a
                // plain COMException it stays 0, and the logon test then rests on the masked
                // ErrorCode.
                int extendedErrorCode = 0;
                DirectoryServicesCOMException dsce = ce as DirectoryServicesCOMException;
                if (dsce != null)
                {
                    extendedErrorCode = dsce.ExtendedError;
                }
                // check the error code
                if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_LOGON_FAILURE || extendedErrorCode == SEC_E_LOGON_DENIED)
                {
                    // A logon failure is recognised either from the masked HRESULT or from the
                    // extended directory error code, since the bind can report a rejected password
                    // either way.
                    tracer.Error("GetObjects() - Logon failure: unknown user name or bad password.", ce);
                    if (ADCred != null)
                    {
                        // Marks the credential as rejected so code holding the same
                        // ActiveDirectoryCredential can see that it did not work.
                        ADCred.State = CredentialState.Failed;
                    }
                    StringCollection domains = new StringCollection();
                    if (searchFilter != null && searchFilter.SearchRoot != null)
                    {
                        domains.Add(GetDomainString(searchFilter.SearchRoot));
                        throw new ActiveDirectoryAuthenticationException(domains);
                    }
                }
                else if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_DS_OPERATIONS_ERROR)
                {
                    // An operations error is treated as an authentication problem only when no
                    // credential was supplied, meaning the process identity lacked access. With a
                    // credential it is wrapped as a general ADException.
                    tracer.Error("GetObjects() - An operations error occurred.", ce);
                    if (ADCred == null)
                    {
                        StringCollection domains = new StringCollection();
                        if (searchFilter != null && searchFilter.SearchRoot != null)
                        {
                            domains.Add(GetDomainString(searchFilter.SearchRoot));
                            throw new ActiveDirectoryAuthenticationException(domains);
                        }
                    }
                    else
                    {
                        throw new ADException("COMException in GetObjects()", ce);
                    }
                }
                else if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_DS_SERVER_DOWN)
                {
                    // Server-down is logged at Info with a DNS hint and then wrapped like any
                    // other COM failure.
                    tracer.Info("GetObjects() - The server is not operational -- Check your DNS suffix search list");
                    throw new ADException("COMException in GetObjects()", ce);
                }
                else
                {
                    // Every other COM error code is wrapped, and the original COMException is kept
                    // as the inner exception.
                    throw new ADException("COMException in GetObjects()", ce);
                }

            }
            catch (NotSupportedException nsEx)
            {
                // NotSupportedException is only logged. Results stays null, so the caller sees the
                // same null as for an empty search.
                tracer.Warning("NotSupportedException occurred in GetObjects()", nsEx);
            }

            // Null here means no match, a swallowed NotSupportedException, or a missing root
            // handled above. Otherwise the collection holds at least one object.
            return results;

        }


        /// <summary>
        /// Sets SizeLimit to 1 on the shared filter before searching and never restores it. A later
        /// GetObjects call on this instance therefore also returns at most one result unless the
        /// caller resets the limit. GetObjects exceptions propagate unchanged.
        /// </summary>
        public ADObject GetObject()
        {
            // Find one Object.
            searchFilter.SizeLimit = 1;
            // All root discovery and error mapping happen inside GetObjects, so this method
            // inherits its exceptions and its null results.
            ADObjectCollection aDObjectCollection = this.GetObjects();

            // get the first object found.
            ADObject result = null;
            if (aDObjectCollection != null)
            {
                // A non-null collection always holds at least one object, because
                // GetObjectsNoExceptionHandling creates it immediately before its first Add, so
                // index 0 exists.
                result = aDObjectCollection[0];
            }
            

            // some last minute checks
            if (result != null)
            {
                // make sure domain is filled in
                if (result.Domain == null)
                {
                    // Fallback for a result whose Domain was not set during the search. The DN
                    // gives the full dotted name, for example
                    // "CN=Ann,OU=Staff,DC=corp,DC=example,DC=com" gives "corp.example.com".
                    ADAttribute attr = result.Attributes.GetAttribute(ADAttributeType.DistinguishedName);
                    if (attr != null)
                    {
                        result.Domain = GetDomainFromDN(attr.Value);
                    }
                    if (result.Domain == null)
                    {
                        // If the DN gave nothing, the first DC label of the ADsPath is used.
                        // GetDomainString falls back to Environment.UserDomainName, so Domain is
                        // non-null after this for any non-null AdsPath.
                        result.Domain = GetDomainString(result.AdsPath);
                    }
                }
                // Handing the credential to the result lets later operations on that object bind
                // with the same account.
                result.ADCred = cred;  // we use this all the time so give it to the object
            }

            return result;

        }


        /// <summary>
        /// Gets a collection LocalUser or ADUser Objects on the local machine the code is running on.
        /// Ex. If a Local User was Querying a list of users , this would return a collection of local users
        /// GetLocalUsers() doesn't work remoted
        /// </summary>
        /// <returns>A collection of LocalUsers or ADUsers Objects</returns>
        public ADObjectCollection GetLocalUsers()
        {

            // Unlike GetObjects, this does not try to discover a root, so the caller must set
            // SearchRoot on the filter first.
            if (searchFilter.SearchRoot == null)
            {
                return null;
            }

            ADObjectCollection aDObjectCollection = null;

            // The bind is outside any try, so a bad credential or unreachable path throws the
            // COMException from GetDirectoryEntryAuthenticated straight to the caller.
            using (DirectoryEntry aDSearchRootDE = GetDirectoryEntryAuthenticated(searchFilter.SearchRoot))
            {
                // Schema filters are added only when the normalised path is not exactly
                // NT_PROVIDER. The comparison is an ordinal, case-sensitive Equals, so other
                // spellings of that path still get the filters.
                if ((aDSearchRootDE.Path == null) || (!aDSearchRootDE.Path.Equals(NT_PROVIDER)))
                {
                    // SchemaFilter limits the enumerated children to these schema class names, for
                    // example only "user" entries.
                    foreach (string objCategory in categories)
                    {
                        aDSearchRootDE.Children.SchemaFilter.Add(objCategory);
                    }
                }
                // Each child is a separate DirectoryEntry. It is disposed after its values are
                // copied into the ADObject, and children skipped by the name test are left to
                // enumeration cleanup.
                foreach (DirectoryEntry child in aDSearchRootDE.Children)
                {
                    // Get the Name
                    ADAttribute sAMAccountNameAttribute = searchFilter.Attributes.GetAttribute(ADAttributeType.SAMAccountName);
                    if (sAMAccountNameAttribute != null)
                    {
                        if (sAMAccountNameAttribute.Value != null)
                        {
                            // A bare "*" matches every name, so such children are all listed.
                            if (sAMAccountNameAttribute.Value.Equals("*"))
                            {
                            }
                            else
                            {
                                // strip off any * in the name because it didn't get filtered somewhere else
                                string modSAMAccountName = sAMAccountNameAttribute.Value;
                                // Only a single trailing "*" is removed: "adm*" becomes "adm". For
                                // "a*b" or "ab**" the first "*" is not the last character, so the
                                // value is matched with its asterisks included.
                                if (sAMAccountNameAttribute.Value.IndexOf("*") == (sAMAccountNameAttribute.Value.Length - 1) && sAMAccountNameAttribute.Value.Length > 1)
                                {
                                    modSAMAccountName = sAMAccountNameAttribute.Value.Substring(0, (sAMAccountNameAttribute.Value.Length - 1));
                                }
                                // look for a match
                                if (child.Path.ToLower().IndexOf(modSAMAccountName.ToLower()) == -1)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    // Create and fill in an ADObject to add to the the collection we return	
                    ADObject adObject = new ADObject(child.Path);
                    // The schema class name is the first guess for ObjectClass. A non-null
                    // "objectclass" property read below replaces it.
                    adObject.ObjectClass = child.SchemaClassName;

                    StringCollection groups = null;
                    // Each property is read through PropertyValueCollection.Value, which is null
                    // when the entry has no value, so missing attributes are skipped rather than
                    // stored as empty.
                    if (child.Properties != null)
                    {
                        if (child.Properties["samAccountName"].Value != null)
                        {
                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, (string)child.Properties["samAccountName"].Value));
                        }
                        if (child.Properties["name"].Value != null)
                        {
                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, (string)child.Properties["name"].Value));
                        }
                        if (child.Properties["location"].Value != null)
                        {
                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Location, (string)child.Properties["location"].Value));
                        }
                        if (child.Properties["description"].Value != null)
                        {
                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Comment, (string)child.Properties["description"].Value));
                        }
                        if (child.Properties["objectclass"].Value != null)
                        {
                            // The property value replaces SchemaClassName here. GetLocalUser
                            // applies the two sources in the opposite order.
                            adObject.ObjectClass = (string)child.Properties["objectclass"].Value;
                        }


                        if (child.Properties["distinguishedname"].Value != null)
                        {
                            string value = (string)child.Properties["distinguishedname"].Value;
                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.DistinguishedName, value));
                            // A distinguished name gives the dotted domain directly and also makes
                            // the later path-based fallback unnecessary.
                            adObject.Domain = GetDomainFromDN(value);
                        }

                        // Get the groups that the object is a member of
                        if (child.Properties.Contains("memberOf"))
                        {
                            foreach (string memberOfGroup in child.Properties["memberOf"])
                            {
                                if (groups == null)
                                {
                                    groups = new StringCollection();
                                }
                                groups.Add(memberOfGroup);
                            }
                        }
                    }

                    // If the groups still couldn't be found, try one more way
                    if (groups == null)
                    {
                        // get the MemberOf
                        try
                        {
                            // The NetApi lookup uses the samAccountName or name just stored on the
                            // object, plus its Domain for non-local objects.
                            groups = GetObjectGroupsNetApi(adObject);
                        }
                        catch (COMException ce)
                        {
                            // Only COMException is caught here. The entry is still added with no
                            // MemberOf, and other exception types propagate out of the loop and
                            // abandon the collection built so far.
                            tracer.Error("COMException in GetLocalUsers(). Object may not be valid,ErrorCode : " + ce.ErrorCode.ToString(), ce);
                        }
                    }
                    if (groups != null)
                    {
                        adObject.MemberOf = groups;
                    }

                    // The collection is created lazily, so a null return means no child passed the
                    // name test, or the root had no children.
                    if (aDObjectCollection == null)
                    {
                        aDObjectCollection = new ADObjectCollection();
                    }

                    // If domain is still null, get it out of the ADsPath
                    if (adObject.Domain == null)
                    {
                        adObject.Domain = GetDomainString(child.Path);
                    }
                    // IsLocal is copied from the filter, so every result of one call carries the
                    // same flag. GetObjectGroupsNetApi relies on it to choose the local-group API.
                    adObject.IsLocal = searchFilter.IsLocal;
                    adObject.ADCred = cred;
                    if (child != null)
                    {
                        // Every value needed later has already been copied into adObject, so
                        // disposing the child here releases its COM object without affecting the
                        // result.
                        child.Dispose();
                    }
                    aDObjectCollection.Add(adObject);
                }// done going through children
            }//dispose

            return aDObjectCollection;

        }



        /// <summary>
        /// Finds one account under the search root by name or SID. With IsLocal set, the name is
        /// looked up as a direct child of the root. Otherwise, name and SID are converted through
        /// NTAccount and SecurityIdentifier translation, and the result's path is the root's path.
        /// Returns null when nothing resolves or the root is unset.
        /// </summary>
        public ADObject GetLocalUser()
        {

            if (searchFilter.SearchRoot == null)
            {
                return null;
            }

            ADObject adObject = null;
            DirectoryEntry foundEntry = null;
            // The bind sits outside the try below, so its COMException reaches the caller. Only
            // failures after the bind are logged and swallowed.
            using (DirectoryEntry de = GetDirectoryEntryAuthenticated(searchFilter.SearchRoot))
            {
                try
                {
                    // Here schema filters are always added, with no NT_PROVIDER exception as in
                    // GetLocalUsers.
                    foreach (string objCategory in categories)
                    {
                        de.Children.SchemaFilter.Add(objCategory);
                    }

                    // Check if search contains a name
                    ADAttribute sAMAccountNameAttribute = searchFilter.Attributes.GetAttribute(ADAttributeType.SAMAccountName);
                    if (sAMAccountNameAttribute != null)
                    {
                       if (this.searchFilter.IsLocal)
                       {
                           // Children.Find looks for an exact child name, with no wildcard
                           // handling. A failed lookup surfaces as one of the exceptions caught
                           // below, leaving foundEntry null.
                           foundEntry = de.Children.Find(sAMAccountNameAttribute.Value);
                       }
                       else
                       {
                           // For non-local searches, the name is converted to a SID through
                           // Windows account translation. A successful mapping is enough to build
                           // the object, with no directory read.
                           NTAccount ntAccount = new NTAccount(sAMAccountNameAttribute.Value);
                           if (ntAccount != (NTAccount)null)
                           {
                               try
                               {
                                   // Translate throws IdentityNotMappedException for an unknown
                                   // name. That is caught just below, so the method returns null
                                   // instead of failing.
                                   SecurityIdentifier securityIdentifier = (SecurityIdentifier)ntAccount.Translate(typeof(SecurityIdentifier));
                                   if (securityIdentifier != (SecurityIdentifier)null)
                                   {
                                       // Found an object, create an ADObject
                                       adObject = new ADObject(de.Path);
                                       adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Sid, securityIdentifier.ToString()));
                                       adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, ntAccount.Value));
                                       // The class is fixed to "user" whatever kind of account the
                                       // name resolved to, since translation gives only a SID.
                                       adObject.ObjectClass = "user";
                                       adObject.IsLocal = searchFilter.IsLocal;
                                   }
                               }
                               catch (IdentityNotMappedException inmex)
                               {
                                   tracer.Warning("IdentityNotMappedException in GetLocalUser()", inmex);
                               }
                               catch (SystemException sEx)
                               {
                                   tracer.Warning("SystemException in GetLocalUser()", sEx);
                               }
                           }
                       }
                    }

                    // Check if search contains an sid
                    ADAttribute sidAttribute = searchFilter.Attributes.GetAttribute(ADAttributeType.Sid);
                    if (sidAttribute != null)
                    {
                        // A SID string in the "S-1-5-..." form is parsed here. The constructor
                        // throws ArgumentException for a malformed string, and that type is not
                        // among the catch clauses below.
                        SecurityIdentifier securityIdentifier = new SecurityIdentifier(sidAttribute.Value);
                        if (securityIdentifier != (SecurityIdentifier)null)
                        {
                            try
                            {
                                // The reverse translation gives a "DOMAIN\name" style account
                                // value, which is stored as the SAMAccountName.
                                NTAccount ntAccount = (NTAccount)securityIdentifier.Translate(typeof(NTAccount));
                                if (ntAccount != (NTAccount)null)
                                {
                                    // Found an object, create an ADObject
                                    adObject = new ADObject(de.Path);
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, ntAccount.Value));
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Sid, securityIdentifier.ToString()));
                                    adObject.ObjectClass = "user";
                                    adObject.IsLocal = searchFilter.IsLocal;
                                }
                            }
                            catch (IdentityNotMappedException inmex)
                            {
                                tracer.Warning("IdentityNotMappedException in GetLocalUser()", inmex);
                            }
                            catch (SystemException sEx)
                            {
                                tracer.Warning("SystemException in GetLocalUser()", sEx);
                            }
                        }
                    }
                }
                catch (DirectoryServicesCOMException dsc)
                {
                    // Every failure inside the try is only logged at Warning level. The method
                    // then continues with whatever adObject or foundEntry it already had.
                    tracer.Warning("DirectoryServicesCOMException in GetLocalUser(),ExtendedErrorCode : " + dsc.ExtendedError.ToString(), dsc);
                }
                catch (COMException comEx)
                {
                    tracer.Warning("COMException in GetLocalUser(),ErrorCode : " + comEx.ErrorCode.ToString(), comEx);
                }
                catch (NotSupportedException nsEx)
                {
                    tracer.Warning("NotSupportedException in GetLocalUser()", nsEx);
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    tracer.Warning("UnauthorizedAccessException in GetLocalUser()", uaEx);
                }
            }
            // FIGURE OUT GROUPS
            if (adObject == null && foundEntry != null)
            {
                // We found the object in children
                adObject = new ADObject(foundEntry.Path);

                StringCollection groups = null;
                if (foundEntry.Properties != null)
                {
                    if (foundEntry.Properties["samAccountName"].Value != null)
                    {
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, (string)foundEntry.Properties["samAccountName"].Value));
                    }
                    if (foundEntry.Properties["name"].Value != null)
                    {
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, (string)foundEntry.Properties["name"].Value));
                    }
                    if (foundEntry.Properties["location"].Value != null)
                    {
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Location, (string)foundEntry.Properties["location"].Value));
                    }
                    if (foundEntry.Properties["description"].Value != null)
                    {
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Comment, (string)foundEntry.Properties["description"].Value));
                    }
                    if (foundEntry.Properties["distinguishedname"].Value != null)
                    {
                        string value = (string)foundEntry.Properties["distinguishedname"].Value;
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.DistinguishedName, value));
                        adObject.Domain = GetDomainFromDN(value);
                    }
                    if (foundEntry.Properties["objectclass"].Value != null)
                    {
                        adObject.ObjectClass = (string)foundEntry.Properties["objectclass"].Value;
                    }

                    // As in GetLocalUsers, each memberOf value is collected, and a missing
                    // property leaves groups null for the NetApi fallback.
                    if (foundEntry.Properties.Contains("memberOf"))
                    {
                        foreach (string memberOfGroup in foundEntry.Properties["memberOf"])
                        {
                            if (groups == null)
                            {
                                groups = new StringCollection();
                            }
                            groups.Add(memberOfGroup);
                        }
                    }
                }


                // If the groups still couldn't be found, try one more way
                if (groups == null)
                {
                    // get the MemberOf
                    try
                    {
                        // The fallback uses the samAccountName or name read from the entry. A
                        // COMException is logged and the object is returned without groups.
                        groups = GetObjectGroupsNetApi(adObject);
                    }
                    catch (COMException ce)
                    {
                        tracer.Error("COMException in GetLocalUser(). Object may not be valid,ErrorCode : " + ce.ErrorCode.ToString(), ce);
                    }
                }
                if (groups != null)
                {
                    adObject.MemberOf = groups;
                }

                // class name
                adObject.ObjectClass = foundEntry.SchemaClassName;
                adObject.IsLocal = searchFilter.IsLocal;
                if (foundEntry != null)
                {
                    // The found child is disposed once its values are copied. Setting the local to
                    // null matches its use as a "not yet handled" marker.
                    foundEntry.Dispose();
                    foundEntry = null;
                }
            }

            if (adObject != null)
            {
                // If domain is still null, get it out of the ADsPath
                if (adObject.Domain == null)
                {
                    // Objects built by translation have the root path as AdsPath, so their domain
                    // comes from that root. A WinNT-style root yields its host name.
                    adObject.Domain = GetDomainString(adObject.AdsPath);
                }
                adObject.ADCred = cred;  // we use this all the time so give it to the object
            }


            // Null means the root was unset, no name or SID was given, or every lookup failed and
            // was logged.
            return adObject;
        }
        /// <summary>
        /// Gets a collection of group objects that correspond to groups that the currently logged in user
        /// on the local machine is a member of.
        /// GetGroups() doesn't work remoted
        /// </summary>
        /// <returns>members of the group</returns>
        public StringCollection GetGroups()
        {
            // This function retrieves group Membership for user and his domain

            StringCollection strCollection = new StringCollection();


            // Returns an empty collection rather than null, unlike the other lookups, so callers
            // can iterate without a null check.
            if (searchFilter.SearchRoot == null)
            {
                // we never found the search root propertly.
                return strCollection;
            }

            try
            {
                // go to the object..
                using (DirectoryEntry deUsr = GetDirectoryEntryAuthenticated(searchFilter.SearchRoot))
                {

                    // tokenGroups holds group SIDs in binary form, and ExpandTokenGroups converts
                    // each one to a SecurityIdentifier.
                    IdentityReferenceCollection idReferenceCollection = ExpandTokenGroups(deUsr);

                    // Translate without forceSuccess leaves SIDs that cannot be mapped as
                    // SecurityIdentifier entries. The "as NTAccount" test below skips them instead
                    // of failing.
                    IdentityReferenceCollection coll =
                        idReferenceCollection.Translate(typeof(NTAccount));

                    foreach (IdentityReference iRef in coll)
                    {
                        NTAccount myAccount;
                        myAccount = iRef as NTAccount;
                        if (myAccount != (NTAccount)null)
                        {
                            // StringCollection.Contains compares with string equality, so names
                            // differing only by case are both kept.
                            if (!strCollection.Contains(myAccount.Value))
                            {
                                strCollection.Add(myAccount.Value);
                            }
                        }
                    }
                }
            }
            catch (COMException ce)
            {
                tracer.Error("GetGroups() - COMException caught,ErrorCode : " + ce.ErrorCode.ToString());

                // check the error code
                if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_LOGON_FAILURE)
                {
                    tracer.Error("GetGroups() Logon failure: unknown user name or bad password.", ce);
                    if (ADCred != null)
                    {
                        ADCred.State = CredentialState.Failed;
                    }
                    StringCollection domains = new StringCollection();
                    if (searchFilter.SearchRoot != null)
                    {
                        domains.Add(GetDomainString(searchFilter.SearchRoot));
                        // As in GetObjects, the exception names the first DC label of the search
                        // root, for example "corp".
                        throw new ActiveDirectoryAuthenticationException(domains);
                    }
                }
                else if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_DS_OPERATIONS_ERROR)
                {
                    tracer.Error("GetGroups() An operations error occurred.", ce);
                    if (ADCred == null)
                    {
                        StringCollection domains = new StringCollection();
                        if (searchFilter.SearchRoot != null)
                        {
                            domains.Add(GetDomainString(searchFilter.SearchRoot));
                            throw new ActiveDirectoryAuthenticationException(domains);
                        }
                    }
                    else
                    {
                        // With a credential present, an operations error is a general failure, not
                        // an authentication one.
                        throw new ADException("COMException in GetGroups()", ce);
                    }
                }
                else if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_DS_SERVER_DOWN)
                {
                    tracer.Info("GetGroups() - The server is not operational -- Check your DNS suffix search list");
                    throw new ADException("COMException in GetGroups()", ce);
                }
                else
                {
                    throw new ADException("COMException in GetGroups()", ce);
                }
            }

            // Holds every translated group name in token order, with duplicates removed.
            return strCollection;
        }


        /// <summary>
        /// Returns a collection of ADObjects of Domains the current logged in user is joined to.
        /// </summary>
        /// <returns>A collection of ADObjects </returns>
        public ADObjectCollection GetAllDomains()
        {
            // Lists the domains of the current domain's forest merged with those of the forest
            // root domain's forest, deduplicated in GetDomains.
            return GetDomains(DomainType.Domain);
        }



        /// <summary>
        /// Returns a collection of ADObjects for trusting domains. 
        /// </summary>
        /// <returns>A collection of ADObjects Objects</returns>
        public ADObjectCollection GetAllTrustedDomains()
        {
            // Lists the accepted trusts of the current domain and of the forest root domain,
            // merged the same way.
            return GetDomains(DomainType.TrustedDomain);
        }


        /// <summary>
        /// Returns a domain object if the targetDomain Name can be found. It first tries without
        /// credentials and, if that fails with an authentication or operations error, tries again
        /// with the credentials that were supplied.
        /// </summary>
        /// <param cref = "string" name="targetDomainName">Target domain's name </param>
        /// <returns>A domain object or null if it can't match the target domain name</returns>
        public ADObject GetDomain(string targetDomainName)
        {
            // A null name returns null without contacting the directory.
            if (targetDomainName == null)
            {
                return null;
            }

            tracer.Debug("Trying to GetDomain(" + targetDomainName + ")");
            ADObject adObject = null;
            // The first failure is kept and handled outside the catch so the credential retry can
            // run with its own exception handling.
            Exception ex = null;
            DirectoryContext dc = null;
            try
            {

                // The first attempt uses the target name with the process identity.
                dc = new DirectoryContext(DirectoryContextType.Domain, targetDomainName);
                adObject = GetDomain(dc);
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetDomain()", e);
                ex = (Exception)e;
            }
            // we could not ever find a domain
            if (ex != null)
            {
                // Only authentication and operations errors lead to a credential retry or an
                // authentication exception. Any other failure goes to the else branch below.
                if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                {
                    // try it again with credentials
                    if (ADCred != null)
                    {
                        tracer.Debug("GetDomain() 1st try failed, trying credentials");
                        try
                        {
                            // The retry passes DomainDomainUser as the user name, the same field
                            // GetDirectoryEntryAuthenticated prefers.
                            dc = new DirectoryContext(DirectoryContextType.Domain, targetDomainName, ADCred.DomainDomainUser, ADCred.Password);
                            adObject = GetDomain(dc);
                        }
                        catch (AuthenticationException aex)
                        {
                            tracer.Error("GetDomain() Logon failure: unknown user name or bad password.", aex);
                            if (ADCred != null)
                            {
                                ADCred.State = CredentialState.Failed;
                            }
                            // The exception lists the requested domain name as given, for example
                            // "corp.example.com", not the DN form.
                            throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
                        }
                        catch (ActiveDirectoryObjectNotFoundException aonfex)
                        {
                            tracer.Error("GetDomain() Object not found", aonfex);
                            // A missing domain on the retry means null rather than an error.
                            return null;
                        }
                        catch (Exception e)
                        {
                            tracer.Error("Error occurred in GetDomain()", e);
                            throw new ADException("An error occurred in GetDomain()", e);
                        }
                    }
                    else
                    {
                        // Without a credential, an authentication failure always becomes
                        // ActiveDirectoryAuthenticationException so the caller can ask for
                        // credentials.
                        if (ex is AuthenticationException)
                        {
                            tracer.Error("GetDomain() Logon failure: unknown user name or bad password.", ex);
                            if (ADCred != null)
                            {
                                ADCred.State = CredentialState.Failed;
                            }
                            throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
                        }

                        // An operations error under the process identity is also reported as an
                        // authentication problem, matching the COM handling elsewhere.
                        if (ex is ActiveDirectoryOperationException && ADCred == null)
                        {
                            tracer.Error("GetDomain() An operations error has occurred.", ex);
                            throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
                        }
                    }
                }
                else
                {
                    // A COMException seen without a credential is rethrown only for the
                    // operations-error code. Any other code falls through, and the method returns
                    // null.
                    if (ex is COMException && ADCred == null)
                    {
                        COMException comex = (COMException)ex;
                        tracer.Error("GetDomain() - COM exception,ErrorCode : " + comex.ErrorCode.ToString(), ex);
                        if ((comex.ErrorCode & ERROR_BITMASK) == ERROR_DS_OPERATIONS_ERROR)
                        {
                            tracer.Error("GetDomain() An operations error has occurred.", ex);
                            throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
                        }
                    }
                    else
                    {
                        // A domain that does not exist yields null. Every other exception type is
                        // wrapped as ADException.
                        if (ex is ActiveDirectoryObjectNotFoundException)
                        {
                            tracer.Error("GetDomain() Object not found", ex);
                            return null;
                        }
                        else
                        {
                            tracer.Error("Error occurred in GetDomain()", ex);
                            throw new ADException("An error occurred in GetDomain()", ex);
                        }

                    }
                }
            }
            // Non-null only when a Domain and its directory entry were obtained on the first or
            // second attempt.
            return adObject;
        }



        /// <summary>
        /// Returns a trusted domain object if the targetDomain Name can be found
        /// </summary>
        /// <param cref = "string" name="targetDomainName">Target domain's name </param>
        /// <returns>A trusted domain object or null if it can't find</returns>
        public ADObject GetTrustedDomain(string targetDomainName)
        {
            if (targetDomainName == null)
            {
                return null;
            }
            ADObject adObject = null;

            try
            {
                // A trust missing from the current domain or filtered out by GetTrustedDomain(tri)
                // gives null here, which triggers the root-domain lookup.
                adObject = GetTrustedDomainFromCurrentDomain(targetDomainName);
                if (adObject == null)
                {
                    adObject = GetTrustedDomainFromRootDomain(targetDomainName);
                }
            }
            catch (AuthenticationException ae)
            {
                tracer.Error("GetTrustedDomain() Logon failure: unknown user name or bad password.", (Exception)ae);
                if (ADCred != null)
                {
                    ADCred.State = CredentialState.Failed;
                }
                // Both helpers may rethrow the raw AuthenticationException, which is mapped here
                // to the authentication exception for the target name.
                throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
            }
            catch (ActiveDirectoryOperationException ad)
            {
                tracer.Error("GetTrustedDomain() An operations error has occurred.", (Exception)ad);
                if (ADCred == null)
                {
                    // Without a credential, an operations error means the process identity lacked
                    // access, so it is reported as an authentication problem.
                    throw new ActiveDirectoryAuthenticationException(new StringCollection() { targetDomainName });
                }
                else
                {
                    throw new ADException("An error occurred in GetTrustedDomain()", (Exception)ad);
                }
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetTrustedDomain()", e);
                // Any other failure, including ones from the credential retries, is wrapped as
                // ADException.
                throw new ADException("An error occurred in GetTrustedDomain()", e);
            }
            return adObject;
        }
        #endregion


        #region helpers
        /// <summary>
        /// This function will return the objects that correspond to the search filters that were applied
        /// to the current search object. Exceptions are not handled here.
        /// </summary>
        /// <returns>A collection of ADObjects that correspond to objects found in the Search </returns>
        private ADObjectCollection GetObjectsNoExceptionHandling()
        {
            ADObjectCollection adObjectCollection = null;

            // GetDirectoryEntryAuthenticated forces a bind, so bad credentials fail here with a
            // COMException before any search is sent.
            using (DirectoryEntry rootDir = GetDirectoryEntryAuthenticated(searchFilter.SearchRoot))
            {
                using (DirectorySearcher dirSearcher = new DirectorySearcher(rootDir))
                {
                    // BuildLdapFilterString returns a string in every case, possibly empty. With
                    // no categories and no filter text, the searcher's filter is set to "".
                    String ldapFilter = BuildLdapFilterString();
                    if (ldapFilter != null)
                    {
                        dirSearcher.Filter = ldapFilter;
                    }
                    dirSearcher.SearchScope = searchScope;
                    // Results are streamed and not cached on the client, since each is read once
                    // while building its ADObject.
                    dirSearcher.CacheResults = false;
                    // SizeLimit comes from the shared filter, where GetObject may have left it at
                    // 1. PageSize enables paged retrieval for large result sets.
                    dirSearcher.SizeLimit = searchFilter.SizeLimit;
                    dirSearcher.PageSize = searchFilter.PageSize;
                    dirSearcher.ReferralChasing = referralChasing;

                    // Specify Properties to Load
                    dirSearcher.PropertiesToLoad.Add("name");
                    dirSearcher.PropertiesToLoad.Add("samAccountName");
                    dirSearcher.PropertiesToLoad.Add("objectSid");
                    dirSearcher.PropertiesToLoad.Add("location");
                    dirSearcher.PropertiesToLoad.Add("description");
                    dirSearcher.PropertiesToLoad.Add("objectClass");
                    dirSearcher.PropertiesToLoad.Add("trustAttributes");
                    dirSearcher.PropertiesToLoad.Add("trustDirection");
                    dirSearcher.PropertiesToLoad.Add("memberOf");
                    dirSearcher.PropertiesToLoad.Add("distinguishedName");
                    dirSearcher.PropertiesToLoad.Add("objectGUID");

                    // Add portName attribute if "printQueue" is one of the search categories
                    if (categories.Contains("printQueue"))
                    {
                        dirSearcher.PropertiesToLoad.Add("portName");
                    }
                    // Add operatingSystem & operatingSystemVersion attributes if "computer" is one of the search categories
                    if (categories.Contains("computer"))
                    {
                        dirSearcher.PropertiesToLoad.Add("operatingSystem");
                        dirSearcher.PropertiesToLoad.Add("operatingSystemVersion");
                    }
                    // Add dnsHostName attribute
                    dirSearcher.PropertiesToLoad.Add("dnsHostName");
                    // Add distinguishedName attribute
                    dirSearcher.PropertiesToLoad.Add("distinguishedName");

                    // Start searching
                    using (SearchResultCollection srCollection = dirSearcher.FindAll())
                    {
                        if (srCollection != null)
                        {
                            // Iterate thru the results
                            foreach (SearchResult child in srCollection)
                            {
                                // Create and fill in an ADObject to add to the the collection we return
                                // One ADObject is correspond to one found DirectoryEntry
                                ADObject adObject = new ADObject(child.Path);

                                // Figure out ObjectClass , Name and Domain
                                string className = null;
                                // Get Object Class
                                if (child.Properties.Contains("objectClass"))
                                {
                                    // objectClass is multi-valued with the most specific class
                                    // last, for example top, person, organizationalPerson, user,
                                    // so "user" is kept.
                                    int count = child.Properties["objectClass"].Count;
                                    adObject.ObjectClass = child.Properties["objectClass"][count - 1].ToString();
                                    className = adObject.ObjectClass.ToLower();
                                }

                                // Get DistinguishedName from the root object if it can be found out
                                if (child.Properties.Contains("distinguishedname"))
                                {
                                    string value = child.Properties["distinguishedname"][0].ToString();
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.DistinguishedName, value));
                                    // The dotted name from the DN takes priority over any
                                    // path-derived domain.
                                    adObject.Domain = GetDomainFromDN(value);
                                }

                                //if domain is still null, get domain string from the ADsPath
                                if (adObject.Domain == null)
                                {
                                    // Path fallback. For a GC or LDAP path containing "DC=", the
                                    // first DC label is used; otherwise the host between "//" and
                                    // "/" is used.
                                    adObject.Domain = GetDomainString(child.Path);
                                }

                                // Get Name
                                // Get the ADAttributeType.Name property of the object
                                if (child.Properties.Contains("name"))
                                {
                                    string value = child.Properties["name"][0].ToString();
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, value));
                                }
                                if (className != null)
                                {
                                    // Domain objects get the domain name as their Name, so a
                                    // domain lists under its DNS-style name instead of its
                                    // relative name.
                                    if (className.Equals("domain") || className.Equals("domaindns"))
                                    {
                                        // use the domain as the name, or look the domain up by its name
                                        if (adObject.Domain != null)
                                        {
                                            adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, adObject.Domain));
                                        }
                                        else
                                        {
                                            ADAttribute nameAttribute = adObject.Attributes.GetAttribute(ADAttributeType.Name);
                                            string domainName = null;
                                            try
                                            {
                                                // Only reached when Domain is still null. The name
                                                // attribute is resolved through Domain.GetDomain,
                                                // and any failure, including a missing name
                                                // attribute, is swallowed and leaves Name unchanged.
                                                domainName = (Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, nameAttribute.Value))).Name;
                                                adObject.Domain = domainName;
                                                adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, domainName));
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                }

                                // Get SamAccountName
                                if (child.Properties.Contains("samAccountName"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.SAMAccountName, child.Properties["samAccountName"][0].ToString()));
                                }


                                // Get Sid
                                // Convert SID from byte array to string of chars and set
                                if (child.Properties.Contains("objectSid"))
                                {
                                    // objectSid is stored in binary form. It is converted to the
                                    // "S-1-5-..." string form at offset 0.
                                    SecurityIdentifier securityIdentifier = new SecurityIdentifier((byte[])child.Properties["objectSid"][0], 0);
                                    if (securityIdentifier != (SecurityIdentifier)null)
                                    {
                                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Sid, securityIdentifier.ToString()));
                                    }
                                }

                                // Get Guid
                                // Convert GUID from byte array to string of chars and set
                                if (child.Properties.Contains("objectguid"))
                                {
                                    byte[] bGuid = (byte[])child.Properties["objectguid"][0];
                                    // objectGUID is a 16-byte value and is stored as the standard
                                    // hyphenated Guid string, which GetDomains uses for
                                    // deduplication.
                                    Guid guid = new Guid(bGuid);
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.ObjectGUID, guid.ToString()));
                                }

                                // Get Location
                                // Get the ADAttributeType.Location property of the object
                                if (child.Properties.Contains("location"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Location, child.Properties["location"][0].ToString()));
                                }

                                // Get Comment
                                // Get the ADAttributeType.Comment property of the object
                                if (child.Properties.Contains("description"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Comment, child.Properties["description"][0].ToString()));
                                }

                                // Get PortName
                                // Get the ADAttributeType.PortName property of teh object
                                if (child.Properties.Contains("portname"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.PortName, child.Properties["portname"][0].ToString()));
                                }

                                // Get TrustAttributes
                                // Get the trustAttributes property of the object
                                if (child.Properties.Contains("trustAttributes"))
                                {
                                    // trustAttributes and trustDirection are integer attributes on
                                    // trustedDomain objects and are kept as raw ints.
                                    adObject.TrustAttributes = (int)child.Properties["trustAttributes"][0];
                                }

                                // Get TrustDirection
                                // Get the trustDirection property of the object
                                if (child.Properties.Contains("trustDirection"))
                                {
                                    adObject.TrustDirection = (int)child.Properties["trustDirection"][0];
                                }

                                // Get the groups that the object is a member of
                                if (child.Properties.Contains("memberOf"))
                                {
                                    ResultPropertyValueCollection rpvCollection =
                                        child.Properties["memberOf"];
                                    // Each memberOf value is a group DN. MemberOf is set only when
                                    // at least one value was present.
                                    StringCollection groups = null;
                                    foreach (string mageOfGroup in rpvCollection)
                                    {
                                        if (groups == null)
                                        {
                                            groups = new StringCollection();
                                        }
                                        groups.Add(mageOfGroup);
                                    }
                                    if (groups != null)
                                    {
                                        adObject.MemberOf = groups;
                                    }
                                }

                                // Get OperatingSystem of the computer
                                if (child.Properties.Contains("operatingSystem"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.OperatingSystem, child.Properties["operatingSystem"][0].ToString()));
                                }
                                // Get OperatingSystemVersion of the computer
                                if (child.Properties.Contains("operatingSystemVersion"))
                                {
                                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.OperatingSystemVersion, child.Properties["operatingSystemVersion"][0].ToString()));
                                }

                                if (adObjectCollection == null)
                                {
                                    adObjectCollection = new ADObjectCollection();
                                }

                                // Every result carries the filter's IsLocal flag and the
                                // credential so later operations on it bind the same way.
                                adObject.IsLocal = searchFilter.IsLocal;
                                adObject.ADCred = cred;  // we use this all the time so give it to the object
                                adObjectCollection.Add(adObject);
                            }
                            if (adObjectCollection != null)
                            {
                                // The count is logged only when at least one object was found.
                                tracer.Debug("GetObjectsNoExceptionHandling() - Found " + adObjectCollection.Count.ToString() + " Objects");
                            }
                        }

                        // The credential is marked as working once the search completes without
                        // throwing, even when it matched nothing.
                        if (ADCred != null)
                        {
                            ADCred.State = CredentialState.Worked;
                        }
                    }//dispose
                }//dispose
            }//dispose
            return adObjectCollection;

        }

        /// <summary>
        /// Determine the searchRoot depending on the static search filter that was applied, or by attempting to figure it out
        /// </summary>
        /// <returns>A searchRoot path for the search that was applied</returns>
        private String GetSearchRoot()
        {
            string searchRoot = null;

            try
            {
                Exception ex = null;
                try
                {
                    tracer.Info("GetSearchRoot() Using Technique #1 GetForest()");

                    // get the current Forest
                    DirectoryEntry deRootDomain = null;


                    // GetCurrentForest uses the process identity. An authentication or operations
                    // failure here is what triggers the credential retry below.
                    using (Forest forest = Forest.GetCurrentForest())
                    {
                        if (forest != null)
                        {
                            // The forest is disposed at the end of the using, so the root domain's
                            // DirectoryEntry is taken out first. Only its Path is used afterwards.
                            deRootDomain = forest.RootDomain.GetDirectoryEntry();
                        }
                    }
                    // A using on a null reference is allowed and simply skips disposal, so a
                    // forest without a root entry needs no special case.
                    using (deRootDomain)
                    {
                        if (deRootDomain != null)
                        {
                            searchRoot = deRootDomain.Path;
                        }
                    }
                }
                catch (Exception excep)
                {
                    tracer.Error("GetSearchRoot() Error Using Technique #1 GetCurrentForest()", excep);
                    ex = (Exception)excep;
                }
                // we could not ever find a forest for current domain
                if (ex != null)
                {
                    // Other exception types skip the retry and fall through to the rootDSE
                    // technique.
                    if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                    {
                        // try it again with credentials
                        if (ADCred != null)
                        {
                            tracer.Debug("GetSearchRoot() Technique #1 GetForest() 1st try failed, trying credentials");
                            // The retry looks up the forest named by the credential's Domain,
                            // binding as DomainDomainUser.
                            DirectoryContext dc = new DirectoryContext(DirectoryContextType.Forest, ADCred.Domain, ADCred.DomainDomainUser, ADCred.Password);

                            DirectoryEntry deRootDomain = null;
                            try
                            {
                                using (Forest forest = Forest.GetForest(dc))
                                {
                                    if (forest != null)
                                    {
                                        deRootDomain = forest.RootDomain.GetDirectoryEntry();
                                    }
                                }
                                using (deRootDomain)
                                {
                                    if (deRootDomain != null)
                                    {
                                        searchRoot = deRootDomain.Path;
                                    }
                                }
                            }
                            catch (AuthenticationException aex)
                            {
                                tracer.Error("GetSearchRoot() Logon failure: unknown user name or bad password.", aex);
                                if (ADCred != null)
                                {
                                    ADCred.State = CredentialState.Failed;
                                }
                                // The rejected domain is reported as the computer's domain. If
                                // that lookup fails, the user's logon domain name is used instead,
                                // so the list always has one entry.
                                StringCollection domains = new StringCollection();
                                String defaultDomain = null;
                                try
                                {
                                    using (Domain dom = Domain.GetComputerDomain())
                                    {
                                        defaultDomain = dom.Name;
                                    }
                                }
                                catch (Exception)
                                {
                                    defaultDomain = Environment.UserDomainName;
                                }
                                domains.Add(defaultDomain);
                                throw new ActiveDirectoryAuthenticationException(domains);
                            }
                            catch (ActiveDirectoryOperationException adex)
                            {
                                tracer.Error("GetSearchRoot() An operations error has occurred.", adex);
                                if (ADCred == null)
                                {
                                    StringCollection domains = new StringCollection();
                                    String defaultDomain = null;
                                    try
                                    {
                                        using (Domain dom = Domain.GetComputerDomain())
                                        {
                                            defaultDomain = dom.Name;
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        defaultDomain = Environment.UserDomainName;
                                    }
                                    domains.Add(defaultDomain);
                                    throw new ActiveDirectoryAuthenticationException(domains);
                                }
                                else
                                {
                                    // With a credential in hand, an operations error on the retry
                                    // is a general failure and is wrapped as ADException.
                                    throw new ADException("An error occurred in GetSearchRoot()", adex);
                                }
                            }
                            catch (Exception e)
                            {
                                // Any other retry failure is only logged, and discovery continues
                                // with rootDSE.
                                tracer.Error("Error occurred in GetSearchRoot()", e);
                                // bad stuff, don't return.
                            }
                        }
                    }
                }

                if (searchRoot != null)
                {
                    return searchRoot; // far as we can go.
                }

                tracer.Info("GetSearchRoot() Using Technique #2 RootDSE");

                // we have to try something else to find the search root.	
                try
                {
                    String domainString = null;
                    // rootDSE goes through the same authenticated bind, so the credential applies
                    // unless the filter is local.
                    using (DirectoryEntry de = GetDirectoryEntryAuthenticated("LDAP://rootDSE"))
                    {
                        if (de != null)
                        {
                            if (de.Properties.Contains("rootDomainNamingContext"))
                            {
                                try
                                {
                                    domainString = (String)de.Properties["rootDomainNamingContext"].Value;
                                }
                                catch (InvalidCastException ice)
                                {
                                    tracer.Warning("GetSearchRoot() - Error trying to get 'rootDomainNamingContext' property on DirectoryEntry", ice);
                                }
                            }
                        }
                    }
                    if (domainString != null)
                    {
                        searchRoot = "LDAP://" + domainString;
                    }
                }
                catch (Exception e)
                {
                    // Failures of this technique, including COM bind errors, are only logged, so
                    // they never reach the outer COM handler.
                    tracer.Error("GetSearchRoot() Error Using Technique #2 RootDSE", e);
                }

                tracer.Info("GetSearchRoot() Using Technique #3 GC:");
                if (searchRoot != null)
                {
                    return searchRoot; // good, far as we can go.
                }
                // we could not find any kind of search root from the Forest,
                // and we could not find just the domain, 
                // and we could not find it either way, so..

                // Try to go to the ActiveDirectory //GC
                using (DirectoryEntry de = GetDirectoryEntryAuthenticated(GC_PROVIDER))
                {
                    // find in the entries
                    DirectoryEntry deGC = null;
                    if (de != null)
                    {
                        // Only the first child is taken, and the loop stops at once. Its path
                        // becomes the search root.
                        foreach (DirectoryEntry child in de.Children)
                        {
                            deGC = (DirectoryEntry)child;
                            break;
                        }
                    }
                    // use the first one found
                    if (deGC != null)
                    {
                        using (deGC)
                        {
                            searchRoot = deGC.Path;
                        }
                    }
                }
            }
            catch (COMException ce)
            {
                // Reached by COM errors from the global catalog step. Logon errors always throw.
                // Operations errors throw only without a credential. Any other code, or an
                // operations error with a credential, is swallowed, and the method returns the
                // still-null searchRoot.
                tracer.Error("GetSearchRoot() - COMException caught,ErrorCode : " + ce.ErrorCode.ToString());

                int extendedErrorCode = 0;
                DirectoryServicesCOMException dsce = ce as DirectoryServicesCOMException;
                if (dsce != null)
                {
                    extendedErrorCode = dsce.ExtendedError;
                }

                // check the error code
                if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_LOGON_FAILURE || extendedErrorCode == SEC_E_LOGON_DENIED)
                {
                    tracer.Error("GetSearchRoot() Logon failure: unknown user name or bad password.", ce);
                    if (ADCred != null)
                    {
                        ADCred.State = CredentialState.Failed;
                    }
                    // The domain list may end up empty when the current domain cannot be read,
                    // since that failure is ignored.
                    StringCollection domains = new StringCollection();
                    try
                    {
                        using (Domain domain = Domain.GetCurrentDomain())
                        {
                            domains.Add(domain.Name);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    throw new ActiveDirectoryAuthenticationException(domains);
                }
                else if ((ce.ErrorCode & ERROR_BITMASK) == ERROR_DS_OPERATIONS_ERROR)
                {
                    tracer.Error("GetSearchRoot() An operations error occurred.", ce);
                    if (ADCred == null)
                    {
                        StringCollection domains = new StringCollection();
                        try
                        {
                            using (Domain domain = Domain.GetCurrentDomain())
                            {
                                domains.Add(domain.Name);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        throw new ActiveDirectoryAuthenticationException(domains);
                    }
                }
            }

            catch (ActiveDirectoryOperationException adEx)
            {
                // ActiveDirectoryOperationException exposes an ErrorCode, so it is classified with
                // the same mask and constants as the COM errors.
                if ((adEx.ErrorCode & ERROR_BITMASK) == ERROR_LOGON_FAILURE)
                {
                    tracer.Error("GetSearchRoot() Logon failure: unknown user name or bad password.", adEx);
                    if (ADCred != null)
                    {
                        ADCred.State = CredentialState.Failed;
                    }
                    StringCollection domains = new StringCollection();
                    try
                    {
                        using (Domain domain = Domain.GetCurrentDomain())
                        {
                            domains.Add(domain.Name);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    throw new ActiveDirectoryAuthenticationException(domains);
                }
                else if ((adEx.ErrorCode & ERROR_BITMASK) == ERROR_DS_OPERATIONS_ERROR)
                {
                    tracer.Error("GetSearchRoot() An operations error occurred.", adEx);
                    if (ADCred == null)
                    {
                        StringCollection domains = new StringCollection();
                        try
                        {
                            using (Domain domain = Domain.GetCurrentDomain())
                            {
                                domains.Add(domain.Name);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        throw new ActiveDirectoryAuthenticationException(domains);
                    }
                }
            }
            catch (AuthenticationException ae)
            {
                // Any AuthenticationException that reaches this level marks the credential failed
                // and names the current domain, if it can be read.
                tracer.Error("GetSearchRoot() Logon failure: unknown user name or bad password.", ae);
                if (ADCred != null)
                {
                    ADCred.State = CredentialState.Failed;
                }
                StringCollection domains = new StringCollection();
                try
                {
                    using (Domain domain = Domain.GetCurrentDomain())
                    {
                        domains.Add(domain.Name);
                    }
                }
                catch (Exception)
                {
                }
                throw new ActiveDirectoryAuthenticationException(domains);
            }
            // Still null when every technique failed and the final error was not classified as an
            // authentication problem.
            return searchRoot;
        }


        /// <summary>
        /// Expands the tokenGroups groups on the user
        /// </summary>
        /// <param name="user">the user </param>
        /// <remarks>
        /// The tokenGroups gives us the group memberships inclusively of nesting 
        /// The memberships are (as expected) not separated by objectclass
        /// </remarks>
        private IdentityReferenceCollection ExpandTokenGroups(DirectoryEntry user)
        {
            user.RefreshCache(new string[] { "tokenGroups" });

            IdentityReferenceCollection groupSids =
                new IdentityReferenceCollection();

            foreach (Byte[] bytes in user.Properties["tokenGroups"])
            {
                groupSids.Add(new SecurityIdentifier(bytes, 0));
            }
            return groupSids;
        }


        /// <summary>
        /// Returns a string that contains the DC= parts of the passed in ADSPath.
        /// </summary>
        /// <param name="adsPath">an ADSPath</param>
        /// <returns>A string of DC="domain part" found in the passed in ADSPath</returns>
        private String GetDomainString(String adsPath)
        {
            if (adsPath == null)
            {
                return null;
            }

            string domainString = null;

            // The search runs on a lowercased copy, while the Substring and comma search use the
            // original. The two line up because lowercasing leaves the length unchanged, and the
            // original casing is kept in the result.
            int index = adsPath.ToLower().IndexOf("dc=");
            if (index != -1)
            {
                index += 3;
                int index2 = adsPath.IndexOf(',', index);
                if (index2 == -1)
                {
                    // use the mapping
                    domainString = adsPath.Substring(index);
                }
                else
                {
                    domainString = adsPath.Substring(index, index2 - index);
                }
            }
            else
            {
                // for "GC://"
                index = adsPath.IndexOf("//");
                if (index != -1)
                {
                    index += 2; // advance 2 chars to get past "//" 
                    int index2 = adsPath.IndexOf("/", index);
                    if (index2 == -1)
                    {
                        // use the mapping
                        domainString = adsPath.Substring(index);
                    }
                    else
                    {
                        domainString = adsPath.Substring(index, index2 - index);
                    }
                }
            }

            if (domainString == null)
            {
                domainString = System.Environment.UserDomainName;
            }

            return domainString;
        }


        /// <summary>
        /// Returns a string that contains the DNS notation of the domain.
        /// </summary>
        /// <param name="dn">a Distinguished Name</param>
        /// <returns>A string of DNS notation of the domain or NULL if not found</returns>
        private string GetDomainFromDN(string dn)
        {
            if (dn == null)
            {
                return null;
            }

            string retVal = null;
            string dc = null;

            try
            {
                int index = dn.ToLower().IndexOf("dc=");
                // Everything before the first "dc=" is dropped. An index of 0 means the DN is
                // already only DC components.
                if (index >= 1)
                {
                    dc = dn.Substring(index);
                }
                else if (index == 0)
                {
                    dc = dn;
                }

                if (dc != null)
                {
                    if (dc.ToLower().StartsWith("dc="))
                    {
                        String[] tokens = { "dc=", "," };
                        // RemoveEmptyEntries removes the empty pieces left between adjacent
                        // separators, so only the labels remain.
                        String[] retSplitVal = dc.ToLower().Split(tokens, StringSplitOptions.RemoveEmptyEntries);

                        foreach (String retStr in retSplitVal)
                        {
                            // retVal starts null, and string concatenation treats null as empty,
                            // so the first label is stored without a leading dot.
                            if (retVal != null)
                            {
                                retVal += ".";
                            }
                            retVal += retStr;
                        }
                    }
                }
            }
            catch (Exception) { }

            return retVal;
        }


        /// <summary>
        /// Get Properly Formatted directory entry object that has been authenticated. It may throw exceptions 
        /// depending on credentials. It doesn't catch any exceptions.
        /// </summary>
        private DirectoryEntry GetDirectoryEntryAuthenticated(String directoryString)
        {
            String username = null;
            String password = null;

            // Normalize adsPath
            if (directoryString != null)
            {
                // Trailing separators are removed, and non-LDAP paths get forward slashes before
                // the entry is created.
                directoryString = GetNormalizedPathString(directoryString);
            }

            // Don't use the credentials for local searches
            bool isLocal = false;
            if (searchFilter != null)
            {
                if (searchFilter.IsLocal)
                {
                    isLocal = true;
                }
            }

            if (cred != null && !isLocal)
            {
                // DomainDomainUser is preferred. A value beginning with "\" or "/", for example
                // "\ann" with an empty domain part, falls back to DomainUser.
                if ((cred.DomainDomainUser != null) && (cred.Password != null))
                {
                    if (cred.DomainDomainUser.StartsWith("\\") || cred.DomainDomainUser.StartsWith("/"))
                    {
                        username = cred.DomainUser;
                    }
                    else
                    {
                        username = cred.DomainDomainUser;
                    }
                    password = cred.Password;
                }
                else if ((cred.DomainUser != null) && (cred.Password != null))
                {
                    username = cred.DomainUser;
                    password = cred.Password;
                }
            }

            // Secure authentication negotiates Kerberos or NTLM instead of sending a simple bind.
            DirectoryEntry deToReturnEntry = new DirectoryEntry(directoryString, username, password, AuthenticationTypes.Secure);

            // Just accessing "NativeObject" property on the directory entry ensures that the user 
            // name and  password are good. If the bad credentials are 
            // given i.e username and password pair doesn't match, it would generate COM Exception
            // we have to catch System.Runtime.InteropServices.COMException to check for that condition

            Object defaultNamingContext = deToReturnEntry.NativeObject;

            return deToReturnEntry;
        }

        /// <summary>
        /// Formats the path string to remove the trailing \ or / if it exists and convert
        /// the other \ to / for non-LDAP providers; in LDAP and GC paths \ escapes DN characters
        /// </summary>
        private String GetNormalizedPathString(String path)
        {
            if (path == null)
            {
                return null;
            }
            if (((path[path.Length - 1].Equals('\\')) || (path[path.Length - 1].Equals('/'))))
            {
                path = path.Substring(0, (path.Length - 1));
            }
            try
            {
                // Both prefixes are compared ignoring case, so "ldap:" and "LDAP:" paths are
                // treated alike.
                if (!path.StartsWith("LDAP:", StringComparison.OrdinalIgnoreCase) && !path.StartsWith("GC:", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Replace("\\", "/");
                }
            }
            catch (System.ArgumentNullException) { }
            catch (System.ArgumentException) { }
            return path;
        }

        /// <summary>
        /// Builds an LDAP filter string from the search categories and
        /// the LDAP filter string of the search filter.
        /// </summary>
        /// <returns>An LDAP string to be used in a search to
        /// get all results that meet the filter criteria defined by
        /// the filters used to create it</returns>
        private String BuildLdapFilterString()
        {
            string filterString = null;

            if (searchFilter != null)
            {
                filterString = searchFilter.GetLdapFilterString();
            }

            StringBuilder categoryString = new StringBuilder();
            foreach (string category in categories)
            {
                categoryString.Append("(objectCategory=");
                categoryString.Append(category);
                categoryString.Append(")");
            }

            // if there are multiple categories, need to create | list
            if (categories.Count > 1)
            {
                // Insert with count 1 adds the prefix once. The OR group is built before the AND
                // wrapper so the categories become a single term of the AND.
                categoryString.Insert(0, "(|", 1);
                categoryString.Append(")");
            }

            if (filterString != null)
            {
                // The filter text is appended after the categories inside the same AND, so it must
                // already be a parenthesised LDAP term.
                categoryString.Insert(0, "(&", 1);
                categoryString.Append(filterString);
                categoryString.Append(")");
            }

            return categoryString.ToString();
        }


        /// <summary>
        /// Uses the NetApi to get a collection of group names that the passed in
        /// user is a member of. Local objects are queried locally, others
        /// on the user's domain
        /// </summary>
        /// <param name="adObj">an adObject that the groups are to returned for</param>
        /// <returns>members of the group</returns>
        private StringCollection GetObjectGroupsNetApi(ADObject adObj)
        {
            if (adObj == null)
            {
                return null;
            }

            if (adObj.MemberOf != null)
            {
                return adObj.MemberOf;
            }

            StringCollection groups = null;
            ADAttribute samAccountNameAttribute = adObj.Attributes.GetAttribute(ADAttributeType.SAMAccountName);
            String samAccountName = null;
            if (samAccountNameAttribute != null)
            {
                samAccountName = samAccountNameAttribute.Value;
            }
            else
            {
                // didnt' find a user name
                ADAttribute nameAttribute = adObj.Attributes.GetAttribute(ADAttributeType.Name);
                if (nameAttribute != null)
                {
                    samAccountName = nameAttribute.Value;
                }
                else
                {
                    return null;
                }
            }

            if (adObj.IsLocal) // domain?
            {
                // The local lookup passes null as its first argument and 0 as its last. Only the
                // account name identifies the user.
                groups = NetUserGetLocalGroupsWrapper.GetUserLocalGroups(null, samAccountName, 0);
            }
            else
            {
                // The domain form passes adObj.Domain, for example the dotted name from a DN or a
                // host label from a path.
                groups = NetUserGetGroupsWrapper.GetUserGroups(adObj.Domain, samAccountName);
            }
            return groups;
        }

        /// <summary>
        /// Gets a collection of Domain objects based on the DomainType.
        /// </summary>
        /// <param name="domainType">type of domain (i.e. Domain or TrustedDomain)</param>
        /// <returns>A collection of ADObjects that represents found domains</returns>
        private ADObjectCollection GetDomains(DomainType domainType)
        {
            ADObjectCollection result = null;
            ADObjectCollection adObjColl2 = null;

            try
            {
                // Use Current Domain first
                result = GetDomainsFromCurrentDomain(domainType);

                // Use Root Domain
                adObjColl2 = GetDomainsFromRootDomain(domainType);

                if (result == null)
                {
                    return adObjColl2;
                }

                if (adObjColl2 != null)
                {
                    foreach (ADObject adObject2 in adObjColl2)
                    {
                        // add only domains not already in the collection
                        if (!result.ContainsObjectGuid(adObject2) && !result.ContainsAdsPath(adObject2) && !result.ContainsName(adObject2))
                        {
                            result.Add(adObject2);
                        }
                    }
                }
            }
            catch (AuthenticationException ae)
            {
                tracer.Error("GetDomains() Logon failure: unknown user name or bad password.", (Exception)ae);
                if (ADCred != null)
                {
                    ADCred.State = CredentialState.Failed;
                }
                StringCollection domains = new StringCollection();
                String defaultDomain = null;
                try
                {
                    using (Domain domain = Domain.GetComputerDomain())
                    {
                        defaultDomain = domain.Name;
                    }
                }
                catch (Exception)
                {
                    defaultDomain = Environment.UserDomainName;
                }
                domains.Add(defaultDomain);
                // Raw authentication failures from either helper end here, named after the
                // computer's domain, or the logon domain if that cannot be read.
                throw new ActiveDirectoryAuthenticationException(domains);
            }
            catch (ActiveDirectoryOperationException ad)
            {
                tracer.Error("GetDomains() An operations error has occurred.", (Exception)ad);
                if (ADCred == null)
                {
                    StringCollection domains = new StringCollection();
                    String defaultDomain = null;
                    try
                    {
                        using (Domain domain = Domain.GetComputerDomain())
                        {
                            defaultDomain = domain.Name;
                        }
                    }
                    catch (Exception)
                    {
                        defaultDomain = Environment.UserDomainName;
                    }
                    domains.Add(defaultDomain);
                    throw new ActiveDirectoryAuthenticationException(domains);
                }
                else
                {
                    throw new ADException("An error occurred in GetDomains()", (Exception)ad);
                }
            }
            catch (ADException)
            {
                // ADException is rethrown unchanged so that the general handler below does not
                // wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetDomains()", e);
                // Any remaining failure, including errors from the credential retries, is wrapped
                // once as ADException.
                throw new ADException("An error occurred in GetDomains()", e);
            }
            return result;
        }

        /// <summary>
        /// Gets a collection of Domain objects based on the CurrentDomain object
        /// </summary>
        /// <param name="domainType">type of domain (i.e. Domain or TrustedDomain)</param>
        /// <returns>A collection of ADObjects that represents found domains</returns>
        private ADObjectCollection GetDomainsFromCurrentDomain(DomainType domainType)
        {
            ADObjectCollection adColl = null;

            Exception ex = null;            

            try
            {
                using (Domain domain = Domain.GetCurrentDomain())
                {
                    if (domain == null)
                    {
                        tracer.Warning("GetDomainsFromCurrentDomain() Current Domain was NULL");
                        return null;
                    }
                    else
                    {
                        if (domainType == DomainType.TrustedDomain)
                        {
                            adColl = GetTrustedDomains(domain);
                        }
                        else
                        {
                            adColl = GetDomains(domain);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetDomainsFromCurrentDomain()", e);
                ex = (Exception)e;
            }
            // we could not ever find a domain
            if (ex != null)
            {
                if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                {
                    // try it again with credentials
                    if (ADCred != null)
                    {
                        tracer.Debug("GetDomainsFromCurrentDomain() 1st try failed, trying credentials");
                        // Exceptions from this retry are not caught here and go straight to
                        // GetDomains.
                        using (Domain domain = Domain.GetDomain(
                            new DirectoryContext(DirectoryContextType.Domain, ADCred.Domain, ADCred.DomainDomainUser, ADCred.Password)))
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetDomainsFromCurrentDomain() Current Domain was NULL");
                                return null;
                            }
                            if (domainType == DomainType.TrustedDomain)
                            {
                                adColl = GetTrustedDomains(domain);
                            }
                            else
                            {
                                // useContext is true only on the credential path, so the forest is
                                // opened with the credential instead of through the Domain object.
                                adColl = GetDomains(domain, true);
                            }
                        }
                    }
                    else
                    {
                        tracer.Error("Error occurred in GetDomainsFromCurrentDomain()", ex);
                        throw ex;
                    }
                }
                else
                {
                    tracer.Error("Error occurred in GetDomainsFromCurrentDomain()", ex);
                    throw ex;
                }
            }
            return adColl;
        }

        /// <summary>
        /// Gets a collection of Domain objects based on the Root domain of the forest for 
        /// the Current Domain
        /// </summary>
        /// <param name="type">type of domain (i.e. Domain or TrustedDomain)</param>
        /// <returns>A collection of ADObjects that represents found domains</returns>
        private ADObjectCollection GetDomainsFromRootDomain(DomainType type)
        {
            ADObjectCollection result = null;

            Exception ex = null;

            try
            {
                // Try if we can get a search root from the forest
                using (Forest forest = Forest.GetCurrentForest())
                {
                    if (forest == null)
                    {
                        tracer.Warning("GetDomainsFromRootDomain() Current Forest was NULL");
                        return null;
                    }
                    else
                    {
                        // The root domain is disposed when the lookup ends, and only values copied
                        // into ADObjects survive.
                        using (Domain domain = forest.RootDomain)
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetDomainsFromRootDomain() Root Domain was NULL");
                                return null;
                            }
                            else
                            {
                                // Get all domains
                                if (type == DomainType.TrustedDomain)
                                {
                                    result = GetTrustedDomains(domain);
                                }
                                else
                                {
                                    result = GetDomains(domain);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetDomainsFromRootDomain()", e);
                ex = e;
            }
            // we could not ever find a domain
            if (ex != null)
            {
                if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                {
                    // try it again with credentials
                    if (ADCred != null)
                    {
                        tracer.Debug("GetDomainsFromRootDomain() 1st try failed, trying credentials");
                        using (Domain domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, ADCred.Domain, ADCred.DomainDomainUser, ADCred.Password)))
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetDomainsFromRootDomain() Current Domain was NULL");
                                return null;
                            }
                            // The retry goes domain, then forest, then root domain, so the result
                            // describes the root of the credential's forest, which may differ from
                            // the process identity's forest.
                            using (Forest forest = domain.Forest)
                            {
                                if (forest == null)
                                {
                                    tracer.Warning("GetDomainsFromRootDomain() Forest for Current Domain was NULL");
                                    return null;
                                }
                                else
                                {
                                    using (Domain rootDomain = forest.RootDomain)
                                    {
                                        if (rootDomain == null)
                                        {
                                            tracer.Warning("GetDomainsFromRootDomain() Root Domain was NULL");
                                            return null;
                                        }
                                        else
                                        {
                                            // Get all domains
                                            if (type == DomainType.TrustedDomain)
                                            {
                                                result = GetTrustedDomains(rootDomain);
                                            }
                                            else
                                            {
                                                result = GetDomains(rootDomain, true);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        tracer.Error("Error occurred in GetDomainsFromRootDomain()", ex);
                        throw ex;
                    }

                }
                else
                {
                    tracer.Error("Error occurred in GetDomainsFromRootDomain()", ex);
                    throw ex;
                }
            }
            return result;

        }

        /// <summary>
        /// Returns a trusted domain object if the targetDomain Name can be found using
        /// the Current domain.
        /// </summary>
        /// <param name="targetDomainName">Target domain's name </param>
        /// <returns>A trusted domain object or null if it can't find</returns>
        private ADObject GetTrustedDomainFromCurrentDomain(String targetDomainName)
        {
            if (targetDomainName == null)
            {
                return null;
            }

            ADObject adObject = null;

            Exception ex = null;

            try
            {
                using (Domain domain = Domain.GetCurrentDomain())
                {
                    if (domain == null)
                    {
                        tracer.Warning("GetTrustedDomainFromCurrentDomain() Current Domain was NULL");
                        return null;
                    }
                    else
                    {
                        adObject = GetTrustedDomain(domain, targetDomainName);
                    }
                }
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetTrustedDomainFromCurrentDomain()", e);
                ex = e;
            }
            // we could not ever find a domain
            if (ex != null)
            {
                if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                {
                    // try it again with credentials
                    if (ADCred != null)
                    {
                        tracer.Debug("GetTrustedDomainFromCurrentDomain() 1st try failed, trying credentials");
                        using (Domain domain = Domain.GetDomain(
                            new DirectoryContext(DirectoryContextType.Domain, ADCred.Domain, ADCred.DomainDomainUser, ADCred.Password)))
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetTrustedDomainFromCurrentDomain() Current Domain was NULL");
                                return null;
                            }
                            else
                            {
                                adObject = GetTrustedDomain(domain, targetDomainName);
                            }
                        }
                    }
                    else
                    {
                        tracer.Error("Error occurred in GetTrustedDomainFromCurrentDomain()", ex);
                        throw ex;
                    }
                }
                else
                {
                    tracer.Error("Error occurred in GetTrustedDomainFromCurrentDomain()", ex);
                    throw ex;
                }
            }
            return adObject;
        }

        /// <summary>
        /// Returns a trusted domain object if the targetDomain Name can be found using
        /// the Root domain of the Current Forest
        /// </summary>
        /// <param name="targetDomainName">Target domain's name </param>
        /// <returns>A trusted domain object or null if it can't find</returns>
        private ADObject GetTrustedDomainFromRootDomain(String targetDomainName)
        {
            ADObject adObject = null;

            Exception ex = null;

            try
            {
                // Try if we can get a root domain from the forest
                using (Forest forest = Forest.GetCurrentForest())
                {
                    if (forest == null)
                    {
                        tracer.Warning("GetTrustedDomainFromRootDomain() Current Forest was NULL");
                        return null;
                    }
                    else
                    {
                        using (Domain domain = forest.RootDomain)
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetTrustedDomainFromRootDomain() Root Domain was NULL");
                                return null;
                            }
                            else
                            {
                                adObject = GetTrustedDomain(domain, targetDomainName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                tracer.Error("Error occurred in GetTrustedDomainFromRootDomain()", e);
                ex = e;
            }
            // we could not ever find a domain
            if (ex != null)
            {
                if (ex is AuthenticationException || ex is ActiveDirectoryOperationException)
                {
                    // try it again with credentials
                    if (ADCred != null)
                    {
                        tracer.Debug("GetTrustedDomainFromRootDomain() 1st try failed, trying credentials");
                        using (Domain domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, ADCred.Domain, ADCred.DomainDomainUser, ADCred.Password)))
                        {
                            if (domain == null)
                            {
                                tracer.Warning("GetTrustedDomainFromRootDomain() Current Domain was NULL");
                                return null;
                            }
                            using (Forest forest = domain.Forest)
                            {
                                if (forest == null)
                                {
                                    tracer.Warning("GetTrustedDomainFromRootDomain() Forest for Current Domain was NULL");
                                    return null;
                                }
                                else
                                {
                                    using (Domain rootDomain = forest.RootDomain)
                                    {
                                        if (rootDomain == null)
                                        {
                                            tracer.Warning("GetTrustedDomainFromRootDomain() Root Domain was NULL");
                                            return null;
                                        }
                                        else
                                        {
                                            adObject = GetTrustedDomain(rootDomain, targetDomainName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        tracer.Error("Error occurred in GetTrustedDomainFromRootDomain()", ex);
                        throw ex;
                    }

                }
                else
                {
                    tracer.Error("Error occurred in GetTrustedDomainFromRootDomain()", ex);
                    throw ex;
                }
            }
            return adObject;
        }

        /// <summary>
        /// Returns all the trusted domains of a domain.
        /// </summary>
        /// <param name="domain">A Domain Object</param>
        /// <returns>A Collection of Domain Objects that are trusted by the passed in domain</returns>
        private ADObjectCollection GetTrustedDomains(Domain domain)
        {
            if (domain == null)
            {
                return null;
            }

            ADObjectCollection retADObjColl = null;

            TrustRelationshipInformationCollection trustedDomainCollection = domain.GetAllTrustRelationships();

            if (trustedDomainCollection == null)
            {
                tracer.Warning("GetTrustedDomains() - TrustRelationshipInformationCollection was NULL");
                return null;
            }

            foreach (TrustRelationshipInformation tri in trustedDomainCollection)
            {
                tracer.Debug("GetTrustedDomains() - Found TrustRelationship " + tri.TargetName +
                    " TrustDirection=" + tri.TrustDirection + " TrustType=" + tri.TrustType);

                // Rejected trusts are only logged at Debug level, so an empty result has no
                // warning.
                ADObject adObject = GetTrustedDomain(tri);
                if (adObject != null)
                {
                    if (retADObjColl == null)
                    {
                        retADObjColl = new ADObjectCollection();
                    }
                    retADObjColl.Add(adObject);
                }
                else
                {
                    tracer.Debug("GetTrustedDomains() - Did not find trusted Domain for Trust " + tri.TargetName);

                }
            }
            return retADObjColl;
        }

        /// <summary>
        /// Returns the trusted domain of a domain that matches the target domain name.
        /// </summary>
        /// <param name="domain">A Domain Object</param>
        /// <param name="targetDomainName">name of target domain</param>
        /// <returns>A trusted domain object that is trusted by the passed in domain</returns>
        private ADObject GetTrustedDomain(Domain domain, String targetDomainName)
        {
            if ((domain == null) || (targetDomainName == null))
            {
                return null;
            }

            TrustRelationshipInformation tri = null;

            try
            {
                tri = domain.GetTrustRelationship(targetDomainName);
            }
            catch (ActiveDirectoryObjectNotFoundException adonfex)
            {
                tracer.Warning("GetTrustedDomain() - GetTrustedDomain target domain " + targetDomainName + " not found", adonfex);
                return null;
            }

            if (tri == null)
            {
                tracer.Warning("GetTrustedDomain() - TrustRelationshipInformation was NULL");
                return null;
            }
            else
            {
                tracer.Debug("GetTrustedDomain() - Found TrustRelationship " + tri.TargetName +
                    " TrustDirection=" + tri.TrustDirection + " TrustType=" + tri.TrustType);
            }
            ADObject retADObj = GetTrustedDomain(tri);

            return retADObj;
        }

        /// <summary>
        /// Returns a trusted domain object taking into account trust relationship information.
        /// </summary>
        /// <param name="tri">TrustRelationship Information</param>
        /// <returns>A trusted domain object (ADObject) that meet trust type and direction criteria </returns>
        private ADObject GetTrustedDomain(TrustRelationshipInformation tri)
        {

            if (tri == null)
            {
                return null;
            }

            ADObject adObject = null;

            bool correctTrustType = true;
            bool correctDirection = true;
            // With IncludeOneWayTrusts set, the direction is not checked and correctDirection
            // stays true.
            if (!searchFilter.IncludeOneWayTrusts)
            {
                if (tri.TrustDirection == TrustDirection.Bidirectional ||
                    tri.TrustDirection == TrustDirection.Outbound)
                {
                    correctDirection = true;
                }
                else
                {
                    correctDirection = false;
                }
            }

            if (tri.TrustType == TrustType.Forest ||
                tri.TrustType == TrustType.External ||
                tri.TrustType == TrustType.TreeRoot)
            {
                correctTrustType = true;
            }
            else
            {
                correctTrustType = false;
            }

            if (correctTrustType && correctDirection)
            {
                tracer.Debug("GetTrustedDomain() - " + tri.TargetName +
                    " TrustDirection=" + tri.TrustDirection +
                    " TrustType=" + tri.TrustType + "CORRECT trust type and Direction");

                // "LDAP://" + tri.TargetName
                adObject = new ADObject("LDAP://" + tri.TargetName);
                adObject.ObjectClass = "trustedDomain";
                adObject.Domain = tri.TargetName;
                adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, tri.TargetName));
            }
            else
            {
                tracer.Debug("GetTrustedDomain() - " + tri.TargetName +
                    " TrustDirection=" + tri.TrustDirection +
                    " TrustType=" + tri.TrustType +
                    "Not correct TrustType or TrustDirection");
            }
            return adObject;
        }


        /// <summary>
        /// Gets a collection of Domain objects/ArrayList based on the Current domain.
        /// </summary>
        /// <returns>A collection of ADObjejcts that represents found domains</returns>
        private ADObjectCollection GetDomains(Domain domain)
        {
            return GetDomains(domain, false);
        }


        /// <summary>
        /// Gets a collection of Domain objects/ArrayList based on the Current domain.
        /// </summary>
        /// <returns>A collection of ADObjejcts that represents found domains</returns>
        private ADObjectCollection GetDomains(Domain domain, bool useContext)
        {
            if (domain == null)
            {
                tracer.Warning("GetDomains() - Domain was NULL");
                return null;
            }

            ADObjectCollection retADObjColl = null;

            if (useContext)
            {
                DirectoryContext dc = null;
                if (ADCred != null)
                {
                    dc = new DirectoryContext(DirectoryContextType.Forest,
                        domain.Forest.Name, ADCred.DomainDomainUser,
                        ADCred.Password);
                }
                else
                {
                    dc = new DirectoryContext(DirectoryContextType.Forest, domain.Forest.Name);
                }
                using (Forest forest = Forest.GetForest(dc))
                {
                    retADObjColl = GetDomains(forest);
                }
            }
            else
            {
                using (Forest forest = domain.Forest)
                {
                    retADObjColl = GetDomains(forest);
                }
            }
            return retADObjColl;
        }

        /// <summary>
        /// Gets a collection of ADObjects of Domain based on forest/domain passed in
        /// </summary>
        /// <param name="forest">A forest object</param>
        /// <returns>A collection of ADObjects that represents domains found in the passed in forest</returns>
        private ADObjectCollection GetDomains(Forest forest)
        {
            if (forest == null)
            {
                tracer.Warning("GetDomains() - Forest was NULL");
                return null;
            }

            ADObjectCollection retADObjColl = null;

            DomainCollection dc = forest.Domains;

            if (dc == null)
            {
                tracer.Warning("GetDomains() DomainCollection was NULL");
                return null;
            }

            // For all domains found, create a ADObject
            foreach (Domain domain in dc)
            {
                tracer.Debug("GetDomains() - Found Domain " + domain.Name);
                using (DirectoryEntry de = domain.GetDirectoryEntry())
                {
                    // Domains whose entry is null are skipped with a warning, and the rest of the
                    // forest is still listed.
                    if (de == null)
                    {
                        tracer.Warning("GetDomains() DirectoryEntry was null for " + domain.Name);
                        continue;
                    }
                    if (retADObjColl == null)
                    {
                        retADObjColl = new ADObjectCollection();
                    }

                    ADObject adObject = new ADObject(de.Path);
                    // The GUID is the primary key GetDomains uses to drop duplicates when merging
                    // current-domain and root-domain results.
                    if (de.Properties.Contains("objectguid"))
                    {
                        byte[] bGuid = (byte[])de.Properties["objectguid"][0];
                        Guid guid = new Guid(bGuid);
                        adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.ObjectGUID, guid.ToString()));
                    }
                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, domain.Name));
                    adObject.Domain = domain.Name;
                    adObject.ObjectClass = "domain";
                    retADObjColl.Add(adObject);
                }
            }
            return retADObjColl;
        }

        /// <summary>
        /// Gets a ADObject of Domain based on a DirectoryContext
        /// </summary>
        /// <param name="dc">DirectoryContext Object</param>
        /// <returns>An ADObject that represents the domain found for the passed in context</returns>
        private ADObject GetDomain(DirectoryContext dc)
        {
            if (dc == null)
            {
                tracer.Warning("GetDomain() DirectoryContext was NULL");
                return null;
            }

            ADObject adObject = null;

            using (Domain domain = Domain.GetDomain(dc))
            {
                if (domain == null)
                {
                    tracer.Warning("GetDomain() Domain was NULL");
                    return null;
                }
                using (DirectoryEntry de = domain.GetDirectoryEntry())
                {
                    if (de == null)
                    {
                        tracer.Warning("GetDomain() DirectortyEntry was NULL");
                        return null;
                    }

                    // The entry's path gives the object its ADsPath. Only the path is kept, and
                    // the entry is disposed at the end of the using.
                    adObject = new ADObject(de.Path);
                    adObject.Attributes.SetAttribute(new ADAttribute(ADAttributeType.Name, dc.Name));
                    adObject.Domain = dc.Name;
                    adObject.ObjectClass = "domain";
                }
            }
            return adObject;
        }

        #endregion
    }
}
