// Stand-in for Enterprise Library's ExceptionHandling.ExceptionPolicy: the process-wide exception manager.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        private static ExceptionManager manager;

        public static void SetExceptionManager(ExceptionManager exceptionManager, bool throwIfSet = true)
        {
            if (manager != null && throwIfSet)
            {
                throw new InvalidOperationException("The exception manager is already set.");
            }

            manager = exceptionManager;
        }

        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            return Current.HandleException(exceptionToHandle, policyName);
        }

        public static bool HandleException(Exception exceptionToHandle, string policyName, out Exception exceptionToThrow)
        {
            return Current.HandleException(exceptionToHandle, policyName, out exceptionToThrow);
        }

        private static ExceptionManager Current
        {
            get
            {
                if (manager == null)
                {
                    throw new InvalidOperationException("The exception manager is not set; call ExceptionPolicy.SetExceptionManager first.");
                }

                return manager;
            }
        }
    }
}
