/*
 * Creates ISslValidation instances that check a device SSL handshake.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    public interface ISslStreamValidatorFactory
    {
        ISslValidation Create();
    }
}
