// Stand-in for Microsoft.Practices.Prism.Events.EventBase (Prism 4): the base of every aggregated event.
namespace Microsoft.Practices.Prism.Events
{
    public abstract class EventBase
    {
    }
}
