/*
 * Holds the JSON shape of a legacy event. EventsLegacy maps its category, details content type and
 * details to camelCase JSON names; the outer Events class has no members of its own.
 */
using MelteRo.Pipes;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    public class Events
    {
        public Events()
        {
        }

        public class EventsLegacy
        {
        [JsonProperty(PropertyName = "eventCategory")]
        public string EventCategory { get; set; }

        [JsonProperty(PropertyName = "detailsContentType")]
        public string DetailContentType { get; set; }

        [JsonProperty(PropertyName = "details")]
        public string EventDetails { get; set; }

        public EventsLegacy()
        {
        }
        }
    }
}
