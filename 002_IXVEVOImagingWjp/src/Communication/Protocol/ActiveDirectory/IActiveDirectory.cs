/*
 * Declares Active Directory lookups with no properties, so every input is passed as an argument.
 * Most calls take an ActiveDirectoryCredential. Each overload family adds parameters one at a
 * time, so a caller picks the shortest form that carries what it needs. Results come back as
 * ADObject, ADObjectCollection, a StringCollection of group names, or SecurityIdentifier.
 */
using System.Collections.Specialized;
using System.DirectoryServices;
using System.Security.Principal;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    //======================================================================================
    // IActiveDirectory
    // 
    /// <summary>
    /// An interface definition for calling and using ActiveDirectory.
    /// </summary>
    //======================================================================================
    public interface IActiveDirectory
    {
        /// <summary>
        /// Overloads grow in a fixed order: class type, then filter, credential, scope and referral
        /// chasing. The single-result GetObject forms begin at the shape that already carries a
        /// scope.
        /// </summary>
        ADObjectCollection GetObjects(ADClassType classType);

        ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter);

        ADObjectCollection GetObjects(ADClassType classType, ActiveDirectoryCredential adCred);

        ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred);

        ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope);

        ADObjectCollection GetObjects(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope, ReferralChasingOption referralChasing);

        ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope);

        ADObject GetObject(ADClassType classType, ADSearchFilter searchFilter, ActiveDirectoryCredential adCred, SearchScope searchScope, ReferralChasingOption referralChasing);

        /// <summary>
        /// The longer overloads differ from the shorter ones only by the memberOf flag. The Local
        /// variants take no domain, only the account name.
        /// </summary>
        ADObject GetUserOrGroup(string domain, string samAccountName, ActiveDirectoryCredential cred);

        ADObject GetUserOrGroup(string domain, string samAccountName, bool memberOf, ActiveDirectoryCredential cred);

        ADObject GetUserOrGroupLocal(string user, ActiveDirectoryCredential cred);

        ADObject GetUserOrGroupLocal(string user, bool memberOf, ActiveDirectoryCredential cred);

        ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, ActiveDirectoryCredential cred);

        ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, ActiveDirectoryCredential cred);

        /// <summary>
        /// Adds an int pageSize to the memberOf form; the shorter overloads pass no page size.
        /// </summary>
        ADObjectCollection GetUsersOrGroups(string samAccountName, string adsPath, bool memberOf, int pageSize, ActiveDirectoryCredential cred);

        ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, ActiveDirectoryCredential cred);

        ADObjectCollection GetUsersOrGroupsLocal(string samAccountName, bool memberOf, ActiveDirectoryCredential cred);

        /// <summary>
        /// Takes no credential argument, unlike the other lookups keyed by domain and account name.
        /// </summary>
        StringCollection GetLocalGroupsForDomainUser(string domain, string samAccountName);

        StringCollection GetGroups(string path, ActiveDirectoryCredential adCred);

        /// <summary>
        /// GetUserBySid and GetSidByUser map in opposite directions between an account and its
        /// SecurityIdentifier. Each has an overload that adds a path string as its first argument.
        /// </summary>
        ADObject GetUserBySid(SecurityIdentifier sid, ActiveDirectoryCredential cred);

        ADObject GetUserBySid(string path, SecurityIdentifier sid, ActiveDirectoryCredential cred);

        SecurityIdentifier GetSidByUser(string samAccountName, ActiveDirectoryCredential cred);

        SecurityIdentifier GetSidByUser(string path, string samAccountName, ActiveDirectoryCredential cred);

        ADObjectCollection GetLocations(string adsPath, ActiveDirectoryCredential cred);

        ADObjectCollection GetLocations(ActiveDirectoryCredential cred);

        /// <summary>
        /// includeOneWayTrusts is the only input this form adds to the credential-only
        /// GetLocations.
        /// </summary>
        ADObjectCollection GetLocations(ActiveDirectoryCredential cred, bool includeOneWayTrusts);

        ADObjectCollection GetOUs(string adsPath, ActiveDirectoryCredential cred);

        ADObject GetComputer(string computerName, string domain, ActiveDirectoryCredential cred);

        ADObject TestDomain(string domain, ActiveDirectoryCredential cred);
    }
}
