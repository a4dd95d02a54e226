/*
 * Loads feature on/off settings once, at construction, from the featureEnablement collection of a
 * LiteDB file in the dynamic config directory, and answers lookups from that in-memory copy. The
 * constructor reads every record, copies it into a new FeatureSetting and logs the result.
 * IsEnabled then scans the list by name, and Features exposes it. Nothing writes back to the
 * database.
 */
namespace IXVEVO.Ralvidor.Connector.Base
{
    using LiteDB;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FeatureEnablementManager : FeatureEnablement.IFeatureEnablementManager
    {
        private static readonly ITracer tracer = InstrumentationFactory.CreateTracer(typeof(FeatureEnablementManager));
        private List<FeatureEnablement.FeatureSetting> featureSettings;
        private readonly string connectionString = DirectoryFinder.GetDynamicConfigDirectory("ConnectorData.db");
        private readonly string collectionName = "featureEnablement";

        public FeatureEnablementManager()
        {
            tracer.DebugMsg("Enter FeatureEnablementManager.");
            // The database is opened only here and disposed at once, so changes made to the file
            // later are not seen by this instance.
            using (var db = new LiteDatabase(this.connectionString))
            {
                try
                {
                    var list = db.GetCollection<FeatureEnablement.FeatureSetting>(this.collectionName)
                                 .FindAll();

                    this.featureSettings = list.Select(x => new FeatureEnablement.FeatureSetting(x.FeatureName, x.Enabled)).ToList();
                }
                catch (LiteException e)
                {
                    tracer.ErrorMsg("Exception thrown while initializing data store", e);
                    // With no settings loaded, IsEnabled returns false for every name.
                    this.featureSettings = new List<FeatureEnablement.FeatureSetting>();
                }
            }

            PrintFeatureSettings();
        }

        /// <summary>
        /// Determines if a feature is enabled.
        /// </summary>
        /// <param name="featureName">The name of the feature to check for.</param>
        /// <returns>True if the feature is enabled, false otherwise. False also is returned if the feature doesn't exist.</returns>
        public bool IsEnabled(string featureName)
        {
            if (!string.IsNullOrEmpty(featureName))
            {
                foreach (FeatureEnablement.FeatureSetting feature in this.featureSettings)
                {
                    // Matches ignore case, so "Logging" finds a stored "logging"; if two records
                    // share a name, the first in list order decides.
                    if (feature.FeatureName.Equals(featureName, StringComparison.OrdinalIgnoreCase))
                    {
                        return Convert.ToBoolean(feature.Enabled);
                    }
                }
            }

            return false;
        }

        public IEnumerable<FeatureEnablement.FeatureSetting> Features
        {
            get { return this.featureSettings; }
        }

        private void PrintFeatureSettings()
        {
            tracer.DebugMsg("Number of feature enablements retrieved: " + this.featureSettings.Count);
            foreach (FeatureEnablement.FeatureSetting setting in this.featureSettings)
            {
                tracer.DebugMsg("Current setting: (" + setting.FeatureName + ", " + setting.Enabled + ") in FeatureEnablementManager.");
            }
        }
    }
}
