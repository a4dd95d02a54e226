// Stand-in for Enterprise Library's ExceptionHandling.IExceptionHandler: one step of a policy; it
// returns the exception the next step gets.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public interface IExceptionHandler
    {
        Exception HandleException(Exception exception, Guid handlingInstanceId);
    }
}
