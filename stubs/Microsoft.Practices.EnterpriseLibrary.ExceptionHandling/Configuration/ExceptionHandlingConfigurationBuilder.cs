// Stand-in for Enterprise Library's fluent exception-handling configuration
// (ConfigureExceptionHandling().GivenPolicyWithName(..).ForExceptionType<T>().LogToCategory(..)
// .ThenNotifyRethrow() / .ThenThrowNewException()).
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class ExceptionHandlingConfigurationBuilder
    {
        private readonly ExceptionHandlingSettings settings;
        private List<ExceptionTypeData> policy;
        private ExceptionTypeData current;

        public ExceptionHandlingConfigurationBuilder(ExceptionHandlingSettings settings)
        {
            this.settings = settings;
        }

        public ExceptionHandlingConfigurationBuilder GivenPolicyWithName(string name)
        {
            if (!settings.Policies.TryGetValue(name, out policy))
            {
                policy = new List<ExceptionTypeData>();
                settings.Policies[name] = policy;
            }

            current = null;
            return this;
        }

        public ExceptionHandlingConfigurationBuilder ForExceptionType<TException>() where TException : Exception
        {
            if (policy == null)
            {
                throw new InvalidOperationException("GivenPolicyWithName comes first.");
            }

            policy.RemoveAll(d => d.ExceptionType == typeof(TException));
            current = new ExceptionTypeData(typeof(TException));
            policy.Add(current);
            return this;
        }

        public ExceptionHandlingConfigurationBuilder LogToCategory(string categoryName)
        {
            Current.LogCategories.Add(categoryName);
            return this;
        }

        public ExceptionHandlingConfigurationBuilder ThenNotifyRethrow()
        {
            Current.PostHandlingAction = ExceptionHandling.PostHandlingAction.NotifyRethrow;
            return this;
        }

        public ExceptionHandlingConfigurationBuilder ThenThrowNewException()
        {
            Current.PostHandlingAction = ExceptionHandling.PostHandlingAction.ThrowNewException;
            return this;
        }

        public ExceptionHandlingConfigurationBuilder ThenDoNothing()
        {
            Current.PostHandlingAction = ExceptionHandling.PostHandlingAction.None;
            return this;
        }

        private ExceptionTypeData Current
        {
            get
            {
                if (current == null)
                {
                    throw new InvalidOperationException("ForExceptionType comes first.");
                }

                return current;
            }
        }
    }
}
