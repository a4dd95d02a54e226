using System;
using System.Collections;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes an object that has configurable properties that can be
	/// remembered through a <see cref="System.Configuration.ConfigurationSettings">
	/// ConfigurationSettings</see> object.
	/// </summary>
	#endregion
    public interface IConfigurable
    {
		#region Public Methods
        Hashtable GetConfiguration();
        ConfigurationItem GetConfigurationItem(string name);
        void SetConfigurationItem(ConfigurationItem item);

        /// <summary>
        /// These overloads add a userID to the lookup, so the same item name can be read or removed
        /// for one user.
        /// </summary>
        ConfigurationItem GetConfigurationItem(String name, String userID);
        void RemoveConfigurationItem(String name, String userID);

        void UpdateConfigurationItems();
        #endregion

    }
}
