using System;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// A log message for the cloud's server log, posted as a work result with the descriptor
    /// "wr.server_log_msg.default". ET is the event tag; CustomData holds further named values.
    /// </summary>
    public class ServerLogMessageResponse
    {
        public string ET { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public string Result { get; set; }
        /// <summary>The device result code of the work the message is about.</summary>
        public string DevStatus { get; set; }
        /// <summary>The device result reason of the work the message is about.</summary>
        public string DevReason { get; set; }
        /// <summary>The names of the items of the work, joined by ";".</summary>
        public string ConfigItem { get; set; }
        public long? DeviceId { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public Exception Exception { get; set; }
        public TimeSpan? Elapsed { get; set; }
        public Dictionary<string, string> CustomData { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Adds a named value; a name given again replaces the earlier value.
        /// </summary>
        public void AddCustomData(string name, string value)
        {
            this.CustomData[name] = value;
        }
    }
}
