// Stand-in de RM.Lib.KVStorage (GARMEREL.Lib.KVStorage.CorporeMemcachedSocket): o KVStorage do fabricante sobre o
// Memcached (servidor de terceiros), assembly que nenhum registro serve. Só o que o KVSCache chama: o provedor de
// storage (IKVStorageProvider) registrado no Windsor pelo KVStorageInstaller e o storage (IKVStorage).
// Nada vai para a rede: os valores ficam num dicionário do processo, compartilhado por todos os storages do provedor,
// com a expiração que o Memcached daria (Expiry em segundos, Never/nulo = não expira).
using System;
using System.Collections.Concurrent;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using GARMEREL.Lib.KVStorage.Serialization;

namespace GARMEREL.Lib.KVStorage.CorporeMemcachedSocket
{
    /// <summary>
    /// Registra no Windsor o provedor de storage do KVStorage.
    /// </summary>
    public class KVStorageInstaller : IWindsorInstaller
    {
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            container.Register(Component.For<IKVStorageProvider>()
                               .ImplementedBy<CorporeMemcachedStorageProvider>());
        }
    }

    /// <summary>
    /// Provedor do storage: cada storage tem o seu serializador, todos veem os mesmos valores.
    /// </summary>
    public class CorporeMemcachedStorageProvider : IKVStorageProvider
    {
        private static readonly ConcurrentDictionary<string, CorporeMemcachedEntry> _entries = new ConcurrentDictionary<string, CorporeMemcachedEntry>();

        public IKVStorage GetStorage()
        {
            return new CorporeMemcachedStorage(_entries);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Valor guardado e o instante em que expira (nulo = não expira).
    /// </summary>
    internal sealed class CorporeMemcachedEntry
    {
        public KVSValue Value;
        public DateTime? ExpiresAt;

        public bool Expired
        {
            get { return ExpiresAt.HasValue && DateTime.UtcNow >= ExpiresAt.Value; }
        }
    }

    /// <summary>
    /// Storage chave/valor: a chave final é a chave seguida das chaves adicionais, separadas por ':'.
    /// </summary>
    public class CorporeMemcachedStorage : IKVStorage
    {
        private readonly ConcurrentDictionary<string, CorporeMemcachedEntry> _entries;

        internal CorporeMemcachedStorage(ConcurrentDictionary<string, CorporeMemcachedEntry> entries)
        {
            _entries = entries;
            Serializer = new NSBsonSerializer();
        }

        public ISerializer Serializer { get; set; }

        private static string FinalKey(KVSKey key, object[] extraKeys)
        {
            string result = key.ToString();
            if (extraKeys != null && extraKeys.Length > 0)
                result += ":" + string.Join(":", extraKeys);
            return result;
        }

        public KVSValue Get(KVSKey key)
        {
            return Get(key, null);
        }

        public KVSValue Get(KVSKey key, params object[] extraKeys)
        {
            string finalKey = FinalKey(key, extraKeys);
            CorporeMemcachedEntry entry;
            if (!_entries.TryGetValue(finalKey, out entry))
                return KVSValue.Null;
            if (entry.Expired)
            {
                _entries.TryRemove(finalKey, out entry);
                return KVSValue.Null;
            }
            return entry.Value;
        }

        public object Get(Type type, KVSKey key, params object[] extraKeys)
        {
            KVSValue value = Get(key, extraKeys);
            return value.IsNull ? null : Serializer.Deserialize(type, (byte[])value);
        }

        public void Set(KVSKey key, KVSValue value)
        {
            Set(key, value, (TimeSpan?)null, null);
        }

        public void Set(KVSKey key, KVSValue value, params object[] extraKeys)
        {
            Set(key, value, (TimeSpan?)null, extraKeys);
        }

        public void Set(KVSKey key, KVSValue value, Expiry expiry)
        {
            Set(key, value, expiry, null);
        }

        public void Set(KVSKey key, KVSValue value, Expiry expiry, params object[] extraKeys)
        {
            Set(key, value, expiry == Expiry.Never ? (TimeSpan?)null : TimeSpan.FromSeconds((long)expiry), extraKeys);
        }

        public void Set(KVSKey key, KVSValue value, TimeSpan? expiry)
        {
            Set(key, value, expiry, null);
        }

        public void Set(KVSKey key, KVSValue value, TimeSpan? expiry, params object[] extraKeys)
        {
            CorporeMemcachedEntry entry = new CorporeMemcachedEntry();
            entry.Value = value;
            if (expiry.HasValue && expiry.Value > TimeSpan.Zero)
                entry.ExpiresAt = DateTime.UtcNow.Add(expiry.Value);
            _entries[FinalKey(key, extraKeys)] = entry;
        }

        public void Set(Type type, KVSKey key, object value, params object[] extraKeys)
        {
            Set(key, Serializer.Serialize(value, type), (TimeSpan?)null, extraKeys);
        }

        public void Set(Type type, KVSKey key, object value, Expiry expiry, params object[] extraKeys)
        {
            Set(key, Serializer.Serialize(value, type), expiry, extraKeys);
        }

        public void Set(Type type, KVSKey key, object value, TimeSpan? expiry, params object[] extraKeys)
        {
            Set(key, Serializer.Serialize(value, type), expiry, extraKeys);
        }

        public bool KeyExists(KVSKey key, params object[] extraKeys)
        {
            return !Get(key, extraKeys).IsNull;
        }

        public void Remove(KVSKey key)
        {
            CorporeMemcachedEntry entry;
            _entries.TryRemove(FinalKey(key, null), out entry);
        }
    }
}
