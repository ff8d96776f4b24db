/*
 * Turns a DataTable into bytes and back for the broker's WCF messages, using the
 * SerializationWriter/SerializationReader pair. Serialize writes, in a fixed order, the table
 * flags, the column definitions with extended properties, the rows with their states, and finally
 * the constraints and primary key; Deserialize reads the same sections in the same order, so any
 * field added to one side must be added at the same position on the other. Constraints travel last
 * so they are applied only after every row has been loaded.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Serializador WCF de DataTable. A tabela (colunas, linhas com seus estados e valores originais,
    /// chave primária) é gravada num formato binário compacto pelo <see cref="SerializationWriter"/>
    /// e os bytes resultantes são entregues ao serializador padrão da operação.
    /// </summary>
    public class SOLRITRADataTableSerializer : SOLRITRABinaryXmlObjectSerializer
    {
        #region Construtores

        /// <param name="defaultSerializer">Serializador que grava/lê os bytes no XML da mensagem</param>
        public SOLRITRADataTableSerializer(XmlObjectSerializer defaultSerializer)
            : base(defaultSerializer)
        {
        }

        protected override byte[] SerializeGraph(object graph)
        {
            // Any graph that is not a DataTable fails this cast; a null graph reaches Serialize
            // and yields null bytes.
            return Serialize((DataTable)graph);
        }

        protected override object DeserializeGraph(byte[] data)
        {
            return Deserialize(data);
        }

        #endregion

        #region Serialização binária da tabela

        private static byte[] Serialize(DataTable table)
        {
            // A null table produces null instead of an empty payload, and Deserialize maps null
            // back to null.
            if (table == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                using (SerializationWriter writer = new SerializationWriter(stream))
                {
                    writer.Write(table.CaseSensitive);
                    // The culture is sent by its name and rebuilt with new CultureInfo on the
                    // other side.
                    writer.Write(table.Locale.Name);
                    WriteColumns(writer, table);
                    WriteRows(writer, table);
                    WriteConstraints(writer, table);
                }
                // ToArray is called after the writer's using block; MemoryStream.ToArray still
                // returns the contents even if the stream was closed.
                return stream.ToArray();
            }
        }

        private static DataTable Deserialize(byte[] data)
        {
            if (data == null)
                return null;

            using (MemoryStream stream = new MemoryStream(data))
            {
                using (SerializationReader reader = new SerializationReader(stream))
                {
                    bool caseSensitive = reader.ReadBoolean();
                    CultureInfo locale = new CultureInfo(reader.ReadString());

                    // ReadColumns creates the table, so CaseSensitive and Locale can only be
                    // applied afterwards, but before the rows are added.
                    DataTable table = ReadColumns(reader);
                    table.CaseSensitive = caseSensitive;
                    table.Locale = locale;
                    ReadRows(reader, table);
                    ReadConstraints(reader, table);
                    return table;
                }
            }
        }

        /// <summary>
        /// Grava o nome da tabela e as colunas (sem expressões e restrições, gravadas depois das linhas).
        /// </summary>
        internal static void WriteColumns(SerializationWriter writer, DataTable table)
        {
            writer.Write(table.TableName);
            writer.Write(table.Columns.Count);
            foreach (DataColumn column in table.Columns)
            {
                writer.Write(column.ColumnName);
                writer.WriteType(column.DataType);
                writer.Write(column.Caption);
                // Each column writes nine values here, and ReadColumns must read them in this
                // exact order.
                writer.Write(column.MaxLength);
                writer.Write((int)column.DateTimeMode);
                writer.Write(column.AutoIncrement);
                writer.Write(column.AutoIncrementSeed);
                writer.Write(column.AutoIncrementStep);
                writer.WriteObject(column.DefaultValue);
            }
            // Propriedades estendidas serializáveis da tabela: o SQL da leitura, com que o DbServices grava as alterações
            ArrayList props = new ArrayList();
            foreach (DictionaryEntry prop in table.ExtendedProperties)
                if (prop.Key is string && (prop.Value == null || prop.Value.GetType().IsSerializable))
                    props.Add(prop);
            // The count is written after filtering, so it always matches the number of key/value
            // pairs that follow.
            writer.Write(props.Count);
            foreach (DictionaryEntry prop in props)
            {
                writer.Write((string)prop.Key);
                writer.WriteObject(prop.Value);
            }
        }

        internal static DataTable ReadColumns(SerializationReader reader)
        {
            DataTable table = new DataTable(reader.ReadString());
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                DataColumn column = new DataColumn(reader.ReadString(), reader.ReadType());
                column.Caption = reader.ReadString();
                column.MaxLength = reader.ReadInt32();
                column.DateTimeMode = (DataSetDateTime)reader.ReadInt32();
                bool autoIncrement = reader.ReadBoolean();
                column.AutoIncrementSeed = reader.ReadInt64();
                column.AutoIncrementStep = reader.ReadInt64();
                object defaultValue = reader.ReadObject();
                // DBNull is already the column's default, so it is not assigned again.
                if (defaultValue != DBNull.Value)
                    column.DefaultValue = defaultValue;
                // AutoIncrement is applied only after seed, step and default value, so the default
                // value is set while the column is not yet auto-increment.
                column.AutoIncrement = autoIncrement;
                table.Columns.Add(column);
            }
            for (int i = reader.ReadInt32(); i > 0; i--)
                table.ExtendedProperties[reader.ReadString()] = reader.ReadObject();
            return table;
        }

        /// <summary>
        /// Grava as linhas com o estado, o erro e os valores: atuais (Added/Unchanged),
        /// originais e atuais (Modified) ou originais (Deleted). Colunas calculadas não levam valor.
        /// </summary>
        internal static void WriteRows(SerializationWriter writer, DataTable table)
        {
            writer.Write(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                // The state is written before the values because it decides how many value sets
                // follow: two for Modified, one otherwise.
                writer.Write((int)row.RowState);
                writer.Write(row.RowError);
                switch (row.RowState)
                {
                    case DataRowState.Modified:
                        WriteValues(writer, row, DataRowVersion.Original);
                        WriteValues(writer, row, DataRowVersion.Current);
                        break;
                    // A deleted row only exposes its Original version, so that is the only set
                    // written.
                    case DataRowState.Deleted:
                        WriteValues(writer, row, DataRowVersion.Original);
                        break;
                    default:
                        WriteValues(writer, row, DataRowVersion.Current);
                        break;
                }
            }
        }

        private static void WriteValues(SerializationWriter writer, DataRow row, DataRowVersion version)
        {
            foreach (DataColumn column in row.Table.Columns)
                writer.WriteObject(column.Expression.Length > 0 ? DBNull.Value : row[column, version]);
        }

        internal static void ReadRows(SerializationReader reader, DataTable table)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                DataRowState state = (DataRowState)reader.ReadInt32();
                string rowError = reader.ReadString();

                // Adding the new row leaves it in the Added state, which is kept as is for rows
                // written as Added.
                DataRow row = table.NewRow();
                ReadValues(reader, row);
                table.Rows.Add(row);

                switch (state)
                {
                    case DataRowState.Unchanged:
                        row.AcceptChanges();
                        break;
                    case DataRowState.Modified:
                        // AcceptChanges turns the first value set into the Original version; the
                        // second ReadValues then writes the Current version on top of it.
                        row.AcceptChanges();
                        ReadValues(reader, row);
                        // This covers a row that would otherwise still be Unchanged, for example a
                        // table with no columns, where ReadValues assigns nothing; SetModified
                        // forces the Modified state that was sent.
                        if (row.RowState == DataRowState.Unchanged)
                            row.SetModified();
                        break;
                    case DataRowState.Deleted:
                        // Accepting before Delete keeps the values just read as the Original
                        // version of the deleted row.
                        row.AcceptChanges();
                        row.Delete();
                        break;
                }

                // The error is restored last, after the row's state has been rebuilt.
                if (!string.IsNullOrEmpty(rowError))
                    row.RowError = rowError;
            }
        }

        private static void ReadValues(SerializationReader reader, DataRow row)
        {
            DataColumnCollection columns = row.Table.Columns;
            for (int i = 0; i < columns.Count; i++)
                row[i] = reader.ReadObject();
        }

        /// <summary>
        /// Grava o que só pode ser aplicado depois das linhas: expressões, nulidade, somente leitura,
        /// unicidade e chave primária.
        /// </summary>
        internal static void WriteConstraints(SerializationWriter writer, DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                // Four values per column, followed by the key's length and the ordinals of its
                // columns.
                writer.Write(column.Expression);
                writer.Write(column.AllowDBNull);
                writer.Write(column.ReadOnly);
                writer.Write(column.Unique);
            }

            DataColumn[] primaryKey = table.PrimaryKey;
            writer.Write(primaryKey.Length);
            foreach (DataColumn column in primaryKey)
                writer.Write(column.Ordinal);
        }

        internal static void ReadConstraints(SerializationReader reader, DataTable table)
        {
            foreach (DataColumn column in table.Columns)
            {
                string expression = reader.ReadString();
                // An empty expression is skipped, so ordinary columns keep no expression.
                if (!string.IsNullOrEmpty(expression))
                    column.Expression = expression;
                column.AllowDBNull = reader.ReadBoolean();
                column.ReadOnly = reader.ReadBoolean();
                // Unique is checked against the rows already loaded, so duplicate values in a
                // column marked Unique make this assignment fail.
                column.Unique = reader.ReadBoolean();
            }

            // For example, a key on columns 0 and 2 arrives as 2, 0, 2 and becomes an array of
            // those two columns.
            DataColumn[] primaryKey = new DataColumn[reader.ReadInt32()];
            for (int i = 0; i < primaryKey.Length; i++)
                primaryKey[i] = table.Columns[reader.ReadInt32()];
            // An empty key is not assigned, so a table that had no primary key still has none.
            if (primaryKey.Length > 0)
                table.PrimaryKey = primaryKey;
        }

        #endregion
    }
}
