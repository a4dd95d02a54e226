// Stand-in for Enterprise Library's ExceptionHandling.ExceptionManager: runs a named policy's entry
// for the most specific type of the exception, then applies its post-handling action.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public class ExceptionManager
    {
        private readonly IDictionary<string, IList<ExceptionPolicyEntry>> policies;

        public ExceptionManager(IDictionary<string, IList<ExceptionPolicyEntry>> policies)
        {
            this.policies = policies;
        }

        /// <summary>
        /// True when the caller should rethrow. For ThrowNewException the exception the handlers
        /// gave back is thrown from here.
        /// </summary>
        public bool HandleException(Exception exceptionToHandle, string policyName)
        {
            Exception exceptionToThrow;
            bool rethrow = HandleException(exceptionToHandle, policyName, out exceptionToThrow);
            if (exceptionToThrow != null)
            {
                throw exceptionToThrow;
            }

            return rethrow;
        }

        /// <summary>
        /// True when the caller should rethrow; for ThrowNewException the exception to throw is
        /// given back rather than thrown. An exception no entry covers is to be rethrown.
        /// </summary>
        public bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            if (exceptionToHandle == null)
            {
                throw new ArgumentNullException(nameof(exceptionToHandle));
            }

            IList<ExceptionPolicyEntry> entries;
            if (policyName == null || !policies.TryGetValue(policyName, out entries))
            {
                throw new ArgumentException("No exception policy named \"" + policyName + "\" is configured.", nameof(policyName));
            }

            exceptionToThrow = null;
            ExceptionPolicyEntry entry = null;
            for (Type type = exceptionToHandle.GetType(); type != null && entry == null; type = type.BaseType)
            {
                foreach (ExceptionPolicyEntry candidate in entries)
                {
                    if (candidate.ExceptionType == type)
                    {
                        entry = candidate;
                        break;
                    }
                }
            }

            if (entry == null)
            {
                return true;
            }

            Guid handlingInstanceId = Guid.NewGuid();
            Exception current = exceptionToHandle;
            foreach (IExceptionHandler handler in entry.Handlers)
            {
                current = handler.HandleException(current, handlingInstanceId);
            }

            switch (entry.PostHandlingAction)
            {
                case PostHandlingAction.ThrowNewException:
                    exceptionToThrow = current;
                    return true;
                case PostHandlingAction.NotifyRethrow:
                    return true;
                default:
                    return false;
            }
        }
    }
}
