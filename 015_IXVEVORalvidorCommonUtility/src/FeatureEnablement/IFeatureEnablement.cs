using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Utility.FeatureEnablement
{
    /// <summary>
    /// Provides an interface to the Feature Enablement class, which controls whether our server can allow functionality
    /// based on the settings.  The intent of this class, historically, was to be a singleton that hits the DB once
    /// on server initialization and caches and provides these settings to the server so it can determine whether a feature
    /// is allowed.  This allows us to turn off functionality with disabling code.
    /// </summary>
    public interface IFeatureEnablement
    {
        /// <summary>
        /// Checks the setting of the featurename.
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        bool IsEnabled(string featureName);

        /// <summary>
        /// Get or set the feature enablement settings.
        /// </summary>
        IEnumerable<FeatureSetting> FeatureEnablementSettings { get; set; }

        /// <summary>
        /// Gets the master enablement setting for feature enablement (true = enabled; false = disabled)
        /// </summary>
        /// <returns></returns>
        bool RetrieveMasterEnableForFeatureEnablement(); 
    }
}
