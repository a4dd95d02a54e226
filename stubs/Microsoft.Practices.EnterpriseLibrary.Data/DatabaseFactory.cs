// Stand-in for Enterprise Library's Data.DatabaseFactory: the process-wide database provider factory.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        private static DatabaseProviderFactory current;

        public static void SetDatabaseProviderFactory(DatabaseProviderFactory factory, bool throwIfSet = true)
        {
            if (current != null && throwIfSet)
            {
                throw new InvalidOperationException("The database provider factory is already set.");
            }

            current = factory;
        }

        public static Database CreateDatabase(string name)
        {
            if (current == null)
            {
                throw new InvalidOperationException("The database provider factory is not set.");
            }

            return current.Create(name);
        }
    }
}
