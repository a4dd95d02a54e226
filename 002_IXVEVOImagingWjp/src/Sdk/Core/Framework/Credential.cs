using System;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// Base type for all credentials
    /// </summary>
    /// <remarks>A credential.... state tells us whether it is new, succeeded in a get/put, or failed.
    /// The credential timestamp is the last time that the credential was used successfully with a get/put.  
    /// This timestamp is how we age credentials.  The time stamp must be tracked to the state where
    /// the Credential is newly created!
    /// </remarks>
    [Serializable]
    public abstract class Credential
    {
        /// <summary>
        /// Initializes an empty instance of the <see cref="Credential"/> class.
        /// </summary>
        protected Credential()
        {
            // MinValue marks a credential that has never worked; only a Worked state sets a real
            // time.
            this.timestamp = DateTime.MinValue;
        }

        /// <summary>
        /// Protected constructor to initialize a credential with a given scope.
        /// </summary>
        /// <param name="s">The scope to which this credential applies</param>
        protected Credential(CredentialScope s)
        {
            this.scope = s;
            this.timestamp = DateTime.MinValue;
        }

        /// <summary>
        /// Gets or sets the outcome from of last access using this credential
        /// </summary>
        public CredentialState State
        {
            get { return this.state; }
            set
            {
                this.state = value;
                // Only Worked refreshes the timestamp; other states leave the last success time
                // unchanged.
                if ( value == CredentialState.Worked )
                    this.timestamp = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Gets or sets the scope to which this credential applies
        /// </summary>
        public CredentialScope Scope
        {
            get { return this.scope; }
            set { this.scope = value; }
        }
        /// <summary>
        /// Get or sets the last time at which this credential succeeded in accessing the target
        /// </summary>
        public DateTime Timestamp
        {
            get { return this.timestamp; }
            set { this.timestamp = value; }
        }

        /// <summary>
        /// Gets or sets the MUID used to tag cached credentials
        /// </summary>
        public MuiID MUID
        {
            get { return this.muid; }
            set { this.muid = value; }
        }

        /// <summary>
        /// Gets or sets credential's purpose
        /// </summary>
        public String Purpose
        {
            get { return this.purpose; }
            set { this.purpose = value; }
        }

        /// <summary>
        /// Gets or sets credential's initiator
        /// </summary>
        public string Initiator
        {
            get { return this.initiator; }
            set { this.initiator = value; }
        }

        /// <summary>
        /// Gets or sets credential's notes
        /// </summary>
        public string Notes
        {
            get { return this.notes; }
            set { this.notes = value; }
        }

        #region Methods

        /// <summary>
        /// Returns the hashcode for this <see cref="Credential"/>, as an 
        /// integer suitable for using in dictionaries (such as hashtable)  
        /// or maps (such as HybridDictionary) or other collections that  
        /// depend on it. 
        /// </summary>
        /// <remarks>
        /// Two credentials must have the same hashcode independent of time.  Otherwise,
        /// we can't sanely manage storing credentials and retrieving them independent of
        /// their times.
        /// </remarks>
        public abstract override int GetHashCode();
        
        /// <summary>
        /// Provides ability to compare two credential classes for equality
        /// </summary>
        /// <param name="obj"></param>
        /// <remarks>
        /// We only compare the items that we expect to be unique, such as IP address and user naem
        /// </remarks>
        public abstract override bool Equals(object obj);

        #endregion

        /// <summary>
        /// Derived types must keep the timestamp and state out of Equals and GetHashCode, so a
        /// credential stays findable as it ages.
        /// </summary>
        private DateTime timestamp;
        private MuiID muid;
        private String purpose;
        private String initiator;
        private String notes;
        private CredentialScope scope;
        private CredentialState state;
    }
}
