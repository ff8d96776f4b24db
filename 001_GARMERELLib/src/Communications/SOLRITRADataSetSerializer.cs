/*
 * Turns a DataSet into a flat byte sequence and back, for the WCF base serializer that carries the
 * bytes inside the message. Serialize and Deserialize walk one fixed layout: header fields, then
 * the column schema of every table, the relations, the rows of every table, and finally the late
 * constraints of every table. The per-table parts are delegated to the internal Write/Read pairs
 * of SOLRITRADataTableSerializer, so both sides must read in exactly the order the data was
 * written. Deserialize also rebuilds typed DataSets as an instance of their own class.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Serializador WCF de DataSet. O DataSet (tabelas, relacionamentos, linhas com seus estados e
    /// valores originais) é gravado num formato binário compacto pelo <see cref="SerializationWriter"/>
    /// e os bytes resultantes são entregues ao serializador padrão da operação.
    /// DataSets tipados voltam como instância do seu tipo.
    /// </summary>
    public class SOLRITRADataSetSerializer : SOLRITRABinaryXmlObjectSerializer
    {
        #region Construtores

        /// <param name="defaultSerializer">Serializador que grava/lê os bytes no XML da mensagem</param>
        public SOLRITRADataSetSerializer(XmlObjectSerializer defaultSerializer)
            : base(defaultSerializer)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException for a graph that is not a DataSet; a null graph
        /// passes the cast and becomes null bytes.
        /// </summary>
        protected override byte[] SerializeGraph(object graph)
        {
            return Serialize((DataSet)graph);
        }

        protected override object DeserializeGraph(byte[] data)
        {
            // The base passes null here when the inner serializer returns no byte array, and
            // Deserialize maps that to a null DataSet.
            return Deserialize(data);
        }

        #endregion

        #region Serialização binária do DataSet

        internal static byte[] Serialize(DataSet dataSet)
        {
            if (dataSet == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                using (SerializationWriter writer = new SerializationWriter(stream))
                {
                    // The header order here (type, name, namespace, prefix, case sensitivity,
                    // locale name, EnforceConstraints) is the order Deserialize reads back;
                    // changing only one side misaligns every later read.
                    writer.WriteType(dataSet.GetType());
                    writer.Write(dataSet.DataSetName);
                    writer.Write(dataSet.Namespace);
                    writer.Write(dataSet.Prefix);
                    writer.Write(dataSet.CaseSensitive);
                    writer.Write(dataSet.Locale.Name);
                    writer.Write(dataSet.EnforceConstraints);

                    // The columns of every table go first, because relations refer to columns by
                    // table index and ordinal, and the reader must be able to resolve them.
                    writer.Write(dataSet.Tables.Count);
                    foreach (DataTable table in dataSet.Tables)
                        SOLRITRADataTableSerializer.WriteColumns(writer, table);

                    WriteRelations(writer, dataSet);

                    // Rows follow the relations, and expressions, uniqueness and primary keys come
                    // only after the rows of all tables.
                    foreach (DataTable table in dataSet.Tables)
                        SOLRITRADataTableSerializer.WriteRows(writer, table);
                    foreach (DataTable table in dataSet.Tables)
                        SOLRITRADataTableSerializer.WriteConstraints(writer, table);
                }
                return stream.ToArray();
            }
        }

        internal static DataSet Deserialize(byte[] data)
        {
            if (data == null)
                return null;

            DataSet dataSet = new DataSet();
            Type type;
            bool enforceConstraints;

            using (MemoryStream stream = new MemoryStream(data))
            {
                using (SerializationReader reader = new SerializationReader(stream))
                {
                    type = reader.ReadType();
                    dataSet.DataSetName = reader.ReadString();
                    dataSet.Namespace = reader.ReadString();
                    dataSet.Prefix = reader.ReadString();
                    dataSet.CaseSensitive = reader.ReadBoolean();
                    // The locale travels by name; the invariant culture has the empty name, which
                    // CultureInfo accepts back.
                    dataSet.Locale = new CultureInfo(reader.ReadString());
                    enforceConstraints = reader.ReadBoolean();
                    // Constraints stay off while relations, rows and keys are rebuilt, so a child
                    // row read before its parent, or a unique column filled row by row, is not
                    // rejected midway. The saved flag is applied only at the end, once all the
                    // content is in place.
                    dataSet.EnforceConstraints = false;

                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                        dataSet.Tables.Add(SOLRITRADataTableSerializer.ReadColumns(reader));

                    ReadRelations(reader, dataSet);

                    foreach (DataTable table in dataSet.Tables)
                        SOLRITRADataTableSerializer.ReadRows(reader, table);
                    foreach (DataTable table in dataSet.Tables)
                        SOLRITRADataTableSerializer.ReadConstraints(reader, table);
                }
            }

            dataSet.EnforceConstraints = enforceConstraints;

            // DataSets tipados: os dados são trazidos para uma instância do tipo original
            if (type != typeof(DataSet) && typeof(DataSet).IsAssignableFrom(type) && !type.IsAbstract)
            {
                DataSet typed = (DataSet)Activator.CreateInstance(type);
                // Merge with preserveChanges false and AddWithKey copies the rows, with their
                // states and keys, into the typed instance. Activator.CreateInstance needs the
                // typed class to have a public parameterless constructor. The untyped copy is then
                // disposed.
                typed.Merge(dataSet, false, MissingSchemaAction.AddWithKey);
                dataSet.Dispose();
                dataSet = typed;
            }

            return dataSet;
        }

        private static void WriteRelations(SerializationWriter writer, DataSet dataSet)
        {
            writer.Write(dataSet.Relations.Count);
            foreach (DataRelation relation in dataSet.Relations)
            {
                writer.Write(relation.RelationName);
                WriteColumnRefs(writer, dataSet, relation.ParentColumns);
                WriteColumnRefs(writer, dataSet, relation.ChildColumns);
                writer.Write(relation.Nested);

                // ChildKeyConstraint is null when the relation was created without constraints;
                // the flag written next lets the reader skip the three rule values in that case.
                ForeignKeyConstraint foreignKey = relation.ChildKeyConstraint;
                writer.Write(foreignKey != null);
                if (foreignKey != null)
                {
                    writer.Write((int)foreignKey.UpdateRule);
                    writer.Write((int)foreignKey.DeleteRule);
                    writer.Write((int)foreignKey.AcceptRejectRule);
                }
            }
        }

        private static void ReadRelations(SerializationReader reader, DataSet dataSet)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                DataColumn[] parentColumns = ReadColumnRefs(reader, dataSet);
                DataColumn[] childColumns = ReadColumnRefs(reader, dataSet);
                bool nested = reader.ReadBoolean();
                bool createConstraints = reader.ReadBoolean();

                // The flag goes straight to Relations.Add, so a relation gets a foreign key only
                // if it had one, and the rules are read only then, matching the writer.
                DataRelation relation = dataSet.Relations.Add(name, parentColumns, childColumns, createConstraints);
                relation.Nested = nested;

                if (createConstraints)
                {
                    relation.ChildKeyConstraint.UpdateRule = (Rule)reader.ReadInt32();
                    relation.ChildKeyConstraint.DeleteRule = (Rule)reader.ReadInt32();
                    relation.ChildKeyConstraint.AcceptRejectRule = (AcceptRejectRule)reader.ReadInt32();
                }
            }
        }

        private static void WriteColumnRefs(SerializationWriter writer, DataSet dataSet, DataColumn[] columns)
        {
            // The columns on one side of a relation all belong to the same table, so only the
            // first column's table index is stored, followed by the count and the ordinals.
            // Example: parent column Id at ordinal 0 of the first table is written as 0, 1, 0.
            writer.Write(dataSet.Tables.IndexOf(columns[0].Table));
            writer.Write(columns.Length);
            foreach (DataColumn column in columns)
                writer.Write(column.Ordinal);
        }

        private static DataColumn[] ReadColumnRefs(SerializationReader reader, DataSet dataSet)
        {
            // The table index and ordinals resolve against the DataSet as rebuilt so far, which is
            // why ReadRelations runs after every ReadColumns call.
            DataTable table = dataSet.Tables[reader.ReadInt32()];
            DataColumn[] columns = new DataColumn[reader.ReadInt32()];
            for (int i = 0; i < columns.Length; i++)
                columns[i] = table.Columns[reader.ReadInt32()];
            return columns;
        }

        #endregion
    }
}
