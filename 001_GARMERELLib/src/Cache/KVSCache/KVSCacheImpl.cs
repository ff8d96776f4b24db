/*
 * KVSCacheImpl wraps an inner IKVStorage so that every key is isolated before it reaches the
 * store. Each Get, Set, KeyExists and Remove call prefixes its key through BuildPrefixKey and then
 * hands the call to the inner storage unchanged. ToKVSValue and FromKVSValue map CLR values to and
 * from the few shapes KVSValue carries: bool, Int64, double, DateTime, string, DataTable, DataSet
 * and serialized bytes. Object-typed values are encoded by the inner storage's serializer. Setting
 * SerializationType resolves that serializer by name from the provider singleton's Windsor
 * container.
 */
using GARMEREL.Lib.KVStorage;
using GARMEREL.Lib.KVStorage.Serialization;
using GARMEREL.Lib.Properties;

using Castle.Core.Configuration;
using Castle.MicroKernel;
using Castle.Windsor;
using System;

using GARMEREL.Lib.Cache;
using System.Data;

namespace GARMEREL.Lib.Cache.KVSCache
{
    /// <summary>
    /// Classe de cache específica para KVStorage (Memcached, ...)
    /// </summary>
    public class KVSCacheImpl : IKVSCache, IKVStorage
    {
        /// <summary>
        /// Passed to CacheIsolation.GetIsolationKey on every key build, so the isolation part of a
        /// key is recomputed for each call rather than stored.
        /// </summary>
        private IsolationProvider[] _isolation;
        private IKVStorage _storage;
        private SerializationType _SerializationType;

        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="KVSCacheImpl"/>.
        /// </summary>
        /// <param name="isolation"></param>
        /// <param name="storage"></param>
        public KVSCacheImpl(IsolationProvider[] isolation, IKVStorage storage)
        {
            _isolation = isolation;
            _storage = storage;
            // The constructor only records NSBson in the field and does not touch the storage
            // serializer; a serializer is installed only when the SerializationType setter runs,
            // as KVSCacheProvider.CreateCache does.
            _SerializationType = SerializationType.NSBson;

        }


        /// <summary>
        /// Converte o valor informado em um KVSValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tvalue"></param>
        /// <returns></returns>
        public KVSValue ToKVSValue<T>(T tvalue)
        {
            // Each TypeCode value has a case below, so this Null start value is what the Empty and
            // DBNull cases leave in place.
            KVSValue result = KVSValue.Null;
            // Dispatch uses the static type T, not the runtime type, so a derived object passed as
            // its base T is serialized as T. Enum types report their underlying type's code and so
            // take the integer path.
            Type type = typeof(T);

            // Tratamento para DataTable
            if (type == typeof(DataTable))
                result = (DataTable)(object)tvalue;

            // Tratamento para DataSet
            else if (type == typeof(DataSet))
                result = (DataSet)(object)tvalue;

            // Tratamento para Outros tipos
            else
                switch (Type.GetTypeCode(type))
                {
                    // Nulo
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        result = KVSValue.Null;
                        break;

                    // Objeto
                    case TypeCode.Object:
                        // Serializer is the inner storage's serializer, so the bytes depend on the
                        // current SerializationType; Nullable<T> types also report TypeCode.Object
                        // and end up here.
                        result = Serializer.Serialize(tvalue, type);
                        break;

                    // Bool
                    case TypeCode.Boolean:
                        result = Convert.ToBoolean(tvalue);
                        break;

                    // Números inteiros
                    case TypeCode.Char:
                        // A char is stored as its numeric code, e.g. 'A' becomes 65, and
                        // FromKVSValue casts it back.
                        result = Convert.ToInt32(tvalue);
                        break;
                    case TypeCode.SByte:
                    case TypeCode.Byte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        // All integer widths are widened to Int64; Convert.ToInt64 throws
                        // OverflowException for a UInt64 above Int64.MaxValue.
                        result = Convert.ToInt64(tvalue);
                        break;

                    // Números fracionários
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                    case TypeCode.Single:
                        // Decimal and Single are both stored as double, so a decimal keeps only
                        // the precision a double can hold when read back.
                        result = Convert.ToDouble(tvalue);
                        break;

                    // Data
                    case TypeCode.DateTime:
                        result = Convert.ToDateTime(tvalue);
                        break;

                    // Texto
                    case TypeCode.String:
                        result = Convert.ToString(tvalue);
                        break;
                }

            return result;
        }

