// Stand-in for Enterprise Library's ExceptionHandling.PostHandlingAction: what the caller does after
// the handlers ran.
namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public enum PostHandlingAction
    {
        None = 0,
        NotifyRethrow = 1,
        ThrowNewException = 2
    }
}
