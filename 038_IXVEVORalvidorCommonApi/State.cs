using System;
using Newtonsoft.Json;
using IXVEVO.Ralvidor.Common.Plugins;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The result and reason of an operation, as text. The texts are the names of the members of
    /// <see cref="DeviceResultStatus"/> and <see cref="DeviceResultReason"/>.
    /// </summary>
    public class State
    {
        public string Result { get; set; }
        public string Reason { get; set; }
        /// <summary>Named details of the result, each with its values.</summary>
        public StateDetailsDictionary ResultDetails { get; set; } = new StateDetailsDictionary();

        /// <summary>
        /// Gets details for the connector's own use, which are not sent.
        /// </summary>
        [JsonIgnore]
        public StateDetailsDictionary InternalResultDetails { get; } = new StateDetailsDictionary();

        /// <summary>
        /// Reads Result as a device result status. Missing text, or text that names no member, gives the first
        /// member (Pending), so it never equals a final status.
        /// </summary>
        public DeviceResultStatus ResultAsEnum()
        {
            return Enum.TryParse(this.Result, true, out DeviceResultStatus status) ? status : default(DeviceResultStatus);
        }

        /// <summary>
        /// Reads Reason as a device result reason. Missing text, or text that names no member, gives the first
        /// member (Pending).
        /// </summary>
        public DeviceResultReason ReasonAsEnum()
        {
            return Enum.TryParse(this.Reason, true, out DeviceResultReason reason) ? reason : default(DeviceResultReason);
        }
    }
}
