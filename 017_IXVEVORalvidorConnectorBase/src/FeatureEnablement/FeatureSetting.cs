using System;
using System.Web;
using LiteDB;
using Newtonsoft.Json;

namespace IXVEVO.Ralvidor.Connector.Base.FeatureEnablement
{
    /// <summary>
    /// Define a constructor for setting feature enablement, members correspond to columns in the database
    /// including Id column and object ID as primary key
    /// </summary>
    public class FeatureSetting
    {
        /// <summary>
        /// A parameterless constructor is kept so that LiteDB can create instances when reading
        /// documents.
        /// </summary>
        public FeatureSetting() { }

        public FeatureSetting(String name, Boolean enabled)
        {
            this.FeatureName = name;
            this.Enabled = enabled;
        }

        /// <summary>
        /// Feature name, used to designate which feature will be enabled or disabled
        /// </summary>
        public String FeatureName { get; set; }

        /// <summary>
        /// Enabled, represents whether feature is enabled
        /// </summary>
        public Boolean Enabled { get; set; }

        /// <summary>
        /// Id, the primary key for the database table that stores feature enablement
        /// </summary>
        public ObjectId Id { get; set; }
    }
}
