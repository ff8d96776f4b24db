/*
 * Converts DataSets and DataTables to and from nested JSON objects. Writing starts at WriteJson,
 * which picks the master table with GetMasterTable and calls WriteRow for each row. WriteRow and
 * WriteRows call each other to go down the child relations chosen by GetNestingRelation. Reading
 * starts at ReadJson, which parses the whole payload into one JToken. ReadRows and ReadRow then
 * walk it, adding columns through GetColumn as unknown properties appear and linking child tables
 * through GetRelation. Both directions share the master and nesting rules, so a payload written
 * here reads back into the same table layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GARMEREL.Lib.Server.FrameHTML;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Conversor JSON de DataSet/DataTable no formato do FrameHTML.
    /// A tabela mestre é escrita como lista de linhas (ou como um objeto, quando tem uma única linha e
    /// <see cref="SingleRowHandling.Default"/>); cada linha é um objeto com as colunas e, para cada tabela filha,
    /// uma propriedade com o nome da tabela contendo a lista das linhas filhas. As demais tabelas sem pai
    /// vão, inteiras, na primeira linha da tabela mestre.
    /// Na leitura as linhas entram como novas (Added) no DataSet do tipo pedido, usando o seu schema;
    /// colunas desconhecidas de tabelas complementares (nome terminado em COMPL) entram com o sufixo
    /// <see cref="TEMP_COLUMN_SUFIX"/> e o valor bruto, para o chamador converter ao tipo do schema.
    /// </summary>
    internal sealed class SOLRITRAJsonDataSetConverter : JsonConverter
    {
        #region Constantes

        /// <summary>
        /// Appended to a property name that a COMPL table lacks, so "VALOR" becomes the
        /// object-typed column "VALOR__frwhtml__temp__".
        /// </summary>
        internal const string TEMP_COLUMN_SUFIX = "__frwhtml__temp__";
        /// <summary>
        /// Matched case-insensitively at the end of the table name, so both "CLIENTECOMPL" and
        /// "clientecompl" count.
        /// </summary>
        private const string COMPL_TABLE_SUFIX = "COMPL";

        #endregion

        #region Atributos

        /// <summary>
        /// Only SingleRowHandling.Default is checked; any other value keeps the array form even for
        /// a single row.
        /// </summary>
        private readonly SingleRowHandling _singleRowHandling;

        #endregion

        #region Construtores

        public SOLRITRAJsonDataSetConverter(SingleRowHandling singleRowHandling)
        {
            _singleRowHandling = singleRowHandling;
        }

        #endregion

        #region JsonConverter

        /// <summary>
        /// IsAssignableFrom also accepts typed DataSet and DataTable subclasses.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(DataSet).IsAssignableFrom(objectType) || typeof(DataTable).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DataSet dataSet = value as DataSet;
            // Anything that is not a DataSet is cast to DataTable, and the tables without a parent
            // are only gathered for a DataSet.
            DataTable master = dataSet != null ? GetMasterTable(dataSet) : (DataTable)value;
            List<DataTable> otherRoots = new List<DataTable>();

            // A DataSet with no tables has no master, so it is written as an empty array.
            if (master == null)
            {
                writer.WriteStartArray();
                writer.WriteEndArray();
                return;
            }

            if (dataSet != null)
            {
                // These tables are written only inside the first master row, so they are left out
                // when the master has no rows.
                foreach (DataTable table in dataSet.Tables)
                    if (table != master && GetNestingRelation(table) == null)
                        otherRoots.Add(table);
            }

            List<DataRow> rows = GetRows(master.Rows);
            // For example, one row with Default gives {"A":1}, two rows give [{...},{...}], and
            // zero rows give [].
            bool asObject = rows.Count == 1 && _singleRowHandling == SingleRowHandling.Default;

            if (!asObject)
                writer.WriteStartArray();
            for (int i = 0; i < rows.Count; i++)
                WriteRow(writer, rows[i], serializer, i == 0 ? otherRoots : null);
            if (!asObject)
                writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            DataTable master;
            object result;

            if (typeof(DataSet).IsAssignableFrom(objectType))
            {
                // An existingValue is reused, so the rows read are appended to its tables rather
                // than replacing them.
                DataSet dataSet = existingValue as DataSet ?? (DataSet)Activator.CreateInstance(objectType);
                // A DataSet with no tables gets a new table with the default name, such as
                // "Table1", to act as master.
                master = GetMasterTable(dataSet) ?? dataSet.Tables.Add();
                result = dataSet;
            }
            else
            {
                master = existingValue as DataTable ?? (DataTable)Activator.CreateInstance(objectType);
                result = master;
            }

            // Datas ficam como texto e números com casas decimais como decimal:
            // a conversão é feita para o tipo de cada coluna
            DateParseHandling dateParseHandling = reader.DateParseHandling;
            FloatParseHandling floatParseHandling = reader.FloatParseHandling;
            JToken token;
            try
            {
                // The caller's settings are put back in finally, so the reader is left unchanged
                // even when parsing throws.
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                token = JToken.ReadFrom(reader);
            }
            finally
            {
                reader.DateParseHandling = dateParseHandling;
                reader.FloatParseHandling = floatParseHandling;
            }

            // The top token may be an array or a single object, matching the two forms WriteJson
            // produces.
            ReadRows(token, master, null, null);

            return result;
        }

        #endregion

        #region Escrita

        /// <summary>
        /// otherRoots is non-null only for the first master row, which carries the tables that have
        /// no parent.
        /// </summary>
        private void WriteRow(JsonWriter writer, DataRow row, JsonSerializer serializer, List<DataTable> otherRoots)
        {
            writer.WriteStartObject();

            foreach (DataColumn column in row.Table.Columns)
            {
                // DBNull becomes JSON null; other values go through the serializer, so its
                // settings, such as date format, apply.
                writer.WritePropertyName(column.ColumnName);
                object value = row[column];
                if (value == DBNull.Value)
                    writer.WriteNull();
                else
                    serializer.Serialize(writer, value);
            }

            foreach (DataRelation relation in row.Table.ChildRelations)
            {
                // A table with several parent relations is nested only under the first one, so its
                // rows are not written twice.
                if (GetNestingRelation(relation.ChildTable) != relation)
                    continue;

                writer.WritePropertyName(relation.ChildTable.TableName);
                WriteRows(writer, GetRows(row.GetChildRows(relation)), serializer);
            }

            if (otherRoots != null)
            {
                foreach (DataTable table in otherRoots)
                {
                    writer.WritePropertyName(table.TableName);
                    WriteRows(writer, GetRows(table.Rows), serializer);
                }
            }

            writer.WriteEndObject();
        }

        private void WriteRows(JsonWriter writer, List<DataRow> rows, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            foreach (DataRow row in rows)
                WriteRow(writer, row, serializer, null);
            writer.WriteEndArray();
        }

        /// <summary>
        /// Deleted and detached rows are skipped, since reading the current values of a deleted row
        /// throws.
        /// </summary>
        private static List<DataRow> GetRows(System.Collections.IEnumerable rows)
        {
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow row in rows)
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                    list.Add(row);
            return list;
        }

        #endregion

        #region Leitura

        private static void ReadRows(JToken token, DataTable table, DataRow parentRow, DataRelation relation)
        {
            if (token.Type == JTokenType.Array)
            {
                foreach (JToken item in token)
                    ReadRow(item, table, parentRow, relation);
            }
            else
                ReadRow(token, table, parentRow, relation);
        }

        private static void ReadRow(JToken token, DataTable table, DataRow parentRow, DataRelation relation)
        {
            JObject item = token as JObject;
            if (item == null)
                throw new JsonSerializationException(string.Format("Era esperado um objeto para uma linha da tabela {0}, mas veio {1}.", table.TableName, token.Type));

            List<KeyValuePair<DataColumn, object>> values = new List<KeyValuePair<DataColumn, object>>();
            List<JProperty> childTables = new List<JProperty>();

            foreach (JProperty property in item.Properties())
            {
                // Any array or object value is taken as a child table named by the property, never
                // as a column value.
                if (property.Value.Type == JTokenType.Array || property.Value.Type == JTokenType.Object)
                {
                    childTables.Add(property);
                    continue;
                }

                // Because dates were not parsed, a date arrives here as a string and is converted
                // to the column's type.
                object rawValue = ((JValue)property.Value).Value;
                // GetColumn can add a column, so the table's schema may grow while rows are being
                // read.
                DataColumn column = GetColumn(table, property.Name, property.Value.Type);
                values.Add(new KeyValuePair<DataColumn, object>(column, SOLRITRAJsonUtils.Convert(rawValue, column.DataType)));
            }

            // All values are set before Rows.Add, so constraints are checked once against the
            // complete row, which enters as Added.
            DataRow row = table.NewRow();
            foreach (KeyValuePair<DataColumn, object> value in values)
                row[value.Key] = value.Value;

            // Linhas filhas herdam do pai as colunas da relação que não vieram no JSON
            if (relation != null)
            {
                // For example, with parent ID related to child IDPAI, a child object without IDPAI
                // takes IDPAI from its parent's ID.
                for (int i = 0; i < relation.ChildColumns.Length; i++)
                    if (row[relation.ChildColumns[i]] == DBNull.Value)
                        row[relation.ChildColumns[i]] = parentRow[relation.ParentColumns[i]];
            }

            table.Rows.Add(row);

            // Child tables are kept in the DataSet, so a standalone DataTable cannot receive them.
            if (childTables.Count > 0 && table.DataSet == null)
                throw new JsonSerializationException(string.Format("A tabela {0} não pertence a um DataSet e não pode receber as tabelas filhas do JSON.", table.TableName));

            foreach (JProperty property in childTables)
            {
                DataSet dataSet = table.DataSet;
                // The child table is looked up by property name or created empty; without a
                // relation, GetRelation returns null and no parent keys are copied.
                DataTable childTable = dataSet.Tables.Contains(property.Name) ? dataSet.Tables[property.Name] : dataSet.Tables.Add(property.Name);
                ReadRows(property.Value, childTable, row, GetRelation(table, childTable));
            }
        }

        private static DataColumn GetColumn(DataTable table, string name, JTokenType tokenType)
        {
            if (table.Columns.Contains(name))
                return table.Columns[name];

            // Campos de tabela complementar: o tipo é dado pelo schema do chamador
            if (table.TableName.EndsWith(COMPL_TABLE_SUFIX, StringComparison.InvariantCultureIgnoreCase))
            {
                string tempName = name + TEMP_COLUMN_SUFIX;
                return table.Columns.Contains(tempName) ? table.Columns[tempName] : table.Columns.Add(tempName, typeof(object));
            }

            // The type comes from the first token seen for that property; for example, 5 makes a
            // long column, and later values are converted to long.
            return table.Columns.Add(name, GetColumnType(tokenType));
        }

        private static Type GetColumnType(JTokenType tokenType)
        {
            switch (tokenType)
            {
                // Float maps to decimal, in line with the FloatParseHandling that ReadJson sets.
                case JTokenType.Integer: return typeof(long);
                case JTokenType.Float: return typeof(decimal);
                case JTokenType.Boolean: return typeof(bool);
                // ReadJson turns off date parsing, so its dates arrive as strings and produce
                // string columns instead.
                case JTokenType.Date: return typeof(DateTime);
                case JTokenType.Bytes: return typeof(byte[]);
                case JTokenType.Guid: return typeof(Guid);
                case JTokenType.TimeSpan: return typeof(TimeSpan);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// Returns the first relation from this parent to the child, or null when the two tables
        /// are not related.
        /// </summary>
        private static DataRelation GetRelation(DataTable parentTable, DataTable childTable)
        {
            foreach (DataRelation relation in parentTable.ChildRelations)
                if (relation.ChildTable == childTable)
                    return relation;
            return null;
        }

        #endregion

        #region Tabelas

        /// <summary>
        /// Tabela mestre: a primeira tabela sem pai (ou a primeira tabela).
        /// </summary>
        private static DataTable GetMasterTable(DataSet dataSet)
        {
            // The order of the Tables collection decides the master; Tables[0] is used only when
            // every table has a parent.
            foreach (DataTable table in dataSet.Tables)
                if (GetNestingRelation(table) == null)
                    return table;
            return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
        }

        /// <summary>
        /// Relação sob a qual as linhas da tabela são escritas: a primeira com outra tabela como pai.
        /// </summary>
        private static DataRelation GetNestingRelation(DataTable table)
        {
            // A relation in which the table is its own parent is ignored, so a self-related table
            // still counts as a root.
            foreach (DataRelation relation in table.ParentRelations)
                if (relation.ParentTable != table)
                    return relation;
            return null;
        }

        #endregion
    }
}
