/*
 * Serializes framework response objects into a fixed JSON envelope and supplies REST helpers:
 * mapping .NET types to XML Schema type names, fetching a DataSet without throwing, and moving
 * text and XML into and out of streams. The converter writes messages, length and data in that
 * order and hands each value back to the serializer. The stream builders return memory streams
 * positioned at zero, so callers can read them straight away.
 */
using Newtonsoft.Json;
using GARMEREL.Lib.Interfaces.RestService;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Linq;
namespace GARMEREL.Lib
{
    /// <summary>
    /// Definição de serializations (XML, JSON, SOAP, etc)
    /// </summary>
    public class SOLRITRAFrameHtmlResponseJsonConverter : JsonConverter
    {
        /// <summary>
        /// Serializa de acordo com o formato padronizado pela #Frame
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A value of any other type fails here with an InvalidCastException.
            SOLRITRAFrameHtmlResponse temp = (SOLRITRAFrameHtmlResponse)value;

            writer.WriteStartObject();

            // Property names are fixed literals, so naming settings on the serializer do not
            // rename them. Only these three members are written, even for a subclass.
            writer.WritePropertyName("messages");
            // Each value goes back through the serializer, so its settings and other converters
            // still apply to nested content.
            serializer.Serialize(writer, temp.Messages);

            writer.WritePropertyName("length");
            serializer.Serialize(writer, temp.Length);

            writer.WritePropertyName("data");
            serializer.Serialize(writer, temp.Data);

            writer.WriteEndObject();
        }

        public override bool CanConvert(Type objectType)
        {
            // IsAssignableFrom means subclasses of the response type are also claimed by this
            // converter.
            return typeof(SOLRITRAFrameHtmlResponse).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Definição de tipos e operação para a operabilidade de REST
    /// </summary>
    public static class SOLRITRAFrameHtmlUtils
    {
        /// <summary>
        /// Converte um tipo C#/.NET para um tipo XML Schema
        /// </summary>
        /// <param name="objType">Tipo C#</param>
        /// <returns>Representação em XmlSchema do tipo ou anyType</returns>
        public static string ToXMLType(this Type objType)
        {
            // string, char, Guid
            if (objType == typeof(bool)) return "boolean";
            // Matching is by exact type equality, so int? or an enum falls through to "anyType".
            if (objType == typeof(char) || objType == typeof(char[]) || objType == typeof(string) || objType == typeof(Guid)) return "string";
            // shorts, ints, decimals, longs, etc
            if (objType == typeof(short)) return "short";
            if (objType == typeof(int)) return "int";
            if (objType == typeof(long)) return "long";
            // dates
            if (objType == typeof(DateTime)) return "dateTime";
            // float values
            if (objType == typeof(decimal)) return "decimal";
            if (objType == typeof(double)) return "double";
            if (objType == typeof(float)) return "float";
            // unsigned stuff
            if (objType == typeof(ushort)) return "unsignedShort";
            if (objType == typeof(uint)) return "unsignedInt";
            if (objType == typeof(ulong)) return "unsignedLong";
            // XML Schema "byte" is signed, so sbyte maps to it and byte maps to "unsignedByte".
            if (objType == typeof(sbyte)) return "byte";
            if (objType == typeof(byte)) return "unsignedByte";
            // more complex types
            if (objType == typeof(Uri)) return "anyURI";
            if (objType == typeof(TimeSpan)) return "duration";
            if (objType == typeof(byte[])) return "base64Binary";
            if (objType == typeof(string[])) return "ENTITIES";
            if (objType == typeof(object)) return "anyAtomicType";
            return "anyType";
        }

        public static void TryGetDataSet(IRMSDataServer dataServer, out DataSet dataSet)
        {
            try
            {
                // Any exception is swallowed and dataSet becomes null, so callers must test for
                // null instead of catching.
                dataServer.GetDataSet(out dataSet);
            }
            catch
            {
                dataSet = null;
            }
        }

        public static Stream StringToStream(string data)
        {
            // Encoding.GetBytes emits no byte-order mark. A null string throws
            // ArgumentNullException.
            Byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            return new MemoryStream(dataBytes);
        }

        public static string StreamToString(Stream data)
        {
            string res = null;

            // DELETE sem corpo: o WebHttp não entrega o Stream
            if (data == null)
                return res;

            if (data.CanSeek)
            {
                // Rewinding first means the whole body is read even if an earlier reader has
                // already consumed it.
                data.Position = 0;
            }
            // StreamReader detects a byte-order mark and otherwise decodes as UTF-8.
            using (StreamReader reader = new StreamReader(data))
            {
                res = reader.ReadToEnd();
            }
            if (data.CanSeek)
            {
                data.Position = 0;
            }

            return res;
        }

        public static Stream SaveXmlIntoStream(XDocument xml)
        {
            MemoryStream stm = new MemoryStream();
            xml.Save(stm);
            // Without this rewind the caller would start reading at the end and get nothing. The
            // caller owns and disposes the returned stream.
            stm.Position = 0;
            return stm;
        }
    }
}
