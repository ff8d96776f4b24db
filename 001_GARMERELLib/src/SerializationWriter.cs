/*
 * Writes the binary format that SerializationReader reads back, sharing UTF-8 text and the subtype
 * constants with it. Write(string) adds a presence flag, and WriteObject puts a TypeCode byte
 * before each value. Types without a primitive layout go through WriteOtherObject, which writes a
 * subtype byte and then a fixed-size, length-prefixed or BinaryFormatter form.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Escritor binário compacto usado na serialização de DataSets e DataTables.
    /// O que é gravado aqui é lido pelo <see cref="SerializationReader"/>.
    /// </summary>
    public class SerializationWriter : BinaryWriter
    {
        #region Constantes

        // Subtipos gravados após TypeCode.Object
        internal const byte OBJECT_GUID = 1;
        /// <summary>
        /// The reader switches on these same values, so renumbering one makes data that was already
        /// written unreadable.
        /// </summary>
        internal const byte OBJECT_BYTES = 2;
        internal const byte OBJECT_TIMESPAN = 3;
        internal const byte OBJECT_SERIALIZABLE = 4;

        #endregion

        #region Construtores

        /// <summary>
        /// The final true leaves the stream open after this writer is disposed.
        /// </summary>
        public SerializationWriter(Stream stream) : base(stream, Encoding.UTF8, true)
        {
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Grava uma string, aceitando null.
        /// </summary>
        public override void Write(string value)
        {
            // For example, null writes the single byte 0, while "ab" writes 1, then the length 2,
            // then the two characters.
            base.Write(value != null);
            if (value != null)
                base.Write(value);
        }

        /// <summary>
        /// Grava o nome qualificado de um tipo (ou null).
        /// </summary>
        public void WriteType(Type type)
        {
            Write(type == null ? null : type.AssemblyQualifiedName);
        }

        /// <summary>
        /// Grava um valor qualquer precedido do seu tipo. Aceita null e DBNull.
        /// Tipos fora dos primitivos, Guid, byte[] e TimeSpan devem ser serializáveis.
        /// </summary>
        public void WriteObject(object value)
        {
            // Guid, byte[] and TimeSpan give TypeCode.Object and reach the default branch. An enum
            // gives its underlying type's code, so it is written, and read back, as a plain
            // integer.
            TypeCode typeCode = value == null ? TypeCode.Empty : System.Convert.GetTypeCode(value);
            base.Write((byte)typeCode);

            switch (typeCode)
            {
                case TypeCode.Empty:
                case TypeCode.DBNull:
                    // The tag fully describes Empty and DBNull, so no further bytes are written
                    // for them.
                    break;
                case TypeCode.Boolean: base.Write((bool)value); break;
                case TypeCode.Char: base.Write((char)value); break;
                case TypeCode.SByte: base.Write((sbyte)value); break;
                case TypeCode.Byte: base.Write((byte)value); break;
                case TypeCode.Int16: base.Write((short)value); break;
                case TypeCode.UInt16: base.Write((ushort)value); break;
                case TypeCode.Int32: base.Write((int)value); break;
                case TypeCode.UInt32: base.Write((uint)value); break;
                case TypeCode.Int64: base.Write((long)value); break;
                case TypeCode.UInt64: base.Write((ulong)value); break;
                case TypeCode.Single: base.Write((float)value); break;
                case TypeCode.Double: base.Write((double)value); break;
                case TypeCode.Decimal: base.Write((decimal)value); break;
                case TypeCode.DateTime: base.Write(((DateTime)value).ToBinary()); break;
                // base.Write skips the presence flag, which matches base.ReadString in the reader.
                case TypeCode.String: base.Write((string)value); break;
                default:
                    WriteOtherObject(value);
                    break;
            }
        }

        private void WriteOtherObject(object value)
        {
            if (value is Guid)
            {
                base.Write(OBJECT_GUID);
                // Always 16 bytes with no length prefix, which is what the reader expects.
                base.Write(((Guid)value).ToByteArray());
            }
            else if (value is byte[])
            {
                byte[] bytes = (byte[])value;
                base.Write(OBJECT_BYTES);
                base.Write(bytes.Length);
                base.Write(bytes);
            }
            else if (value is TimeSpan)
            {
                base.Write(OBJECT_TIMESPAN);
                base.Write(((TimeSpan)value).Ticks);
            }
            else
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Serializing into a buffer first gives the length to write before the bytes.
                    // If serialization throws, only the Object tag byte is already in the output.
                    new BinaryFormatter().Serialize(stream, value);
                    base.Write(OBJECT_SERIALIZABLE);
                    base.Write((int)stream.Length);
                    base.Write(stream.ToArray());
                }
            }
        }

        #endregion
    }
}
