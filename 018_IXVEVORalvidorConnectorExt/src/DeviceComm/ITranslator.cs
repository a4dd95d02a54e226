/*
 * Turns Mco device information into the connector's internal device information.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface ITranslator
    {
        InternalDeviceInformation TranslateInformation(
            McoTranslation.Message.DeviceInformation eapDeviceInformation);
    }
}
