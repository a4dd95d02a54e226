/*
 * JSON shape for one SMTP server entry: server address, email address, a nested credential and the
 * server usage, each bound by JsonProperty to a key of the same name.
 */
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    class SmtpServerForPatch
    {
        //The Smtp servers
        [JsonProperty(PropertyName = "serverAddress")]
        public string serverAddress
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "emailAddress")]
        public string emailAddress
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "credential")]
        public Credential credential
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "serverUsage")]
        public ServerUsage serverUsage
        {
            get;
            set;
        }
    }
}
