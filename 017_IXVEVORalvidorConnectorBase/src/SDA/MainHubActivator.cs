namespace IXVEVO.Ralvidor.Connector.Base.SDA
{
    using IXVEVO.Ralvidor.Common.DependencyInjection;
    using Microsoft.AspNet.SignalR.Hubs;

    /// <summary>
    /// Creates the hubs through the connector's container, so they get its services.
    /// </summary>
    public class MainHubActivator : IHubActivator
    {
        private readonly IContainer container;

        public MainHubActivator(IContainer container)
        {
            this.container = container;
        }

        public IHub Create(HubDescriptor descriptor)
        {
            return (IHub)this.container.Resolve(descriptor.HubType);
        }
    }
}