        /// <summary>
        /// Converte o KVSValue em um tipo T
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public T FromKVSValue<T>(KVSValue value)
        {
            object result = null;
            Type type = typeof(T);

            // A null value returns default(T) before any dispatch, so value types come back as 0,
            // false or DateTime.MinValue instead of throwing.
            if (value.IsNull)
                return default(T);

            // Tratamento para DataTable
            if (type == typeof(DataTable))
                result = (DataTable)value;

            // Tratamento para DataSet
            else if (type == typeof(DataSet))
                result = (DataSet)value;

            // Tratamento para Outros tipos
            else
                switch (Type.GetTypeCode(type))
                {
                    // Nulo
                    case TypeCode.Empty:
                    case TypeCode.DBNull:
                        result = default(T);
                        break;

                    // Objeto
                    case TypeCode.Object:
                        // Object values are decoded from the byte[] form with the static type T,
                        // so the serializer and T must match the ones used in ToKVSValue.
                        result = Serializer.Deserialize(type, (byte[])value);
                        break;

                    // Bool
                    case TypeCode.Boolean:
                        result = (bool)value;
                        break;

                    // Números inteiros
                    case TypeCode.Char:
                        // ToKVSValue stored these small types as Int64; they are read through
                        // KVSValue's int conversion and then cast down to the target width.
                        result = (char)(int)value;
                        break;
                    case TypeCode.SByte:
                        result = (sbyte)(int)value;
                        break;
                    case TypeCode.Byte:
                        result = (byte)(int)value;
                        break;
                    case TypeCode.Int16:
                        result = (short)(int)value;
                        break;
                    case TypeCode.UInt16:
                        result = (ushort)(int)value;
                        break;
                    case TypeCode.Int32:
                        result = (int)value;
                        break;
                    case TypeCode.UInt32:
                        // UInt32 is read through long because its range exceeds int.
                        result = (uint)(long)value;
                        break;
                    case TypeCode.Int64:
                        result = (long)value;
                        break;
                    case TypeCode.UInt64:
                        // UInt64 is read through KVSValue's double conversion rather than its long
                        // conversion.
                        result = (ulong)(double)(double)value;
                        break;
                    case TypeCode.Single:
                        result = (float)(double)value;
                        break;

                    // Números fracionários
                    case TypeCode.Double:
                        result = (double)(double)value;
                        break;
                    case TypeCode.Decimal:
                        // Decimal is rebuilt from the stored double.
                        result = (decimal)(double)value;
                        break;

                    // Data
                    case TypeCode.DateTime:
                        result = (DateTime)value;
                        break;

                    // Texto
                    case TypeCode.String:
                        result = (string)value;
                        break;
                }

            // The boxed result is unboxed to T here, so each case must produce exactly the boxed
            // type T expects.
            return (T)result;
        }


        #region IVFPStorage Members

        /// <summary>
        /// O prefixo da chave para isolar as chaves dentro do cenário de quem usa o KVSCache.
        /// </summary>
        public KVSKey KeyPrefix { get; set; }

        /// <summary>
        /// Tipo de serializacao (Json ou Bson)
        /// </summary>
        public SerializationType SerializationType
        {
            get { return _SerializationType; }
            set
            {
                _SerializationType = value;
                // Reading KVSCacheProvider.Instance creates the provider singleton if needed. The
                // container must have an ISerializer registered under the enum's name, e.g.
                // "MSDataContract", or Resolve fails.
                IWindsorContainer windsorContainer = KVSCacheProvider.Instance.Container;
                ISerializer serializer =
                    windsorContainer.Resolve<ISerializer>(_SerializationType.ToString());
                // The serializer lives on the inner storage, and the Serializer property below
                // reads and writes that same instance.
                _storage.Serializer = serializer;
            }
        }

