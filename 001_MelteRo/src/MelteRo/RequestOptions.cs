/*
 * Holds the settings for one request as mutable properties and gives them value semantics. The
 * default constructor fills in defaults, and the copy constructor layers another instance's values
 * on top of those defaults. Two setters clamp their input into range. Equality (==, !=, Equals),
 * GetHashCode and ToString each walk the same list of properties, so a new property must be added
 * to the copy constructor and to each of these to keep copies, comparisons and hashes consistent.
 */
namespace MelteRo
{
    public class RequestOptions
    {
        /// <summary>
        /// RetryLimit is not assigned here; it keeps DefaultRetryLimit (2) from its field
        /// initializer. Every other property gets an explicit default, including a 6000 ms
        /// SnmpTimeout.
        /// </summary>
        public RequestOptions()
        {
            BlackListSetting = ListEnableType.Disable;
            EnablePrePing = true;
            EnableVarbindDiscovery = true;
            IgnoreDSSManagementServer = false;
            NetworkTimeoutSleepDelay = DefaultNetworkTimeoutSleepDelay;
            SnmpTimeout = EapNetworkLib.SnmpTimeout.CreateWithMilliseconds(6000);
            VerifyIdentity = false;
            WhiteListSetting = ListEnableType.Disable;
            VerifyCredentials = false;
            RemoveMetadata = false;
            VerifyReadAccess = false;
            VerifyAdminReadAccess = false;
            VerifyAdminRetrySleepDelay = -1;
        }

        /// <summary>
        /// Chains to the default constructor first, so every property already has its default
        /// before anything is copied.
        /// </summary>
        public RequestOptions(RequestOptions options)
            : this()
        {
            // A null source returns early and leaves a default-valued instance instead of
            // throwing.
            if (options == null)
            {
                return;
            }
            // Both clamped properties are assigned through their setters. The source's values are
            // already in range, so they copy unchanged.
            BlackListSetting = options.BlackListSetting;
            EnablePrePing = options.EnablePrePing;
            EnableVarbindDiscovery = options.EnableVarbindDiscovery;
            IgnoreDSSManagementServer = options.IgnoreDSSManagementServer;
            NetworkTimeoutSleepDelay = options.NetworkTimeoutSleepDelay;
            RetryLimit = options.RetryLimit;
            // Builds the timeout through the factory from the source's millisecond value instead
            // of assigning the source's SnmpTimeout reference.
            SnmpTimeout = EapNetworkLib.SnmpTimeout.CreateWithMilliseconds(options.SnmpTimeout.TimeoutMillis);
            VerifyIdentity = options.VerifyIdentity;
            WhiteListSetting = options.WhiteListSetting;
            VerifyCredentials = options.VerifyCredentials;
            RemoveMetadata = options.RemoveMetadata;
            VerifyReadAccess = options.VerifyReadAccess;
            VerifyAdminReadAccess = options.VerifyAdminReadAccess;
            VerifyAdminRetrySleepDelay = options.VerifyAdminRetrySleepDelay;
        }

        /// <summary>
        /// These are in milliseconds, going by how NetworkTimeoutSleepDelay uses them. The Min/Max
        /// pair bounds that setter, and DefaultVerifyAdminRetrySleepDelay matches the -1 the
        /// constructor assigns.
        /// </summary>
        public const int DefaultNetworkTimeoutSleepDelay = 1000;
        public const int DefaultRetryLimit = 2;
        public const int MinNetworkTimeoutSleepDelay = 0;
        public const int MaxNetworkTimeoutSleepDelay = 5000;
        public const int DefaultVerifyAdminRetrySleepDelay = -1;

        public ListEnableType WhiteListSetting { get; set; }
        public ListEnableType BlackListSetting { get; set; }
        public bool EnablePrePing { get; set; }
        public bool EnableVarbindDiscovery { get; set; }
        public bool VerifyCredentials { get; set; }
        public bool RemoveMetadata { get; set; }
        public bool VerifyReadAccess { get; set; }
        public bool VerifyAdminReadAccess { get; set; }
        public bool IgnoreDSSManagementServer { get; set; }
        public int VerifyAdminRetrySleepDelay { get; set; }

        private int networkTimeoutSleepDelay;
        public int NetworkTimeoutSleepDelay
        {
            get
            {
                return networkTimeoutSleepDelay;
            }
            set
            {
                // Clamps into [0, 5000]: -5 is stored as 0, 7000 as 5000, and 1200 as is.
                if (value < 0)
                {
                    networkTimeoutSleepDelay = MinNetworkTimeoutSleepDelay;
                }
                else if (value > MaxNetworkTimeoutSleepDelay)
                {
                    networkTimeoutSleepDelay = MaxNetworkTimeoutSleepDelay;
                }
                else
                {
                    networkTimeoutSleepDelay = value;
                }
            }
        }

        private int retryLimit = DefaultRetryLimit;
        public int RetryLimit
        {
            get
            {
                return retryLimit;
            }
            set
            {
                // Negative counts are stored as 0, for example -3 becomes 0. There is no upper
                // bound.
                if (value < 0)
                {
                    retryLimit = 0;
                }
                else
                {
                    retryLimit = value;
                }
            }
        }

        public EapNetworkLib.SnmpTimeout SnmpTimeout { get; set; }
        public bool VerifyIdentity { get; set; }

