/*
 * Describes a stateful Active Directory search. The credential, filter, scope, referral option and
 * category list live on the object. The query methods take no such arguments of their own, so the
 * properties are set before a query runs. Queries return object collections, single objects, or
 * group names as strings.
 */
using System.Collections.Specialized;
using System.DirectoryServices;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    //======================================================================================
    // IADSearch
    //
    /// <summary>
    /// Provides an interface to assist searching ActiveDirectory.
    /// </summary>
    //======================================================================================
    public interface IADSearch
    {
        ActiveDirectoryCredential ADCred { get; set; }

        ADSearchFilter SearchFilter { get; set; }

        SearchScope SearchScope { get; set; }

        ReferralChasingOption ReferralChasing { get; set; }

        StringCollection Categories { get; }

        ADObjectCollection GetObjects();

        ADObject GetObject();

        ADObjectCollection GetLocalUsers();

        ADObject GetLocalUser();

        StringCollection GetGroups();

        ADObjectCollection GetAllDomains();

        ADObjectCollection GetAllTrustedDomains();

        ADObject GetDomain(string targetDomainName);

        ADObject GetTrustedDomain(string targetDomainName);
    }
}
