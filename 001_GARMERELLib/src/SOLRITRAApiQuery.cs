/*
 * Holds the parameters of an API list request (selected fields, expansions, ordering, paging,
 * filters and route values) and turns them into SQL fragments or applies them to lists already in
 * memory. Field, expand and order values are comma-separated strings, and an order entry with a
 * leading "-" means descending. SQL text is built from one of two sources: a DataTable whose
 * columns carry an API name and an origin column through GetProps, or a dictionary that maps API
 * names to arrays of SQL columns. Both sources match names without regard to case. For in-memory
 * lists, SortList hands the order to System.Linq.Dynamic.Core, FilterList compares property values
 * against Filter or a sample object, and RestrictFieldsInTheList nulls properties that Fields does
 * not name. Paging requests one row more than PageSize so that HasNext can tell whether another
 * page exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Linq.Dynamic.Core;

using System.Collections.Specialized;
using System.Reflection;
using Newtonsoft.Json;
using System.ComponentModel;
using GARMEREL.Lib;
using GARMEREL.Lib.Api.CustomAttributes;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Members read the public properties when they are called, so changing Fields, Order, Page or
    /// Filter after construction affects every later result.
    /// </summary>
    public class SOLRITRAApiQuery
    {
        /// <summary>
        /// These defaults are returned by the Page and PageSize getters whenever the stored value
        /// is zero or negative.
        /// </summary>
        private const int DefaultPage = 1;
        private const int DefaultPageSize = 20;

        /// <summary>
        /// Comma-separated names read by ContainsExpand; when null or empty, no name counts as
        /// expanded.
        /// </summary>
        public string Expand { get; set; }
        
        /// <summary>
        /// ApiNames of the properties to return
        /// </summary>
        public string Fields { get; set; }
        #region Order

        /// <summary>
        /// Never null, because the setter turns null into an empty string and trims any other
        /// value, so the Split calls on Order in GetOrderFields and SortList always have a string
        /// to work on.
        /// </summary>
        private string _order = String.Empty;

        public string Order
        {
            get { return _order; }
            set
            {
                if (value == null)
                    _order = String.Empty;
                else
                    _order = value.Trim();
            }
        }

        #endregion

        private int _page = DefaultPage;

        public int Page
        {
            get
            {
                // Stored values of zero or below read back as the default, so Page = 0 reads as 1
                // while _page keeps the 0.
                if (_page > 0)
                    return _page;
                return DefaultPage;
            }

            set { _page = value; }
        }

        private int _pageSize = DefaultPageSize;

        public virtual int PageSize
        {
            get
            {
                // Same fallback as Page: for example, PageSize = -5 reads as 20. Because both
                // getters return at least 1, GetStartRecord can never go negative.
                if (_pageSize > 0)
                    return _pageSize;
                return DefaultPageSize;
            }

            set { _pageSize = value; }
        }

        [Obsolete("Os métodos de gerar querys SQL deverá ser utilizado a partir dos métodos homônimos GARMEREL.Lib.Api.Util.ApiDataServerSqlBuilder." +
            "Após atividade de refactor estes métodos serão removidos da classe SOLRITRAApiQuery")]
        public string[] GetSQLFields(DataTable table)
        {
            // Only the whole Fields string is trimmed; each piece is compared exactly as the split
            // leaves it.
            var selectedFields = this.Fields?.Trim().Split(new char[] { ',' });
            // Array Contains here uses default string equality, so only a lowercase "id" entry
            // sets this flag.
            var idSelected = selectedFields?.Contains("id") ?? false;
            // Starts true and turns false as soon as any column has the API name "id". The
            // primary-key fallback below therefore runs only when "id" was requested and no column
            // is mapped to it.
            var fieldFound = true;

            List<string> fields = new List<string>();

            foreach (DataColumn column in table.Columns)
            {
                // Convert.ToString turns a missing value into an empty string, so columns without
                // an API name are skipped entirely.
                string propName = Convert.ToString(column.GetProps(ColProps.ApiName));

                if (!string.IsNullOrEmpty(propName))
                {
                    if (string.Compare(propName, "id", StringComparison.InvariantCultureIgnoreCase) == 0)
                        fieldFound = false;

                    //verifica se uma das colunas selecionadas esta na lista de colunas do banco de dados, em caso afirmativo renomeia a coluna
                    if (!(selectedFields?.Length > 0) || Contains(selectedFields, propName))
                    {
                        string sqlColumnName = Convert.ToString(column.GetProps(ColProps.Origin));

                        if (!string.IsNullOrEmpty(sqlColumnName))
                        {
                            // Duplicates are dropped, so two API names that point to the same
                            // origin column produce one SELECT entry.
                            if (!fields.Contains(sqlColumnName))
                                fields.Add(sqlColumnName);
                        }
                    }
                }
            }

            //caso o campo id tenha sido solicitado e esteja na tabela, verifica se foi encontrado
            if (idSelected && fieldFound)
            {
                // Example: with Fields "id,name", no column named id, and primary key PK1, the
                // result is the name column's origin followed by PK1's origin.
                foreach (DataColumn column in table.PrimaryKey)
                {
                    string sqlColumnName = Convert.ToString(column.GetProps(ColProps.Origin));

                    if (!string.IsNullOrEmpty(sqlColumnName))
                    {
                        if (!fields.Contains(sqlColumnName))
                            fields.Add(sqlColumnName);
                    }
                }
            }

            // Throws when nothing resolved, for example when Fields names only unknown properties
            // or no selected column has an origin.
            if (fields.Count <= 0)
                throw new ApiQueryInvalidFieldsException();

            return fields.ToArray();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string[] GetSQLFields(Dictionary<string, string[]> mapping)
        {
            // Unlike the DataTable overload, this returns an empty array instead of throwing when
            // nothing matches, and it has no primary-key fallback for "id".
            var selectedFields = this.Fields?.Trim().Split(new char[] { ',' });
            List<string> fields = GetMappingFieldsList(mapping, selectedFields);
            return fields.ToArray();
        }

        //Referente ao Fields
        public virtual string[] GetSelectedFieldNames()
        {
            // Each piece is trimmed here. A null Fields yields an empty array, which
            // GetMappingFieldsList treats as "select every mapped column".
            return this.Fields?.Split(new char[] { ',' })
                                .Select(field => field.Trim())
                                .ToArray() ?? new string[0];
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public List<string> GetMappingFieldsList(Dictionary<string, string[]> mapping, string[] selectedFields)
        {
            // Columns come out in the mapping's enumeration order, not in the order given in
            // Fields. Every SQL column of a matching key is added, skipping empty names and
            // repeats. Example: mapping {"name":["N1","N2"],"age":["A"]} with selectedFields
            // ["NAME"] gives ["N1","N2"].
            List<string> fields = new List<string>();

            foreach (KeyValuePair<string, string[]> item in mapping)
            {
                if (!(selectedFields?.Length > 0) || Contains(selectedFields, item.Key))
                {
                    string[] values = item.Value;

                    foreach (string sqlColumnName in values)
                    {
                        if (!string.IsNullOrEmpty(sqlColumnName) && !fields.Contains(sqlColumnName))
                            fields.Add(sqlColumnName);
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// String.Compare with ignoreCase true uses the current culture and does no trimming, so "
        /// name" does not match "name".
        /// </summary>
        private static bool Contains(string[] fields, string field)
        {
            foreach (string item in fields)
                if (String.Compare(item, field, true) == 0)
                    return true;

            return false;
        }

        [Obsolete("Os métodos de gerar querys SQL deverá ser utilizado a partir dos métodos homônimos GARMEREL.Lib.Api.Util.ApiDataServerSqlBuilder." +
            "Após atividade de refactor estes métodos serão removidos da classe SOLRITRAApiQuery", true)]
        public object[] GetSQLFilter(DataTable table)
        {
            // Always throws; the Obsolete attribute with error set to true already stops code that
            // calls it from compiling.
            throw new NotImplementedException("Método GetSQLFilter foi removido da classe SOLRITRAApiQuery. utilizar o método com mesmo nome em GARMEREL.Lib.Api.Util.ApiDataServerSqlBuilder ");
        }

        /// <summary>
        /// Returns the first column whose API name matches without regard to case, or null when
        /// none does.
        /// </summary>
        private static DataColumn GetDataColumnOfProperty(DataTable table, string propertyName)
        {
            foreach (DataColumn column in table.Columns)
            {
                string propName = Convert.ToString(column.GetProps(ColProps.ApiName));
                if (String.Compare(propName, propertyName, true) == 0)
                    return column;
            }
            return null;
        }

        private static string GetTableColumnNameOfProperty(DataTable table, string propertyName)
        {
            DataColumn column = GetDataColumnOfProperty(table, propertyName);
            if (column != null)
                return GetDbColumnName(column);
            return null;
        }

        /// <summary>
        /// Calls ToString directly on the origin value instead of going through Convert.ToString as
        /// the other readers of GetProps do.
        /// </summary>
        private static string GetDbColumnName(DataColumn sqlColumn)
        {
            return sqlColumn.GetProps(ColProps.Origin).ToString();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a partir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public object[] GetSQLFilter(Dictionary<string, string[]> mapping)
        {
            // Uses this instance's Filter collection as the source of selected filters.
            return GetSQLFilter(Filter, mapping);
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public static string GetFieldName(Dictionary<string, string[]> mapping, string key)
        {
            // Returns only the first SQL column of the first key that matches without regard to
            // case, so ordering and filtering use one column even when the mapping lists several.
            // Returns null when no key matches.
            foreach (KeyValuePair<string, string[]> item in mapping)
                if (String.Compare(item.Key, key, true) == 0)
                    return item.Value[0];
            return null;
        }

        [Obsolete("Os métodos de gerar querys SQL deverá ser utilizado a partir dos métodos homônimos GARMEREL.Lib.Api.Util.ApiDataServerSqlBuilder." +
            "Após atividade de refactor estes métodos serão removidos da classe SOLRITRAApiQuery")]
        public virtual string GetSQLOrder(DataTable table)
        {
            // Example: Order "-name,id", where name maps to NAME_COL, no column is named id, and
            // PK1 is the primary key, gives "ORDER BY NAME_COL DESC, PK1". An empty Order returns
            // null, and an Order whose keys all fail to resolve returns an empty string.
            if (!string.IsNullOrEmpty(this.Order))
            {
                StringBuilder builder = new StringBuilder();

                string[] orderFields = this.Order.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string field in orderFields)
                {
                    bool desc = false;
                    string key = field.Trim();
                    // Only one leading "-" is removed, and the rest is not trimmed again, so "-
                    // name" leaves " name" as the key.
                    if (key.StartsWith("-"))
                    {
                        desc = true;
                        key = key.Substring(1);
                    }                    
                    AppendFieldNameToSQLString(ref builder, table, key, desc);
                }

                return builder.ToString();
            }
            else
                return null;
        }

        /// <summary>
        /// Keys that resolve to no column are skipped silently and leave the builder unchanged.
        /// </summary>
        protected void AppendFieldNameToSQLString(ref StringBuilder builder, DataTable table, string key, bool descending)
        {
            IEnumerable<string> columnNames = GetColumnsToOrder(table, key);
            if (columnNames != null && columnNames.Any())
            {
                foreach (string columnName in columnNames)
                {
                    ConcatenateOrderByStatement(builder, descending, columnName);
                }
            }
        }

        /// <summary>
        /// A DataTable column with a matching API name takes precedence over the "id" fallback.
        /// "id" expands to every primary-key column, each sorted in the same direction, and an
        /// empty PrimaryKey yields an empty sequence.
        /// </summary>
        private static IEnumerable<string> GetColumnsToOrder(DataTable table, string key)
        {
            var fieldInDataTable = GetTableColumnNameOfProperty(table, key);
            if (fieldInDataTable is not null)
            {
                return new[] { fieldInDataTable };
            }
            else if (string.Equals(key, "id", StringComparison.OrdinalIgnoreCase))
            {
                return table.PrimaryKey.Select(c => GetDbColumnName(c));
            }
            return null;
        }

        private static void ConcatenateOrderByStatement(StringBuilder builder, bool descending, string columnName)
        {
            // The first column opens the clause, so the builder must be empty or already hold text
            // produced by this same routine.
            if (builder.Length > 0) builder.Append(", ");
            else builder.Append("ORDER BY ");

            builder.Append(columnName);

            if (descending)
                builder.Append(" DESC");
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLOrder(Dictionary<string, string[]> mapping)
        {
            var orderFields = GetOrderFields();
            return GetSQLOrder(mapping, orderFields);
        }

        //Referente ao Order
        public virtual string[] GetOrderFields()
        {
            // Empty entries are removed, so "a,,b" yields two entries. Entries are not trimmed
            // here; GetSQLOrder trims each one.
            return this.Order.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        //Referente ao Order
        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLOrder(Dictionary<string, string[]> mapping, string[] orderFields)
        {
            // A null or empty array returns null; otherwise the result may still be an empty
            // string if no key maps to a column.
            if (orderFields != null && orderFields.Any())
            {
                StringBuilder builder = new StringBuilder();
                foreach (string field in orderFields)
                {
                    bool desc = false;
                    string key = field.Trim();
                    if (key.StartsWith("-"))
                    {
                        desc = true;
                        key = key.Substring(1);
                    }
                    
                    AppendFieldNameToSQLString(ref builder, mapping, key, desc);
                }

                return builder.ToString();

            }
            return null;
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        protected void AppendFieldNameToSQLString(ref StringBuilder builder, Dictionary<string, string[]> mapping, string key, bool descending)
        {
            // Writes the same clause format as ConcatenateOrderByStatement, but uses only the
            // first SQL column that GetFieldName returns.
            string fieldName = GetFieldName(mapping, key);
            if (!string.IsNullOrEmpty(fieldName))
            {
                if (builder.Length > 0) builder.Append(", ");
                else builder.Append("ORDER BY ");
                builder.Append(fieldName);

                if (descending)
                    builder.Append(" DESC");
            }
        }

        #region Campos

        /// <summary>
        /// Empty Fields means every field is returned, so the answer is true. Otherwise fieldName
        /// must be non-null because Trim is called on it, and it is compared with each trimmed
        /// entry.
        /// </summary>
        public virtual bool ContainsField(string fieldName, bool ignoreCase = true)
        {
            if (String.IsNullOrEmpty(Fields))
                return true;

            fieldName = fieldName.Trim();
            string[] fields = Fields.Split(new char[] { ',' });
            foreach (string item in fields)
                if (String.Compare(item.Trim(), fieldName, ignoreCase) == 0)
                    return true;

            return false;
        }
        #endregion

        #region Expand        
        /// <summary>
        /// Defaults the opposite way from ContainsField: an empty Expand means nothing is expanded.
        /// </summary>
        public bool ContainsExpand(string expandName, bool ignoreCase = true)
        {
            if (!string.IsNullOrEmpty(Expand))
            {
                expandName = expandName.Trim();
                string[] fields = Expand.Split(new char[] { ',' });
                foreach (string item in fields)
                    if (String.Compare(item.Trim(), expandName, ignoreCase) == 0)
                        return true;
            }

            return false;
        }
        #endregion

        #region SQL
        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        private string GetSQL(string tableName, SOLRITRAApiQuery query, Dictionary<string, string[]> mapping)
        {
            // Produces "SELECT a,b", a newline, then " FROM tableName (NOLOCK) " and a newline. It
            // uses the passed query's Fields rather than this instance's, and inserts tableName
            // exactly as given.
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT ");
            builder.Append(String.Join(",", query.GetSQLFields(mapping)));
            builder.AppendLine();
            builder.AppendLine(" FROM " + tableName + " (NOLOCK) ");
            return builder.ToString();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        private string GetSQL(string tableName, Dictionary<string, string[]> mapping, string[] fields)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("SELECT ");

            // A null or empty fields array selects every column in the mapping.
            List<string> fs = GetMappingFieldsList(mapping, fields);
            builder.Append(String.Join(",", fs));

            builder.AppendLine();
            builder.AppendLine(" FROM " + tableName + " (NOLOCK) ");
            return builder.ToString();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLOne(string tableName, SOLRITRAApiQuery query, Dictionary<string, string[]> mapping)
        {
            // Returns only the SELECT and FROM part, with no WHERE marker and no ORDER BY.
            StringBuilder builder = new StringBuilder();
            builder.Append(GetSQL(tableName, query, mapping));

            return builder.ToString();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLAll(string tableName, SOLRITRAApiQuery query, Dictionary<string, string[]> mapping)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(GetSQL(tableName, query, mapping));
            // A line holding only a SQL comment sits between FROM and ORDER BY. When there is no
            // order, AppendLine(null) adds just a line break.
            builder.AppendLine("/*WHERE*/");
            builder.AppendLine(query.GetSQLOrder(mapping));

            return builder.ToString();
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLAll(string tableName, Dictionary<string, string[]> mapping)
        {
            // Uses this instance's trimmed Fields pieces and its untrimmed Order entries.
            return GetSQLAll(tableName, mapping, GetSelectedFieldNames(), GetOrderFields());
        }

        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        public virtual string GetSQLAll(string tableName, Dictionary<string, string[]> mapping, string[] fields, string[] orderFields)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(GetSQL(tableName, mapping, fields));
            builder.AppendLine("/*WHERE*/");
            builder.AppendLine(GetSQLOrder(mapping, orderFields));

            return builder.ToString();
        }

        public virtual int GetMaxRecords(SOLRITRAApiQuery query)
        {
            // Uses the PageSize of the query passed in, not this instance's. Example: PageSize 20
            // asks for 21 rows, and the extra row is what HasNext detects.
            int maxRecords = query.PageSize + 1;
            return maxRecords;
        }

        public virtual int GetStartRecord()
        {
            // Zero-based row offset: for example, Page 3 with PageSize 20 skips 40 rows.
            int startRecord = (Page - 1) * PageSize;
            return startRecord;
        }
        #endregion

        #region Next
        public virtual bool HasNext<T>(SOLRITRAApiQuery query, List<T> items)
        {
            // The query argument is not read; only the item count matters.
            return HasNext(items.Count);
        }

        public virtual bool HasNext(int itemsCount)
        {
            // Example: with PageSize 20, 21 fetched items means another page exists, while 20
            // means it does not.
            return itemsCount > GetExpectedPagedSize();
        }

        public virtual int GetExpectedPagedSize()
        {
            return PageSize;
        } 
        #endregion

        #region Listas


        //Adiciona paginaçao a listas ja povoadas
        [Obsolete("caso deseje fazer uma paginação em memória utilize o método de extensão de listas", true)]
        [Browsable(false)]
        public virtual List<T> PaginateList<T>(List<T> list, int startRecord, int pageSize)
             where T : class
        {
            // Obsolete with error set to true, so calls do not compile; it only forwards to
            // SOLRITRAListUtils.
            return SOLRITRAListUtils.PaginateList(list, startRecord, pageSize);
        }


        //queryDinamico 
        [Browsable(false)]
        public virtual List<T> SortList<T>(List<T> list)
             where T : class
        {
            // Returns the same list instance when Order is empty, and a new list otherwise. Keys
            // are passed to Dynamic LINQ as written, so they must be member names of T rather than
            // API names.
            var sortedList = list;

            if (!string.IsNullOrEmpty(this.Order))
            {                
                StringBuilder builder = new StringBuilder();

                string[] orderFields = this.Order.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (string field in orderFields)
                {
                    bool desc = false;
                    string key = field.Trim();
                    if (key.StartsWith("-"))
                    {
                        desc = true;
                        key = key.Substring(1);
                    }
                    
                    
                    GetOrderStatement(ref builder, key, desc);
                }

                // Dynamic LINQ parses the clause text, and an unknown member name makes it throw;
                // TrySortList exists to absorb that.
                sortedList = list.AsQueryable().OrderBy(builder.ToString()).ToList();
            }

            return sortedList;
        }

        [Browsable(false)]
        public bool TrySortList<T>(List<T> list, out List<T> sortedList)
            where T : class
        {
            // sortedList is assigned before the attempt, so on any exception the caller gets the
            // unsorted input together with false.
            sortedList = list;
            try
            {
                sortedList = SortList(list);
                return true;
            }
            catch { }
            return false;
        }

        protected void GetOrderStatement(ref StringBuilder builder, string key, bool descending)
        {
            string desc = string.Empty;

            if (descending)
                desc = "desc";

            if (builder.Length > 0) builder.Append(", ");
            // Ascending entries end with a trailing space: for example, Order "-age,name" builds
            // "age desc, name ".
            builder.Append(key+" "+desc);
        }


        public virtual List<T> FilterList<T>(List<T> list, T filter, string[] validationIgnoreFieldsList, List<PropertyInfo> propertyList = null) where T : class
        {
                // An item is kept when ValidateByFilter returns it rather than null. Passing null
                // for propertyList compares every public property of T.
                return list.FindAll(x => ValidateByFilter(x, filter, validationIgnoreFieldsList, propertyList) != null);
        }
        protected T ValidateByFilter<T>(T item, T filter, string[] validationIgnoreFieldsList, List<PropertyInfo> propertyList = null) where T : class
        {
            if (propertyList == null)
            {
                propertyList = this.GetAllProperties<T>();
            }

            // A null filter keeps every item.
            if (filter == null)
                return item;
            foreach (PropertyInfo prop in propertyList)
            {
                // After the first mismatching property sets item to null, the loop stops and the
                // item is dropped.
                if (item == null)
                {
                    break;
                }
                // Property names in the ignore list are matched without regard to case, and those
                // properties are never compared.
                if (validationIgnoreFieldsList != null && validationIgnoreFieldsList.Length > 0 && validationIgnoreFieldsList.Contains(prop.Name, StringComparer.InvariantCultureIgnoreCase))
                {
                    continue;
                }
                var value = prop.GetValue(item);
                var fieldValue = prop.GetValue(filter);
                var type = prop.GetType();
                // Returns the item when the values match and null when they don't. The string
                // rules apply whenever the item's value is a string.
                item = InternalValidateByFilter(value, fieldValue, type, item);
            }                

            return item;
        }

        public virtual List<T> FilterList<T>(List<T> list) where T : class
        {

            // Each Filter key is matched, without regard to case, to a property by its
            // ApiPropertyNameAttribute name or, failing that, its property name. Keys that match
            // no property are ignored, and when several properties share a name the first one
            // wins.
            List<Tuple<string, PropertyInfo>> propDictionary = PropertiesDictionary(this.GetAllProperties<T>());
            List<Tuple<PropertyInfo, string>> validPropertiesToFilter = new List<Tuple<PropertyInfo, string>>();
            foreach (string keyStr in this.Filter.Keys)
            {
                Tuple<string, PropertyInfo> validProp = propDictionary.FirstOrDefault(t => t.Item1.Equals(keyStr, StringComparison.InvariantCultureIgnoreCase));
                if(validProp is not null)
                {
                    // GetFilterValue supplies the first value for the key, trimmed.
                    validPropertiesToFilter.Add(new Tuple<PropertyInfo, string>(validProp.Item2, GetFilterValue(keyStr)));
                }
            }
            // Every matched filter must pass for an item to be kept, so the filters combine as a
            // logical AND.
            List<T> filteredList = list.FindAll(x => ValidateByFilter(x, validPropertiesToFilter) != null);
            return filteredList;
        }

        private List<Tuple<string, PropertyInfo>> PropertiesDictionary(IEnumerable<PropertyInfo> propertiesEnumerable)
        {
            List<Tuple<string, PropertyInfo>> propertiesDictionary = new List<Tuple<string, PropertyInfo>>();
            foreach (PropertyInfo prop in propertiesEnumerable)
            {
                // The attribute name replaces the CLR name for matching; the CLR name is then no
                // longer matched for that property.
                var apiPropNameAtt = prop.GetCustomAttributes(typeof(ApiPropertyNameAttribute)).FirstOrDefault() as ApiPropertyNameAttribute;

                string name = prop.Name;
                if (apiPropNameAtt != null)
                    name = apiPropNameAtt.Name;
                propertiesDictionary.Add(new Tuple<string, PropertyInfo>(name, prop));
            }
            return propertiesDictionary;
        }

        protected T ValidateByFilter<T>(T item, List<Tuple<PropertyInfo, string>> validPropertiesToFilter) where T : class
        {
            foreach (Tuple<PropertyInfo, string> tuple in validPropertiesToFilter)
            {
                if (item == null)
                {
                    break;
                }
                var value = tuple.Item1.GetValue(item);
                // Converting the text to the property's type lets the Equals test compare like
                // with like: for example, "5" becomes the int 5 for an int property.
                var fieldValue = ConvertFilterValue(tuple.Item2, tuple.Item1.PropertyType);
                item = InternalValidateByFilter(value, fieldValue, tuple.Item1.PropertyType, item);
            }
            return item;
        }

        private static object ConvertFilterValue(string filterValue, Type type)
        {
            // Strings and null pass through unchanged. For a type with no string converter, the
            // raw text is kept, and Equals against a non-string value then fails, so the item is
            // dropped.
            if (filterValue == null || type == typeof(string))
                return filterValue;
            var converter = TypeDescriptor.GetConverter(type);
            if (!converter.CanConvertFrom(typeof(string)))
                return filterValue;
            try
            {
                // Uses the invariant culture, so "1.5" parses the same way under any locale. A
                // parse failure falls back to the raw text.
                return converter.ConvertFromInvariantString(filterValue);
            }
            catch (Exception)
            {
                return filterValue;
            }
        }


        /// <summary>
        /// A null filter value matches anything. Otherwise the boxed filter value's Equals decides:
        /// 5 equals a boxed int 5, but not a boxed long 5.
        /// </summary>
        private T InternalValidateByFilter<T>(object listItemValue, object filterValue, Type type, T DefaultValue) where T : class
        {
            //se o campo for string deve ser incluso quando for String.Empty
            if (type == typeof(String) || listItemValue is string)
                return InternalValidateStringByFilter(listItemValue, filterValue, type, DefaultValue);

            //A valição avalia se existe duas string com ignorecase, caso seja uma string, ou apenas se existe alguma diferença
            if (filterValue != null && !filterValue.Equals(listItemValue))
                return default(T);
            return DefaultValue;
        }


        private T InternalValidateStringByFilter<T>(object listItemValue, object filterValue, Type type, T DefaultValue) where T : class
        {

            // A null or blank filter value matches every item. Otherwise both sides are trimmed
            // and compared without regard to case under the invariant culture, and a null item
            // value becomes "" through Convert.ToString.
            if (filterValue != null && !string.IsNullOrEmpty(filterValue.ToString().Trim()) && string.Compare(filterValue.ToString().Trim(), Convert.ToString(listItemValue).Trim(), StringComparison.InvariantCultureIgnoreCase) != 0)
                return default(T);
            return DefaultValue;
        }

        public bool TryFilterList<T>(List<T> list, T filter, string[] validationIgnoreFieldsList, out List<T> filteredList, List<PropertyInfo> propertyList = null) where T : class
        {
            // Follows the same pattern as TrySortList: on an exception the caller gets the
            // original list and false.
            filteredList = list;
            try
            {
                filteredList = FilterList(list, filter, validationIgnoreFieldsList, propertyList);
                return true;
            }
            catch { }
            return false;
        }

        private List<PropertyInfo> GetAllProperties<T>()
        {
            // Type.GetProperties without binding flags returns every public property of T.
            return typeof(T).GetProperties().ToList();
        }

        /// <summary>
        /// Changes the items in place; the list reference itself is never replaced. Fields pieces
        /// are compared with CLR property names without regard to case, not with API names.
        /// </summary>
        public virtual void RestrictFieldsInTheList<T>(ref List<T> list, List<PropertyInfo> propertyList = null) where T : class
        {
            if (list != null && list.Count > 0 && !string.IsNullOrEmpty(Fields?.Trim()))
            {
                var fieldsList = Fields?.Split(new char[] { ',' });
                if (fieldsList != null && fieldsList.Length > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var listItem = list[i];
                        // Because T is a class, setting properties through the local copy changes
                        // the object stored in the list.
                        RestrictFields(ref listItem, fieldsList);
                    }
                }
            }
        }

        protected void RestrictFields<T>(ref T listItem, string[] fieldsList, List<PropertyInfo> propertyList = null) where T : class
        {
            if (propertyList == null)
            {
                propertyList = this.GetAllProperties<T>();
            }
            
            foreach (PropertyInfo propInfo in propertyList)
            {
                // Properties that Fields does not name are set to null unless they carry
                // JsonIgnore or are marked not browsable.
                if (!Enumerable.Contains(fieldsList, propInfo.Name, StringComparer.InvariantCultureIgnoreCase))
                {
                    if (!IsPropertyIgnoredByJsonSerializer(propInfo) && IsPropertyBrowsable(propInfo))
                        propInfo.SetValue(listItem, null);
                }
            }
        }

        private bool IsPropertyIgnoredByJsonSerializer(PropertyInfo propInfo)
        {
            // The name check accepts any attribute called JsonIgnoreAttribute, but only the
            // Newtonsoft one survives the cast, so for any other the result is false.
            if (propInfo.CustomAttributes.Any(p => p.AttributeType.Name.Equals("JsonIgnoreAttribute")))
            {
                var jsonIgnoreAttribute = propInfo.GetCustomAttribute(typeof(JsonIgnoreAttribute)) as JsonIgnoreAttribute;
                return jsonIgnoreAttribute != null;
            }
            return false;
        }

        private bool IsPropertyBrowsable(PropertyInfo propInfo)
        {
            // With no Browsable attribute the property counts as browsable; [Browsable(false)]
            // makes it non-browsable, so it is left untouched.
            if (propInfo.CustomAttributes.Any(p => p.AttributeType.Name.Equals("BrowsableAttribute")))
            {
                var browsableAttribute = propInfo.GetCustomAttribute(typeof(BrowsableAttribute)) as BrowsableAttribute;
                return browsableAttribute != null && browsableAttribute.Browsable;
            }
            return true;
        }

        /// <summary>
        /// Maps query-string keys to one or more values and starts out empty rather than null.
        /// </summary>
        public NameValueCollection Filter { get; set; } = new NameValueCollection();

        public string GetFilterValue(string queryStringKey, int index = 0)
        {
            if (Filter != null && Filter.AllKeys.Any())
            {
                // The key is looked up without regard to case. When it is absent, key is null and
                // GetValues(null) decides the result. The index chooses among repeated values for
                // the same key.
                var key = this.Filter.AllKeys.Where(x => x.Equals(queryStringKey, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                string[] values = this.Filter.GetValues(key);
                if (values != null && values.Length > 0)
                    return values[index]?.Trim();
            }

            return null;
        }

        public NameValueCollection RouteParams { get; set; } = new NameValueCollection();

        public string GetRouteParamsValue(string routeKey)
        {
            // Unlike GetFilterValue, this lookup is exact and case-sensitive. The
            // NameValueCollection indexer joins repeated values with commas.
            if (this.RouteParams != null && this.RouteParams.AllKeys.Any()) 
                if (this.RouteParams.AllKeys.Contains(routeKey))
                    return this.RouteParams[routeKey];

            return null;
        }

        
        #endregion

        #region Obsolete
        [Obsolete("O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            "A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface ISqlBuilder")]
        //REQ301.2 - melhoria para permitir passar filtros nas querys.
        public object[] GetSQLFilter(NameValueCollection selectedFilters, Dictionary<string, string[]> mapping)
        {
            // Example: filters name=x and age=3 with the mapping name→N and age→A give ["N =
            // :P_name AND A = :P_age", "x", "3"]. Keys missing from the mapping are skipped, and
            // if none match, the result is an array holding only an empty string. No filters at
            // all returns null.
            object[] sqlFilter = null;
            if (selectedFilters != null && selectedFilters.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                List<object> parameters = new List<object>();
                string[] keys = selectedFilters.AllKeys;
                foreach (string key in keys)
                {
                    string fieldName = GetFieldName(mapping, key);

                    if (!string.IsNullOrEmpty(fieldName))
                    {
                        if (builder.Length > 0) builder.Append(" AND ");

                        builder.Append(fieldName);
                        builder.Append(" = ");
                        // The parameter name is built from the API key as given, not from the
                        // column, so it keeps the caller's spelling and case.
                        builder.Append(":P_" + key);

                        string valueStr = selectedFilters[key];
                        parameters.Add(valueStr);
                    }
                }
                sqlFilter = new object[parameters.Count + 1];
                sqlFilter[0] = builder.ToString();
                if (parameters.Count > 0)
                    parameters.CopyTo(sqlFilter, 1);
            }
            return sqlFilter;
        }
        #endregion
    }
}
