/*
 * Plain holder for one named item's returned value, with its result status and reason.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    public class DeviceItemResponse
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public ConfigItemResultStatus Status { get; set; }

        public ConfigItemResultReason Reason { get; set; }
    }
}
