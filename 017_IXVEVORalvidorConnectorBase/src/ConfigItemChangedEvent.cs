/*
 * Carries one changed setting's name and new value as an event, also assigning the name to the
 * event's "name" entry.
 */
using IXVEVO.Ralvidor.Common.Code.EventRouter;

namespace IXVEVO.Ralvidor.Connector.Base
{
    public class ConfigItemChangedEvent : RalvidorEvent
    {
        public ConfigItemChangedEvent(string key, string value)
        {
            Key = key;
            Value = value;
            this["name"] = key;
        }

        public string Key { get; private set; }

        public string Value { get; private set; }
    }
}
