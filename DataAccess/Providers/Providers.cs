/*
 * Reads rows of the table mapped to T for paged display, building each SubSonic query on a new
 * MethodicConstructorDB provider. ItemsProvider builds every query through one private helper, so
 * ConstructQuery, the row count and the page fetch all apply the same optional filter. The two
 * subclasses only fix that filter: accounts of one user system, or methodics whose status is at
 * least Analysing. ResourceProvider separately copies the bytes of one stored resource into a
 * stream the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using DataAccess.Entities;
using DataAccess.Enums;
using SubSonic.Query;
using Utilities.DataVirtualization;

namespace DataAccess.Providers
{
    /// <summary>
    /// Записи таблицы, отобранные условием, для VirtualizingCollection. Условие читается заново при каждом запросе.
    /// </summary>
    public class ItemsProvider<T> : IItemsProvider<T> where T : class, new()
    {
        /// <summary>
        /// Null when the parameterless constructor was used; the query then gets no WHERE clause
        /// and covers every row of the table.
        /// </summary>
        private readonly Expression<Func<T, bool>> where;

        public ItemsProvider()
        {
        }

        public ItemsProvider(Expression<Func<T, bool>> where)
        {
            this.where = where;
        }

        public SqlQuery ConstructQuery()
        {
            return Query();
        }

        /// <summary>
        /// Used by ConstructQuery, FetchCount and FetchRange, so the count and the pages are always
        /// taken under the same filter.
        /// </summary>
        private SqlQuery Query(params string[] columns)
        {
            SqlQuery query = new Select(new MethodicConstructorDB().Provider, columns).From<T>();
            return where == null ? query : query.Where(where);
        }

        public int FetchCount()
        {
            // Count(*) is read back as a long and cast to the int that IItemsProvider.FetchCount
            // returns.
            return (int)Query("Count(*)").ExecuteScalar<long>();
        }

        public IList<T> FetchRange(int startIndex, int count)
        {
            // VirtualizingCollection calls this with pageIndex * pageSize as startIndex and
            // pageSize as count.
            return Query().Paged(startIndex, count).ToList<T>();
        }
    }

    /// <summary>
    /// Учётные записи одной системы.
    /// </summary>
    public class UsersProvider : ItemsProvider<User>
    {
        /// <summary>
        /// The enum is cast to int inside the expression, so the filter compares the UserSystem
        /// column with the numeric value of the enum.
        /// </summary>
        public UsersProvider(E_UserSystem userSystem)
            : base(o => o.UserSystem == (int)userSystem)
        {
        }
    }

    /// <summary>
    /// Методики, доступные к публикации: начиная со статуса "На рассмотрении".
    /// </summary>
    public class MethodicsForPublicationItemsProvider : ItemsProvider<Methodic>
    {
        /// <summary>
        /// Keeps methodics whose numeric status is Analysing or higher, so the numeric order of the
        /// E_MethodicStatus values decides which statuses are included.
        /// </summary>
        public MethodicsForPublicationItemsProvider()
            : base(o => o.Status >= (int)E_MethodicStatus.Analysing)
        {
        }
    }

    public static class ResourceProvider
    {
        /// <summary>
        /// Пишет в поток файл, хранимый в базе.
        /// </summary>
        public static void GetFile(Stream stream, long idResource)
        {
            // The whole Data array is written in a single call, starting at the stream's current
            // position; the stream is neither rewound nor flushed here.
            byte[] data = Resource.SingleOrDefault(o => o.Id == idResource).Data;
            stream.Write(data, 0, data.Length);
        }
    }
}
