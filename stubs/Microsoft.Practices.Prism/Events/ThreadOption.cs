// Stand-in for Microsoft.Practices.Prism.Events.ThreadOption (Prism 4): where a subscriber is called.
namespace Microsoft.Practices.Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }
}
