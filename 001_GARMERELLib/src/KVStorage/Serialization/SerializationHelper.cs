/*
 * Round-trips DataTable and DataSet objects through XML strings that embed their schema, so
 * columns and types can be rebuilt on reading.
 */
using System.Data;
using System.IO;
using System.Text;

namespace GARMEREL.Lib.KVStorage.Serialization
{
    internal class SerializationHelper
    {
        public static string SerializeTable(DataTable value)
        {
            string serialized = null;

            if (value != null)
            {
                using (var stream = new MemoryStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        // WriteSchema puts the column definitions in the XML. A DataTable cannot
                        // infer columns from XML alone, so DeserializeTable's plain ReadXml
                        // depends on this schema.
                        value.WriteXml(stream, XmlWriteMode.WriteSchema);
                        // After writing, the stream sits at its end. Rewinding lets the reader see
                        // the XML instead of returning an empty string.
                        stream.Position = 0;
                        serialized = reader.ReadToEnd();
                    }
                }
            }

            return serialized;
        }

        public static DataTable DeserializeTable(string serialized)
        {
            DataTable value = null;

            // Null text gives a null table, matching SerializeTable, which returns null for a null
            // table.
            if (serialized != null)
            {
                value = new DataTable();
                byte[] data = Encoding.UTF8.GetBytes(serialized);
                using (var stream = new MemoryStream(data))
                {
                    value.ReadXml(stream);
                }
            }

            return value;
        }

        public static string SerializeDataSet(DataSet value)
        {
            string serialized = null;

            if (value != null)
            {
                using (var stream = new MemoryStream())
                {
                    using (var reader = new StreamReader(stream))
                    {
                        value.WriteXml(stream, XmlWriteMode.WriteSchema);
                        stream.Position = 0;
                        serialized = reader.ReadToEnd();
                    }
                }
            }

            return serialized;
        }

        public static DataSet DeserializeDataSet(string serialized)
        {
            // Unlike the table path, null text gives an empty DataSet named "DS" rather than null.
            // Otherwise the tables and rows in the XML are read into it.
            DataSet value = new DataSet("DS");

            if (serialized != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(serialized);
                using (var stream = new MemoryStream(data))
                {
                    value.ReadXml(stream);
                }
            }

            return value;
        }
    }
}
