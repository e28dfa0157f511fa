// Stand-in for SubSonic (not served by any registry): queries built from the code's lambda expressions into
// parameterized SQL, run on MariaDB through MySqlConnector. Table = class name, columns = public scalar
// properties, Id = the AUTO_INCREMENT key.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SubSonic.DataProviders;

namespace SubSonic.Query
{
    public class SqlQuery
    {
        private readonly IDataProvider provider;
        private readonly string columns;
        private readonly List<string> conditions = new List<string>();
        private readonly List<object> arguments = new List<object>();
        private Type table;
        private string limit = "";

        protected SqlQuery(IDataProvider provider, string columns)
        {
            this.provider = provider;
            this.columns = columns;
        }

        public SqlQuery From<T>()
        {
            table = typeof(T);
            return this;
        }

        public SqlQuery Where<T>(Expression<Func<T, bool>> expression)
        {
            conditions.Add(SqlWriter.Write(expression.Body, arguments));
            return this;
        }

        /// <summary>
        /// Only the rows from startIndex on, at most count of them (in the order of Id).
        /// </summary>
        public SqlQuery Paged(int startIndex, int count)
        {
            // In this stub startIndex is a zero-based row offset and count is the row limit,
            // unlike SubSonic, whose Paged takes a one-based page number and a page size.
            limit = string.Format(CultureInfo.InvariantCulture, " LIMIT {0} OFFSET {1}", count, startIndex);
            return this;
        }

        private string Sql(bool ordered)
        {
            string sql = "SELECT " + columns + " FROM " + Mapping.Quote(table.Name);
            if (conditions.Count > 0)
                sql += " WHERE " + string.Join(" AND ", conditions);
            return ordered ? sql + " ORDER BY `Id`" + limit : sql;
        }

        internal void Read(Func<DbDataReader, bool> row)
        {
            using (DbConnection connection = provider.CreateConnection())
            using (DbCommand command = Mapping.Command(connection, Sql(true), arguments))
            using (DbDataReader reader = command.ExecuteReader())
            {
                while (reader.Read() && row(reader))
                {
                }
            }
        }

        public List<T> ToList<T>() where T : new()
        {
            List<T> list = new List<T>();
            Read(reader =>
            {
                T item = new T();
                Mapping.Fill(item, reader);
                list.Add(item);
                return true;
            });
            return list;
        }

        public T ExecuteScalar<T>()
        {
            using (DbConnection connection = provider.CreateConnection())
            using (DbCommand command = Mapping.Command(connection, Sql(false), arguments))
                return (T)Mapping.ConvertTo(command.ExecuteScalar(), typeof(T));
        }
    }

    public class Select : SqlQuery
    {
        /// <param name="columns">Columns or expressions as they go into the SQL, e.g. "Count(*)"; none means all.</param>
        public Select(IDataProvider provider, params string[] columns)
            : base(provider, columns.Length == 0 ? "*" : string.Join(", ", columns))
        {
        }
    }

    public class Delete<T>
    {
        private readonly IDataProvider provider;
        private readonly List<object> arguments = new List<object>();
        private string condition;

        public Delete(IDataProvider provider)
        {
            this.provider = provider;
        }

        public Delete<T> Where(Expression<Func<T, bool>> expression)
        {
            condition = SqlWriter.Write(expression.Body, arguments);
            return this;
        }

