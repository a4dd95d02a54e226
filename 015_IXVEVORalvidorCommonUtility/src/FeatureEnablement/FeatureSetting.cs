using System.Linq;

namespace IXVEVO.Ralvidor.Common.Utility.FeatureEnablement
{
    /// <summary>
    /// A feature setting.  This does not have a default constructor - because that should not be created outside of constructing
    /// the FeatureEnablement class.  But since the FeatureEnablement is a singleton that can pull this from the DB,
    /// we need to be able to modify this object.
    /// </summary>
    public class FeatureSetting
    {
        /// <summary>
        /// Get or set featureName.
        /// </summary>
        public string FeatureName { get; set; }

        /// <summary>
        /// Get or set masterEnable.
        /// </summary>
        public string Enabled { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="enabled"></param>
        public FeatureSetting(string name, string enabled)
        {
            // No check is made here; name and enabled are stored as given, including null.
            FeatureName = name;
            Enabled = enabled;
        }

    }
}
