/*
 * Checks a feature by name and also exposes the full list of feature settings.
 */
namespace IXVEVO.Ralvidor.Connector.Base.FeatureEnablement
{
    using System.Collections.Generic;

    public interface IFeatureEnablementManager
    {
        bool IsEnabled(string featureName);

        IEnumerable<FeatureSetting> Features { get; }
    }
}
