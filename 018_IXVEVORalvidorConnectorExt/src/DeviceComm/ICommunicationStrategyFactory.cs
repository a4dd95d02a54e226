/*
 * Picks the communication strategy for a device from its identifier and the mcid value.
 */
using IXVEVO.Ralvidor.Common.Api.Proxy;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface ICommunicationStrategyFactory
    {
        ICommunicationStrategy CreateCommunicationStrategy(DeviceIdentifier deviceIdentifier, string mcid);
    }
}
