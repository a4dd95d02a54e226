// Stand-in for Microsoft.Practices.Prism.Events.IEventAggregator (Prism 4).
namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
