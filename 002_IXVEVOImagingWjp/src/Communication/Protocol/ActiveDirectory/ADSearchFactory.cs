using System;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// Summary description for ADSearchFactory.
    /// Singleton that instantiates an Active Directory search object.
    /// </summary>
    public class ADSearchFactory
    {
        #region Members

        /// <summary>
        /// volatile so the double-checked lock below never hands out a partly constructed instance.
        /// </summary>
        private static volatile ADSearchFactory _instance;
        private static object syncRoot = new Object();
        private IADSearch _adSearchDouble;

        #endregion Members

        #region Properties

        public static ADSearchFactory Instance
        {
            get
            {
                // Checked once without the lock for speed, then again inside it so that only one
                // instance is ever created.
                if (_instance == null)
                {
                    lock(syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new ADSearchFactory();
                        }
                    }
                }

                return _instance;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Private constructor, for singleton
        /// </summary>
        private ADSearchFactory()
        {
            // While this is null every call builds a new ADSearch. When it is set, the same object
            // is reconfigured and returned each time, so callers share its state.
            _adSearchDouble = null;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates an instance of IADSearch for Active Directory search.
        /// </summary>
        /// <param name="searchFilter">Search filter to use while searching.</param>
        /// <param name="searchScope">Scope of the search.</param>
        /// <param name="referralChasing">Referral chasing behavior during the search.</param>
        /// <param name="cred">Credential to use while accessing the Active Directory.</param>
        /// <returns>An instance of IADSearch that can be used to search for Printer objects in the Active Directory.</returns>
        public IADSearch GetADSearch(ADSearchFilter searchFilter, System.DirectoryServices.SearchScope searchScope, System.DirectoryServices.ReferralChasingOption referralChasing, ActiveDirectoryCredential cred)
        {
            IADSearch result = null;
            // A fresh ADSearch per call, so concurrent searches don't share settings.
            if (_adSearchDouble == null)
            {
                result = new ADSearch(searchFilter, searchScope, referralChasing, cred);
            }
            else
            {
                // All four settings are overwritten on the shared instance, so the last caller's
                // values win.
                _adSearchDouble.SearchFilter = searchFilter;
                _adSearchDouble.SearchScope = searchScope;
                _adSearchDouble.ReferralChasing = referralChasing;
                _adSearchDouble.ADCred = cred;

                result = _adSearchDouble;
            }

            return result;
        }

        #endregion Methods
    }
}
