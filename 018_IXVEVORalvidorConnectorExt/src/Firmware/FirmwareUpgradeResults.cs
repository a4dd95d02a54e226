namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Plugins;

    /// <summary>
    /// Holds the basics device result for device validation checks.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceResolutionResult
    {
        /// <summary>
        /// The resolved device record. Only meaningful when DeviceResolutionFailed is false.
        /// </summary>
        public Persist.DSDevice DSDevice { get; set; }

        /// <summary>
        /// Why resolution ended as it did. Read this together with DeviceResolutionFailed rather
        /// than on its own.
        /// </summary>
        public DeviceResultReason DeviceResultReason { get; set; }

        /// <summary>
        /// When true, callers should rely on DeviceResultReason and not on DSDevice.
        /// </summary>
        public bool DeviceResolutionFailed { get; set; }
    }

    /// <summary>
    /// Holds the information for whether or not the printer supports Kick Pull
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceKickPullCapabilityResult
    {
        /// <summary>
        /// The raw result string as the device reported it. It is kept as text, not an enum.
        /// </summary>
        public string DeviceResult { get; set; }

        /// <summary>
        /// Further detail that goes with DeviceResult, also kept as text.
        /// </summary>
        public string DeviceResultReason { get; set; }

        /// <summary>
        /// True only when the printer reports kick pull support.
        /// </summary>
        public bool IsSupported { get; set; }
    }

    /// <summary>
    /// The results of a query for the firmware upgrade status.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FWUpgradeInfo
    {
        /// <summary>
        ///   The ID of the firmware upgrade operation for which information is being given.
        ///   Will be null if the requested operation is not known.
        /// </summary>
        public string OperationId { get; set; }

        /// <summary>
        ///   Indicates whether or not the requested operation is currently in progress.
        ///   An unknown operation would have this set to <c>false</c>.
        /// </summary>
        public bool StatusOk { get; set; }

        /// <summary>
        ///   Will specify which error the device encountered (e.g., lack of paper, connection lost, etc.)
        ///   if the requested operation failed, or why the operation could not be started.
        /// </summary>
        public string DeviceResult { get; set; }

        /// <summary>
        ///    Further detail on what happened
        /// </summary>
        public string DeviceResultReason { get; set; }
    }

    /// <summary>
    /// Brief class holding a single response from a GetUpgrade request.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class OverallGetInfo
    {
       /// <summary>
        /// Device uptime
        /// </summary>
        public string SysUptime { get; set; }

        /// <summary>
        /// Request status
        /// </summary>

        public bool StatusOK { get; set; }

        /// <summary>
        /// Firmware version
        /// </summary>
        public string FWVersion { get; set; }

        /// <summary>
        /// Kick pull supported on printer
        /// </summary>

        public bool KickPullIsSupported { get; set; }

        /// <summary>
        /// If an upgrade is in progress, this is the id of that operation;
        /// otherwise, it will be null.
        /// </summary>
        public string InProgressOperationId { get; set; }

        /// <summary>
        /// Upgrade status
        /// </summary>
        public string OperationStatus { get; set; }

        /// <summary>
        /// Reason for when upgrade failed
        /// </summary>
        public string FailureReason { get; set; }
    }

    /// <summary>
    /// Brief class holding a single response from a CreateUpgrade request.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UpgradeResponse
    {
        /// <summary>
        /// The reason why an upgrade was or was not kicked off.
        /// </summary>
        public UpgradeReason Reason { get; set; }

        /// <summary>
        /// Should the reason be something other than KickedOff,
        /// then this field will hold additional details about why the upgrade was not kicked off.
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Holds the version of the firmware that will be upgraded.
        /// </summary>
        public string OriginalFWVersion { get; set; }

        /// <summary>
        /// Holds the version of the firmware that will be upgraded to.
        /// </summary>
        public string FinalFWVersion { get; set; }
    }

    /// <summary>
    /// Represents a response from AEP regarding an operation specified to it by a different assembly.
    /// Used when performing device operations, such as changing config parameter settings.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DeviceOperationsResult
    {
        /// <summary>
        /// Constructor for a <see cref="DeviceOperationsResult"/>.
        /// </summary>
        public DeviceOperationsResult()
        {
            // Created here because the property has no setter. Callers fill this instance and
            // never replace it, so it is never null.
            ResultDetails = new Dictionary<string, Newtonsoft.Json.Linq.JToken>();
        }

        /// <summary>
        /// The result sent from AEP.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// The dictionary containing any return values that were requested.
        /// </summary>
        public Dictionary<string, Newtonsoft.Json.Linq.JToken> ResultDetails { get; }
    }

    /// <summary>
    /// Formatting extensions for time spans
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Formats as hours:minutes:seconds with a fixed culture so log lines read the same on
        /// every machine. Days are not shown, so 1 day 2 h 3 min 4 s gives "02:03:04".
        /// </summary>
        public static string LogString(this TimeSpan span)
        {
            // "hh" is the hours component only, from 0 to 23, so spans of 24 hours or more lose
            // their day count here.
            return span.ToString(@"hh\:mm\:ss", new System.Globalization.CultureInfo("en-US"));
        }
    }

    /// <summary>
    /// Extensions for string dictionaries
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the key, or overwrites its value if it is already present. A plain Add would throw
        /// on a duplicate key.
        /// </summary>
        public static void Upsert(this IDictionary<string, string> pairs, string key, string value)
        {
            // A null dictionary is ignored silently rather than throwing. A null key still reaches
            // ContainsKey and follows that dictionary's own rules.
            if (pairs == null)
            {
                return;
            }

            // ContainsKey followed by a write is two operations. Callers sharing the dictionary
            // across threads must lock around this call.
            if (pairs.ContainsKey(key))
            {
                pairs[key] = value;
            }
            else
            {
                pairs.Add(key, value);
            }
        }
    }
    /// <summary>
    /// A firmware version query result.
    /// </summary>
    public class FirmwareVersionResult
    {
        /// <summary>
        /// Gets or sets the reason associated with a firmware version query.
        /// </summary>
        public DeviceResultReason Reason { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string Version { get; set; }
    }
}
