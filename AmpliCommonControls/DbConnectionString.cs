using System.Data.Common;

namespace AmpliCommonControls.DbConnectionControls
{
    /// <summary>
    /// Строка подключения к базе данных, разобранная на поля, которые правит окно настроек.
    /// </summary>
    public class DbConnectionString
    {
        public DbConnectionString(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString ?? "" };
            Server = Read(builder, "Server");
            Port = Read(builder, "Port");
            Database = Read(builder, "Database");
            UserId = Read(builder, "User Id");
            Password = Read(builder, "Password");
        }

        public string Server { get; set; }

        public string Port { get; set; }

        public string Database { get; set; }

        public string UserId { get; set; }

        public string Password { get; set; }

        private static string Read(DbConnectionStringBuilder builder, string key)
        {
            object value;
            return builder.TryGetValue(key, out value) ? value.ToString() : "";
        }

        public override string ToString()
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder["Server"] = Server;
            if (!string.IsNullOrEmpty(Port))
                builder["Port"] = Port;
            builder["Database"] = Database;
            builder["User Id"] = UserId;
            builder["Password"] = Password;
            return builder.ConnectionString;
        }
    }
}