        /// <summary>
        /// Two nulls, or the same instance, compare equal. Exactly one null compares unequal.
        /// Otherwise the two objects are compared property by property.
        /// </summary>
        public static bool operator ==(RequestOptions options, RequestOptions otherOptions)
        {
            // Uses ReferenceEquals rather than == so the null and identity checks do not call this
            // operator again and recurse.
            if (object.ReferenceEquals(options, otherOptions))
            {
                return true;
            }
            else if (object.ReferenceEquals(options, null) ||
                object.ReferenceEquals(otherOptions, null))
            {
                return false;
            }
            else
            {
                // SnmpTimeout is compared by its TimeoutMillis value, not by reference, so a copy
                // with an equal timeout still compares equal. Both sides need a non-null
                // SnmpTimeout, or this will throw.
                return (
                    options.EnablePrePing == otherOptions.EnablePrePing &&
                    options.EnableVarbindDiscovery == otherOptions.EnableVarbindDiscovery &&
                    options.IgnoreDSSManagementServer == otherOptions.IgnoreDSSManagementServer &&
                    options.BlackListSetting == otherOptions.BlackListSetting &&
                    options.NetworkTimeoutSleepDelay == otherOptions.NetworkTimeoutSleepDelay &&
                    options.RetryLimit == otherOptions.RetryLimit &&
                    options.SnmpTimeout.TimeoutMillis == otherOptions.SnmpTimeout.TimeoutMillis &&
                    options.VerifyIdentity == otherOptions.VerifyIdentity &&
                    options.WhiteListSetting == otherOptions.WhiteListSetting &&
                    options.VerifyCredentials == otherOptions.VerifyCredentials &&
                    options.RemoveMetadata == otherOptions.RemoveMetadata &&
                    options.VerifyReadAccess == otherOptions.VerifyReadAccess &&
                    options.VerifyAdminReadAccess == otherOptions.VerifyAdminReadAccess);
            }
        }

        public static bool operator !=(RequestOptions options, RequestOptions otherOptions)
        {
            // Defined as the negation of ==, so the two operators can never disagree.
            return !(options == otherOptions);
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for null or for an object of another type, so the != check
            // that follows returns false for both.
            RequestOptions options = obj as RequestOptions;
            // That != goes through the overloaded operator, which stops at its ReferenceEquals
            // null check before any property is read.
            return (
                options != null &&
                EnablePrePing == options.EnablePrePing &&
                EnableVarbindDiscovery == options.EnableVarbindDiscovery &&
                IgnoreDSSManagementServer == options.IgnoreDSSManagementServer &&
                BlackListSetting == options.BlackListSetting &&
                NetworkTimeoutSleepDelay == options.NetworkTimeoutSleepDelay &&
                RetryLimit == options.RetryLimit &&
                SnmpTimeout.TimeoutMillis == options.SnmpTimeout.TimeoutMillis &&
                VerifyIdentity == options.VerifyIdentity &&
                WhiteListSetting == options.WhiteListSetting &&
                VerifyCredentials == options.VerifyCredentials &&
                RemoveMetadata == options.RemoveMetadata &&
                VerifyReadAccess == options.VerifyReadAccess &&
                VerifyAdminReadAccess == options.VerifyAdminReadAccess);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiplication wrap on overflow instead of throwing in a
            // checked build context.
            unchecked
            {
                // Each step multiplies the running value by 1531 and adds the next property's
                // hash. Starting from 2633 with EnablePrePing true (bool hashes to 1): 2633 * 1531
                // + 1 = 4031124, and the remaining twelve properties fold in the same way.
                int hash = 2633;
                hash = hash * 1531 + EnablePrePing.GetHashCode();
                hash = hash * 1531 + EnableVarbindDiscovery.GetHashCode();
                hash = hash * 1531 + IgnoreDSSManagementServer.GetHashCode();
                hash = hash * 1531 + BlackListSetting.GetHashCode();
                hash = hash * 1531 + NetworkTimeoutSleepDelay.GetHashCode();
                hash = hash * 1531 + RetryLimit.GetHashCode();
                // Unlike the equality members, this line hashes the SnmpTimeout object itself
                // rather than its TimeoutMillis.
                hash = hash * 1531 + SnmpTimeout.GetHashCode();
                hash = hash * 1531 + VerifyIdentity.GetHashCode();
                hash = hash * 1531 + WhiteListSetting.GetHashCode();
                hash = hash * 1531 + VerifyCredentials.GetHashCode();
                hash = hash * 1531 + RemoveMetadata.GetHashCode();
                hash = hash * 1531 + VerifyReadAccess.GetHashCode();
                hash = hash * 1531 + VerifyAdminReadAccess.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            // Produces one line of name=value pairs in a fixed order. The timeout is shown as its
            // millisecond count.
            return "RequestOptions" +
                ": EnablePrePing=" + EnablePrePing.ToString() +
                ", EnableVarbindDiscovery=" + EnableVarbindDiscovery.ToString() +
                ", IgnoreDSSManagementService=" + IgnoreDSSManagementServer.ToString() +
                ", BlackListSetting=" + BlackListSetting.ToString() +
                ", NetworkTimeoutSleepDelay=" + NetworkTimeoutSleepDelay.ToString() +
                ", RetryLimit=" + RetryLimit.ToString() +
                ", SnmpTimeout=" + SnmpTimeout.TimeoutMillis.ToString() +
                ", VerifyIdentity=" + VerifyIdentity.ToString() +
                ", WhiteListSetting=" + WhiteListSetting.ToString() +
                ", VerifyCredentials=" + VerifyCredentials.ToString() +
                ", RemoveMetadata=" + RemoveMetadata.ToString() +
                ", VerifyReadAccess=" + VerifyReadAccess.ToString() +
                ", VerifyAdminReadAccess=" + VerifyAdminReadAccess.ToString();
        }
    }
}
