namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Copies the identity fields of the library's device information into the connector's own
    /// type. A null input gives null.
    /// </summary>
    public class Translator : ITranslator
    {
        public InternalDeviceInformation TranslateInformation(
            McoTranslation.Message.DeviceInformation eapDeviceInformation)
        {
            if (eapDeviceInformation == null)
            {
                return null;
            }

            return new InternalDeviceInformation
            {
                MacAddress = eapDeviceInformation.MacAddress,
                ModelName = eapDeviceInformation.ModelName,
                SerialNumber = eapDeviceInformation.SerialNumber
            };
        }
    }
}
