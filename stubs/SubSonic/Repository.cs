// Stand-in for SubSonic (not served by any registry): loading, inserting and updating one object as a table row.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SubSonic.DataProviders;
using SubSonic.Query;
using SubSonic.Schema;

namespace SubSonic.Repository
{
    public interface IRepository<T>
    {
        void Load(T item, Expression<Func<T, bool>> expression);

        object Add(T item);

        void Update(T item);
    }

    public class SubSonicRepository<T> : IRepository<T> where T : class, new()
    {
        private readonly IDataProvider provider;

        public SubSonicRepository(IQuerySurface db)
        {
            provider = db.Provider;
        }

        /// <summary>
        /// Fills the item from the first row that meets the expression; leaves it as it is where none does.
        /// </summary>
        public void Load(T item, Expression<Func<T, bool>> expression)
        {
            new Select(provider).From<T>().Where(expression).Paged(0, 1).Read(reader =>
            {
                Mapping.Fill(item, reader);
                return false;
            });
        }

        /// <summary>
        /// Inserts the item's columns that have a value (the others take the table's defaults); an Id other than 0
        /// is kept. Returns the row's Id.
        /// </summary>
        public object Add(T item)
        {
            List<object> arguments = new List<object>();
            List<string> names = new List<string>();
            List<string> values = new List<string>();
            long id = 0;
            foreach (PropertyInfo column in Mapping.Columns(typeof(T)))
            {
                object value = column.GetValue(item, null);
                if (Mapping.IsId(column))
                    id = Convert.ToInt64(value);
                if (value == null || (Mapping.IsId(column) && id == 0))
                    continue;
                names.Add(Mapping.Quote(column.Name));
                values.Add(Mapping.Argument(value, arguments));
            }
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT LAST_INSERT_ID();",
                Mapping.Quote(typeof(T).Name), string.Join(", ", names), string.Join(", ", values));
            using (DbConnection connection = provider.CreateConnection())
            using (DbCommand command = Mapping.Command(connection, sql, arguments))
            {
                long inserted = Convert.ToInt64(command.ExecuteScalar());
                return id != 0 ? id : inserted;
            }
        }

        public void Update(T item)
        {
            List<object> arguments = new List<object>();
            List<string> sets = new List<string>();
            PropertyInfo id = null;
            foreach (PropertyInfo column in Mapping.Columns(typeof(T)))
            {
                if (Mapping.IsId(column))
                    id = column;
                else
                    sets.Add(Mapping.Quote(column.Name) + " = " + Mapping.Argument(column.GetValue(item, null), arguments));
            }
            string sql = string.Format("UPDATE {0} SET {1} WHERE `Id` = {2}",
                Mapping.Quote(typeof(T).Name), string.Join(", ", sets), Mapping.Argument(id.GetValue(item, null), arguments));
            using (DbConnection connection = provider.CreateConnection())
            using (DbCommand command = Mapping.Command(connection, sql, arguments))
                command.ExecuteNonQuery();
        }
    }
}
