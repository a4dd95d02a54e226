// Stand-in for Enterprise Library's exception policy entry: the handlers and post-handling action of
// one exception type in a policy.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class ExceptionPolicyEntry
    {
        public ExceptionPolicyEntry(Type exceptionType, PostHandlingAction postHandlingAction, IEnumerable<IExceptionHandler> handlers)
        {
            ExceptionType = exceptionType;
            PostHandlingAction = postHandlingAction;
            Handlers = new List<IExceptionHandler>(handlers);
        }

        public Type ExceptionType { get; }

        public PostHandlingAction PostHandlingAction { get; }

        public IList<IExceptionHandler> Handlers { get; }
    }
}
