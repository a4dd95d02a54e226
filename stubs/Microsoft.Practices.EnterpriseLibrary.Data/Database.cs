// Stand-in for Enterprise Library's Data.Database: a database reached through the ADO.NET provider
// and connection string of one connectionStrings entry.
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly DbProviderFactory providerFactory;

        public Database(string connectionString, DbProviderFactory providerFactory)
        {
            ConnectionString = connectionString;
            this.providerFactory = providerFactory;
        }

        public string ConnectionString { get; }

        public DbProviderFactory DbProviderFactory
        {
            get { return providerFactory; }
        }

        public DbConnection CreateConnection()
        {
            DbConnection connection = providerFactory.CreateConnection();
            connection.ConnectionString = ConnectionString;
            return connection;
        }
    }
}
