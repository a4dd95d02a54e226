/*
 * Holds the model, serial, MAC and MCID values resolved for a device.
 */
namespace MelteRo 
{
	public class ResolvedDeviceInformation 
	{
        public string ModelName { get; internal set; }

        public string SerialNumber { get; internal set; }

        public string MacAddress { get; internal set; }

        public string Mcid { get; internal set; }
    }
}
