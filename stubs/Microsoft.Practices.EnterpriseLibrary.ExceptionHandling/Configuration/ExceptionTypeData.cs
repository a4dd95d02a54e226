// Stand-in for Enterprise Library's ExceptionHandling.Configuration.ExceptionTypeData: one exception
// type of a policy, the categories it is logged to and the post-handling action.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration
{
    public class ExceptionTypeData
    {
        public ExceptionTypeData(Type exceptionType)
        {
            ExceptionType = exceptionType;
        }

        public Type ExceptionType { get; }

        public List<string> LogCategories { get; } = new List<string>();

        public PostHandlingAction PostHandlingAction { get; set; }
    }
}
