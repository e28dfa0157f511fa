/*
 * Builds the test database once for every test class in the "Database" collection and points the
 * program's data layer at it.
 */
using System;
using System.IO;
using DataAccess.Entities;
using MySqlConnector;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A fresh database made from db/schema.sql on the loopback server, which the program's data layer is pointed at.
    /// </summary>
    public class DatabaseFixture
    {
        public DatabaseFixture()
        {
            // METHODIC_TEST_SERVER, when set, replaces the loopback connection; the database name
            // is appended to it below.
            string server = Environment.GetEnvironmentVariable("METHODIC_TEST_SERVER")
                ?? "Server=127.0.0.1;Port=3306;User Id=methodic;Password=methodic";
            using (MySqlConnection connection = new MySqlConnection(server))
            {
                connection.Open();
                // Dropping first means each run starts from the schema alone, whatever an earlier
                // run left.
                Execute(connection, "DROP DATABASE IF EXISTS methodics_test; CREATE DATABASE methodics_test CHARACTER SET utf8mb4;");
                connection.ChangeDatabase("methodics_test");
                // schema.sql is read from the test output folder and run as one batch of
                // statements.
                Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            }
            // From here on, entity calls in the tests reach methodics_test.
            MethodicConstructorDB.ConnectionString = server + ";Database=methodics_test";
        }

        private static void Execute(MySqlConnection connection, string sql)
        {
            using (MySqlCommand command = new MySqlCommand(sql, connection))
                command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// xUnit creates DatabaseFixture once for the collection and runs its classes one after
    /// another, so they share one database.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
