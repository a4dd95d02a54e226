using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
    /// <summary>
    /// The WmiCredential class represents a Wmi credential.
    /// When used heirarchically, the derived credential is 
    /// matched with the parent credential.
    /// </summary>
    [Serializable()]
    public class WmiCredential : Credential
    {
        #region FIELDS

        /// <summary>
        /// Password used by Wmi WMI.
        /// </summary>
        private String password;

        /// <summary>
        /// May be null, as the two-argument and default constructors leave it.
        /// </summary>
        private String domain;

        private String wmiUser;

        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Gets or sets Wmi Password.
        /// </summary>
        public String Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// Gets or sets Wmi Domain.
        /// </summary>
        public String Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        /// <summary>
        /// Gets or sets Wmi User.
        /// </summary>
        public String Username
        {
            get { return wmiUser; }
            set { wmiUser = value; }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public WmiCredential() : this(null, null, null) { }

        /// <summary>
        /// Initializes a new instance of the WmiCredential class.
        /// </summary>
        /// <param name="username">Wmi User.</param>
        /// <param name="password">Password.</param>
        public WmiCredential(String username, String password)
            : this(username, password, null)
        { }

        /// <summary>
        /// Initializes a new instance of the WmiCredential class.
        /// </summary>
        /// <param name="username">Wmi User.</param>
        /// <param name="password">Password.</param>
        public WmiCredential(String username, String password, String domain)
            : base()
        {
            // All three values are stored without checks, so nulls pass through to Equals, where
            // String.Equals treats two nulls as equal.
            this.wmiUser = username;
            this.password = password;
            this.domain = domain;
        }
        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Checks equality on the specified object.
        /// </summary>
        /// <param name="obj">The object to be checked for equality.</param>
        /// <returns>bool</returns>
        public override bool Equals(Object obj)
        {
            // An object of any other type, or null, compares unequal.
            WmiCredential cred = obj as WmiCredential;

            if (cred == null)
            {
                return false;
            }

            // Domain, user and password must all match exactly, with case counted. Null matches
            // only null.
            if (String.Equals(cred.Domain, this.domain) &&
                String.Equals(cred.wmiUser, this.wmiUser) &&
                String.Equals(cred.Password, this.password))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        /// <returns>hash code.</returns>
        public override int GetHashCode()
        {
            // Every instance returns the same hash, which stays consistent with Equals but puts
            // all credentials in one hash bucket.
            return -1;
        }
        #endregion METHODS
    }
}
