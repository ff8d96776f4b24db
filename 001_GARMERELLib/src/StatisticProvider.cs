/*
 * Keeps a registry that maps list types to StatisticProvider instances, along with a provider for
 * DataTable and DataRow[] data. Register adds a type only once, and GetProvider returns the
 * provider of the first registered type that equals the list's runtime type or is a base class of
 * it. The two static lists are parallel, with a type and its provider at the same index.
 * DataTableStatisticProvider turns rows into an IList, maps column types to expression types,
 * wraps cell values as parser literals with defaults for DBNull, and filters rows through
 * DataTable.Select.
 */
using System;
using GARMEREL.Lib.Properties;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace GARMEREL.Lib
{
    public abstract class StatisticProvider
    {
        static List<Type> ProviderTypes = new List<Type>();
        /// <summary>
        /// Both lists are static, so registrations are shared by every caller, and Providers[i]
        /// belongs to ProviderTypes[i].
        /// </summary>
        static List<StatisticProvider> Providers = new List<StatisticProvider>();

        public abstract IList GetItems(object List);
        public abstract SOLRITRABaseExpression GetValue(object list, object item,string name);
        public abstract SOLRITRAExprType GetType(object list, string name);
        public abstract IList Select(object list, string fields, string values);
        public abstract IList Select(object list, string filter);

        /// <summary>
        /// Registration order decides which provider matches first. IsSubclassOf follows class
        /// inheritance only, so a type registered as an interface never matches, and the method
        /// returns null when nothing matches.
        /// </summary>
        internal static StatisticProvider GetProvider(object list)
        {
            Type t = list.GetType();
            for (int i = 0; i < ProviderTypes.Count; i++)
                if (t == ProviderTypes[i] || t.IsSubclassOf(ProviderTypes[i]))
                    return (StatisticProvider)Providers[i];
            return null;
        }
        public static void Register(Type type, StatisticProvider provider) 
        {
            // A type that is already registered keeps its first provider, and the new one is
            // ignored.
            if (!ProviderTypes.Contains(type))
            {
                ProviderTypes.Add(type);
                Providers.Add(provider);
            }
        }
    }

    class DataTableStatisticProvider : StatisticProvider
    {
        #region StatisticProvider Members

        /// <summary>
        /// A DataRow[] is returned as it is. A DataTable's rows are copied into a new array, so
        /// later changes to the table do not change the returned list.
        /// </summary>
        public override IList GetItems(object list)
        {
            if (list is System.Data.DataRow[])
                return (System.Data.DataRow[])list;
            else
            {
                DataTable dt = (DataTable)list;
                DataRow[] rows = new DataRow[dt.Rows.Count];
                dt.Rows.CopyTo(rows, 0);
                return rows;
            }
        }

        public override SOLRITRAExprType GetType(object list, string name)
        {
            DataColumn col = null;
            if (list is DataRow[] && ((DataRow[])list).Length != 0)
                col = ((DataRow[])list)[0].Table.Columns[name];
            else if (list is DataTable)
                col = ((DataTable)list).Columns[name];
            // A table with no columns reports Object for any name. Otherwise a missing column
            // raises an exception naming the column and table.
            if (list is DataTable && ((DataTable)list).Columns.Count == 0) 
                return SOLRITRAExprType.Object;
            else
            {
                if (col == null)
                    throw new Exception(string.Format(Resources.SLibAColuna0NaoEUmaColunaValidaDaTabela1, name, ((DataTable)list).TableName));
                // string or char maps to String, bool to Boolean, int or Int16 to Integer,
                // decimal, double or float to Decimal, and DateTime to DateTime. Every other type
                // maps to Object.
                if (col != null && col.DataType == typeof(string) || col.DataType == typeof(char))
                    return SOLRITRAExprType.String;
                else if (col != null && col.DataType == typeof(bool))
                    return SOLRITRAExprType.Boolean;
                else if (col != null && col.DataType == typeof(int) || col.DataType == typeof(Int16))
                    return SOLRITRAExprType.Integer;
                else if (col != null && col.DataType == typeof(decimal) || col.DataType == typeof(Double) || col.DataType == typeof(float))
                    return SOLRITRAExprType.Decimal;
                else if (col != null && col.DataType == typeof(DateTime))
                    return SOLRITRAExprType.DateTime;
                else
                    return SOLRITRAExprType.Object;
            }
        }

        public override SOLRITRABaseExpression GetValue(object list, object item, string name)
        {
            // An empty name returns the row's index within its table instead of a column value.
            if (string.IsNullOrEmpty(name))
                return SOLRITRAExprParser.ToParserValue(((DataRow)item).Table.Rows.IndexOf((DataRow)item));

            DataColumn col = ((DataRow)item).Table.Columns[name];
            if (col == null)
                throw new Exception(string.Format(Resources.SLibAColuna0NaoEUmaColunaValidaDaTabela1, name, ((DataTable)list).TableName));

            DataRow row = (DataRow)item;
            object value = row[name];
            // DBNull becomes a default value by type: false, today's date, or 0. Convert.ToString
            // turns DBNull into an empty string.
            switch (this.GetType(list, name))
            {
                case SOLRITRAExprType.Boolean:
                    if (value != System.DBNull.Value)
                        return SOLRITRAExprParser.ToParserValue(Convert.ToBoolean(value));
                    else
                        return SOLRITRAExprParser.ToParserValue(false);
                case SOLRITRAExprType.DateTime:
                    if (value != System.DBNull.Value)
                        return SOLRITRAExprParser.ToParserValue(Convert.ToDateTime(value));
                    else
                        return SOLRITRAExprParser.ToParserValue(DateTime.Today.Date);
                case SOLRITRAExprType.Decimal:
                    if (value != System.DBNull.Value)
                        return SOLRITRAExprParser.ToParserValue(Convert.ToDecimal(value));
                    else
                        return SOLRITRAExprParser.ToParserValue(0);
                case SOLRITRAExprType.Integer:
                case SOLRITRAExprType.Enum:
                    if (value != System.DBNull.Value)
                        return SOLRITRAExprParser.ToParserValue(Convert.ToInt32(value));
                    else
                        return SOLRITRAExprParser.ToParserValue(0);
                case SOLRITRAExprType.String:
                    return SOLRITRAExprParser.ToParserValue(Convert.ToString(value));
                default:
                    return SOLRITRAExprParser.ToParserValue(value);
            }
        }

        /// <summary>
        /// Fields and values are split on ';' and paired by index, so "a;b" with "1;2" builds "(a =
        /// 1) AND (b = 2)". Values are inserted as given, so string values must already carry
        /// DataTable filter quotes. Fewer values than fields throws IndexOutOfRangeException.
        /// </summary>
        public override IList Select(object list, string fields, string values)
        {
            string[] names = fields.Split(new char[]{';'});
            string[] vals = values.Split(new char[]{';'});
            StringBuilder filter = new StringBuilder();
            for (int i = 0; i < names.Length; i++)
            {
                if (filter.Length > 0)
                    filter.Append(" AND ");
                filter.Append(string.Format("({0} = {1})", names[i], vals[i]));
            }
            return this.Select(list, filter.ToString());
            
        }

        public override IList Select(object list, string filter)
        {
            // A table with no columns yields an empty array without running the filter. The list
            // must be a DataTable here.
            if(((DataTable)list).Columns.Count == 0)
                return new DataRow[]{};
            else
                return ((DataTable)list).Select(filter);
        }

        #endregion
    }
}
