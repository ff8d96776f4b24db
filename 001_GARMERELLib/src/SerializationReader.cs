/*
 * Reads, in the same order, values written by a matching SerializationWriter. Strings carry a
 * presence flag, types travel as names, and ReadObject reads a TypeCode byte followed by the
 * payload. For TypeCode.Object, a second kind byte selects Guid, byte array, TimeSpan or a
 * length-prefixed BinaryFormatter blob.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using GARMEREL.Lib.Communications;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Leitor binário compacto usado na desserialização de DataSets e DataTables.
    /// Lê o que foi gravado pelo <see cref="SerializationWriter"/>.
    /// </summary>
    public class SerializationReader : BinaryReader
    {
        #region Construtores

        /// <summary>
        /// Strings and chars are read as UTF-8. leaveOpen is true, so disposing the reader leaves
        /// the stream open.
        /// </summary>
        public SerializationReader(Stream stream) : base(stream, Encoding.UTF8, true)
        {
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Lê uma string gravada por <see cref="SerializationWriter.Write(string)"/> (pode ser null).
        /// </summary>
        public override string ReadString()
        {
            // A boolean flag comes before the string; false means null and no text follows.
            return ReadBoolean() ? base.ReadString() : null;
        }

        /// <summary>
        /// Lê um tipo gravado por <see cref="SerializationWriter.WriteType"/>.
        /// Quando o tipo não é achado pelo nome qualificado, procura-o nos assemblies carregados.
        /// </summary>
        public Type ReadType()
        {
            string typeName = ReadString();
            if (typeName == null)
                return null;

            // Tries the full assembly-qualified name first and returns null instead of throwing
            // when it is not found.
            Type type = Type.GetType(typeName, false);
            if (type != null)
                return type;

            // Keeps the text before the first comma, so "Ns.T, Asm, Version=..." gives "Ns.T". The
            // first loaded assembly that defines that name wins.
            string fullName = typeName.Split(',')[0].Trim();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                    return type;
            }

            throw new SerializationException(string.Format("Tipo não encontrado: {0}", typeName));
        }

        /// <summary>
        /// Lê um valor gravado por <see cref="SerializationWriter.WriteObject"/>.
        /// </summary>
        public object ReadObject()
        {
            // One tag byte selects how the payload is read.
            TypeCode typeCode = (TypeCode)ReadByte();

            switch (typeCode)
            {
                case TypeCode.Empty: return null;
                case TypeCode.DBNull: return DBNull.Value;
                case TypeCode.Boolean: return ReadBoolean();
                case TypeCode.Char: return ReadChar();
                case TypeCode.SByte: return ReadSByte();
                case TypeCode.Byte: return ReadByte();
                case TypeCode.Int16: return ReadInt16();
                case TypeCode.UInt16: return ReadUInt16();
                case TypeCode.Int32: return ReadInt32();
                case TypeCode.UInt32: return ReadUInt32();
                case TypeCode.Int64: return ReadInt64();
                case TypeCode.UInt64: return ReadUInt64();
                case TypeCode.Single: return ReadSingle();
                case TypeCode.Double: return ReadDouble();
                case TypeCode.Decimal: return ReadDecimal();
                // The value is stored as DateTime.ToBinary, so FromBinary restores the Kind as
                // well.
                case TypeCode.DateTime: return DateTime.FromBinary(ReadInt64());
                // No null flag here, because the tag already marks null separately as Empty.
                case TypeCode.String: return base.ReadString();
                case TypeCode.Object: return ReadOtherObject();
                default:
                    throw new SerializationException(string.Format("Tipo de valor inválido no fluxo: {0}", typeCode));
            }
        }

        private object ReadOtherObject()
        {
            // A second byte selects the object kind.
            byte kind = ReadByte();
            switch (kind)
            {
                case SerializationWriter.OBJECT_GUID:
                    return new Guid(ReadBytes(16));
                case SerializationWriter.OBJECT_BYTES:
                    // A length prefix comes before the bytes.
                    return ReadBytes(ReadInt32());
                case SerializationWriter.OBJECT_TIMESPAN:
                    return new TimeSpan(ReadInt64());
                case SerializationWriter.OBJECT_SERIALIZABLE:
                    // The blob is length-prefixed and deserialized with SOLRITRAProductTypeBinder
                    // as the binder.
                    using (MemoryStream stream = new MemoryStream(ReadBytes(ReadInt32())))
                        return new BinaryFormatter { Binder = new SOLRITRAProductTypeBinder() }.Deserialize(stream);
                default:
                    throw new SerializationException(string.Format("Subtipo de objeto inválido no fluxo: {0}", kind));
            }
        }

        #endregion
    }
}