        /// <summary>
        /// O serializador a ser usado para converter entidades em chaves KVS.
        /// </summary>
        public ISerializer Serializer
        {
            get { return _storage.Serializer; }
            set { _storage.Serializer = value; }
        }

        /// <summary>
        /// Constrói uma chave prefixada usando o isolamento do cache e o KeyPrefix configurado. Ver <see cref="KeyPrefix"/>.
        /// </summary>
        /// <param name="key">Chave que será prefixada.</param>
        /// <returns>Chave prefixada para isolamento do cache.</returns>
        public KVSKey BuildPrefixKey(KVSKey key)
        {
            // Example: isolation key I, KeyPrefix "Orders_1" and key "a:Int32" give I +
            // "Orders_1/a:Int32".
            var prefixKey = CacheIsolation.GetIsolationKey(_isolation);
            // A null or empty KeyPrefix skips the "/" separator, so the key follows the isolation
            // key directly.
            if (!String.IsNullOrEmpty((String)KeyPrefix))
            {
                prefixKey += KeyPrefix + "/";
            }
            prefixKey += key;
            return prefixKey;
        }

        #endregion

        #region IKVSStorage Members

        /// <summary>
        /// Each IKVStorage member below prefixes only the main key; extraKeys, values and expiry
        /// pass to the inner storage untouched.
        /// </summary>
        public KVSValue Get(KVSKey key)
        {
            key = BuildPrefixKey(key);
            KVSValue value = _storage.Get(key);
            return value;
        }

        public KVSValue Get(KVSKey key, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            KVSValue value = _storage.Get(key, extraKeys);
            return value;
        }

        public object Get(Type type, KVSKey key, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            object value = _storage.Get(type, key, extraKeys);
            return value;
        }

        public void Set(KVSKey key, KVSValue value)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value);
        }

        public void Set(KVSKey key, KVSValue value, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value, extraKeys);
        }

        public void Set(KVSKey key, KVSValue value, Expiry expiry)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value, expiry);
        }

        public void Set(KVSKey key, KVSValue value, Expiry expiry, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value, expiry, extraKeys);
        }

        public void Set(KVSKey key, KVSValue value, TimeSpan? expiry)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value, expiry);
        }

        public void Set(KVSKey key, KVSValue value, TimeSpan? expiry, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(key, value, expiry, extraKeys);
        }

        public void Set(Type type, KVSKey key, object value, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(type, key, value, extraKeys);
        }

        public void Set(Type type, KVSKey key, object value, Expiry expiry, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(type, key, value, expiry, extraKeys);
        }

        public void Set(
            Type type, KVSKey key, object value, TimeSpan? expiry, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            _storage.Set(type, key, value, expiry, extraKeys);
        }

        public bool KeyExists(KVSKey key)
        {
            key = BuildPrefixKey(key);
            bool result = _storage.KeyExists(key);
            return result;
        }

        public bool KeyExists(KVSKey key, params object[] extraKeys)
        {
            key = BuildPrefixKey(key);
            bool result = _storage.KeyExists(key, extraKeys);
            return result;
        }

        /// <summary>
        /// Marca uma chave como "Expirada". Isto é, não existe mais.
        /// </summary>
        /// <param name="key">Chave cuja existência deverá ser removida do KV.</param>
        public void Remove(KVSKey key)
        {
            // KeyExists prefixes the key itself, so the raw key is passed to it; the key is
            // prefixed separately for the inner Remove. A key that does not exist makes Remove a
            // no-op.
            if (KeyExists(key))
            {
                key = BuildPrefixKey(key);
                _storage.Remove(key);
                return;
            }
        }
        #endregion


    }
}
