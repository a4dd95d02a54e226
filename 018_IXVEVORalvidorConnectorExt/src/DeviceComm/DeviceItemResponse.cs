/*
 * Holds the outcome of one device config item operation: its name, value with type name, status,
 * reason, diagnostic and extra state details.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using IXVEVO.Ralvidor.Common.Plugins;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class DeviceItemResponse
    {
        public string Name { get; set; }

        public ConfigItemResultReason Reason { get; set; }

        public ConfigItemResultStatus Status { get; set; }

        public object Value { get; set; }

        public string ValueType { get; set; }

        public DeviceItemOperation Operation { get; set; }

        public ConfigItemResultDiagnostic Diagnostic { get; set; }

        /// <summary>
        /// Created per instance and getter-only, so callers fill it but never replace it.
        /// </summary>
        public StateDetailsDictionary Details { get; } = new StateDetailsDictionary();
    }
}
