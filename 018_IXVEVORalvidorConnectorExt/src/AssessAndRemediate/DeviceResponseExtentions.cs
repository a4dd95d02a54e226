/*
 * Extension helpers over a DeviceResponse that filter dependant config item names by their result
 * state and turn values that parse as dates into DateTime objects. The result-state lists behind
 * both filters are rebuilt as new lists on each access.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Plugins;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    internal static class DeviceResponseExtentions
    {
        /// <summary>
        /// Returns names of matching config items whose State.Result is not Success, NotSet or
        /// NotAvailable; null dependants give null, and names absent from ConfigItems are ignored.
        /// </summary>
        internal static List<string> DependantsWithErrors(this DeviceResponse response, IEnumerable<string> dependants)
        {
            if (dependants == null) { return null; }
            var dependantsWithErrors = response.ConfigItems.Where(c =>
                                      dependants.Contains(c.Name) &&
                                      !ConfigResultsSuccess.Contains(c.State.Result)).Select(c => c.Name)
                                      .ToList();
            return dependantsWithErrors;
        }

        /// <summary>
        /// Keeps matching items whose result is neither NotSet nor NotAvailable, so Success and
        /// failure results both count as supported.
        /// </summary>
        internal static List<string> DependantsSupported(this DeviceResponse response, IEnumerable<string> dependants)
        {
            if (dependants == null) { return null; }
            var dependantsSupported = response.ConfigItems.Where(c =>
                                      dependants.Contains(c.Name) &&
                                      !ConfigResultsNotSupported.Contains(c.State.Result)).Select(c => c.Name)
                                      .ToList();
            return dependantsSupported;
        }

        internal static List<string> ConfigResultsSuccess
        {
            get
            {
                return new List<string> { ConfigItemResultStatus.Success.ToString(), ConfigItemResultStatus.NotSet.ToString(), ConfigItemResultStatus.NotAvailable.ToString() };
            }
        }

        internal static List<string> ConfigResultsNotSupported
        {
            get
            {
                return new List<string> { ConfigItemResultStatus.NotSet.ToString(), ConfigItemResultStatus.NotAvailable.ToString() };
            }
        }


        /// <summary>
        /// Values that GetDateTime can read as a date, whether already a DateTime or a parsable
        /// string, are replaced in place with that DateTime; all other values stay unchanged.
        /// </summary>
        internal static void FixDateTimeConfigs(this DeviceResponse response)
        {
            if (response.ConfigItems == null || response.ConfigItems.Count() == 0) { return; }

            foreach (var ci in response.ConfigItems)
            {
                var dateTime = UnknownTypeHandler.GetDateTime(ci.Value);
                if (dateTime.HasValue) { ci.Value = dateTime.Value; }
            }
        }


    }
}
