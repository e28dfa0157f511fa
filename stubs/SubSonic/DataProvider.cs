// Stand-in for SubSonic (not served by any registry): the data provider the code hands to its queries.
using System.Data.Common;
using MySqlConnector;

namespace SubSonic.DataProviders
{
    public interface IDataProvider
    {
        DbConnection CreateConnection();
    }

    /// <summary>
    /// Provider for a MariaDB/MySQL database given by its connection string.
    /// </summary>
    public class DbDataProvider : IDataProvider
    {
        private readonly string connectionString;

        public DbDataProvider(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DbConnection CreateConnection()
        {
            DbConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}

namespace SubSonic.Schema
{
    using SubSonic.DataProviders;

    /// <summary>
    /// A database the repositories work on.
    /// </summary>
    public interface IQuerySurface
    {
        IDataProvider Provider { get; }
    }
}