        public int Execute()
        {
            string sql = "DELETE FROM " + Mapping.Quote(typeof(T).Name) + (condition == null ? "" : " WHERE " + condition);
            using (DbConnection connection = provider.CreateConnection())
            using (DbCommand command = Mapping.Command(connection, sql, arguments))
                return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Writes a predicate as SQL; values that do not depend on the row are evaluated now and passed as parameters.
    /// </summary>
    internal static class SqlWriter
    {
        public static string Write(Expression e, List<object> arguments)
        {
            if (!ParameterFinder.Uses(e))
                return Mapping.Argument(Evaluate(e), arguments);
            switch (e.NodeType)
            {
                case ExpressionType.AndAlso:
                    return Binary((BinaryExpression)e, "AND", arguments);
                case ExpressionType.OrElse:
                    return Binary((BinaryExpression)e, "OR", arguments);
                case ExpressionType.Not:
                    return "(NOT " + Write(((UnaryExpression)e).Operand, arguments) + ")";
                case ExpressionType.Convert:
                case ExpressionType.ConvertChecked:
                    return Write(((UnaryExpression)e).Operand, arguments);
                case ExpressionType.Equal:
                    return Compare(((BinaryExpression)e).Left, ((BinaryExpression)e).Right, "=", "IS", arguments);
                case ExpressionType.NotEqual:
                    return Compare(((BinaryExpression)e).Left, ((BinaryExpression)e).Right, "<>", "IS NOT", arguments);
                case ExpressionType.LessThan:
                    return Binary((BinaryExpression)e, "<", arguments);
                case ExpressionType.LessThanOrEqual:
                    return Binary((BinaryExpression)e, "<=", arguments);
                case ExpressionType.GreaterThan:
                    return Binary((BinaryExpression)e, ">", arguments);
                case ExpressionType.GreaterThanOrEqual:
                    return Binary((BinaryExpression)e, ">=", arguments);
                case ExpressionType.MemberAccess:
                    MemberExpression member = (MemberExpression)e;
                    if (member.Expression is ParameterExpression)
                        return Mapping.Quote(member.Member.Name);
                    if (member.Member.Name == "Value" && Nullable.GetUnderlyingType(member.Expression.Type) != null)
                        return Write(member.Expression, arguments);
                    break;
                case ExpressionType.Call:
                    MethodCallExpression call = (MethodCallExpression)e;
                    if (call.Method.Name == "Equals" && call.Object != null && call.Arguments.Count == 1)
                        return Compare(call.Object, call.Arguments[0], "=", "IS", arguments);
                    break;
            }
            throw new NotSupportedException("No SQL for the expression " + e);
        }

        private static string Binary(BinaryExpression e, string op, List<object> arguments)
        {
            return "(" + Write(e.Left, arguments) + " " + op + " " + Write(e.Right, arguments) + ")";
        }

        /// <summary>
        /// A side that is null where the query runs (written as NULL) is compared with IS / IS NOT.
        /// </summary>
        private static string Compare(Expression left, Expression right, string op, string nullOp, List<object> arguments)
        {
            string l = Write(left, arguments);
            string r = Write(right, arguments);
            if (r == "NULL")
                return "(" + l + " " + nullOp + " NULL)";
            if (l == "NULL")
                return "(" + r + " " + nullOp + " NULL)";
            return "(" + l + " " + op + " " + r + ")";
        }

        private static object Evaluate(Expression e)
        {
            ConstantExpression constant = e as ConstantExpression;
            if (constant != null)
                return constant.Value;
            MemberExpression member = e as MemberExpression;
            if (member != null && (member.Expression == null || Nullable.GetUnderlyingType(member.Expression.Type) == null))
            {
                object target = member.Expression == null ? null : Evaluate(member.Expression);
                FieldInfo field = member.Member as FieldInfo;
                return field != null ? field.GetValue(target) : ((PropertyInfo)member.Member).GetValue(target, null);
            }
            return Expression.Lambda(e).Compile().DynamicInvoke();
        }

        private class ParameterFinder : ExpressionVisitor
        {
            private bool found;

            public static bool Uses(Expression e)
            {
                ParameterFinder finder = new ParameterFinder();
                finder.Visit(e);
                return finder.found;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                found = true;
                return node;
            }
        }
    }

    /// <summary>
    /// How classes map onto tables: table = class name, columns = public scalar read/write properties.
    /// </summary>
    internal static class Mapping
    {
        private static readonly Dictionary<Type, PropertyInfo[]> columns = new Dictionary<Type, PropertyInfo[]>();

        public static string Quote(string name)
        {
            return "`" + name + "`";
        }

        public static PropertyInfo[] Columns(Type type)
        {
            lock (columns)
            {
                PropertyInfo[] result;
                if (!columns.TryGetValue(type, out result))
                {
                    result = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && IsScalar(p.PropertyType))
                        .ToArray();
                    columns[type] = result;
                }
                return result;
            }
        }

        public static bool IsId(PropertyInfo column)
        {
            return column.Name == "Id";
        }

        private static bool IsScalar(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
                || type == typeof(decimal) || type == typeof(byte[]);
        }

        public static string Argument(object value, List<object> arguments)
        {
            if (value == null)
                return "NULL";
            arguments.Add(value.GetType().IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value);
            return "@p" + (arguments.Count - 1);
        }

        public static DbCommand Command(DbConnection connection, string sql, IList<object> arguments)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < arguments.Count; i++)
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = arguments[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        public static void Fill(object item, DbDataReader reader)
        {
            PropertyInfo[] properties = Columns(item.GetType());
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                PropertyInfo property = properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
                if (property != null)
                    property.SetValue(item, ConvertTo(reader.GetValue(i), property.PropertyType), null);
            }
        }

        public static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
                return type.IsValueType && target == type ? Activator.CreateInstance(type) : null;
            if (target.IsEnum)
                return Enum.ToObject(target, value);
            return target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
