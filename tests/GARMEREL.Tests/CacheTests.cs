/*
 * Exercises the caches built by CacheService and the serializers of the key-value storage. The
 * cache tests put entries, read them back, then assert how they behave. They cover timeout expiry,
 * least-recently-used eviction, clearing by value or by key, and scoping by an isolation key. The
 * serializer tests send ItemCache through the BSON, JSON and data-contract serializers and compare
 * the fields that come back. EscopoIsolation returns a key the test can change between calls,
 * which lets one cache act as two separate scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Cache.KVSCache;
using GARMEREL.Lib.KVStorage;
using GARMEREL.Lib.KVStorage.Serialization;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Serviços de cache (CacheService) e valores do KVStorage.
    /// </summary>
    public class CacheTests
    {
        /// <summary>
        /// A 500 ms timeout against a 1000 ms sleep leaves 500 ms of margin, so the entry has
        /// expired by the final check even if the thread wakes late.
        /// </summary>
        [Fact]
        public void CacheTemporizado_EntradaExpiraAposOTempo()
        {
            IRMSCacheService cache = CacheService.CreateTimedCache(typeof(CacheTests), "temporizado", TimeSpan.FromMilliseconds(500));
            Assert.False(cache.Contains<string>("chave")); // cria o MemoryCache antes de medir o tempo
            cache.Put("chave", "valor");
            Assert.True(cache.Contains<string>("chave"));

            Thread.Sleep(1000);

            Assert.False(cache.Contains<string>("chave"));
        }

        [Fact]
        public void CacheLimitado_DescartaAEntradaUsadaHaMaisTempo()
        {
            // Capacity is 2. After a and b are stored, reading a makes b the least recently used
            // entry, so putting c must evict b and keep a and c. Without the TryGet, a would be
            // the oldest entry and would be the one evicted.
            IRMSCacheService cache = CacheService.CreateLimitedSizeCache(typeof(CacheTests), "limitado", 2, CacheIsolation.NoIsolation, true);
            cache.Put("a", "A");
            cache.Put("b", "B");
            Assert.True(cache.TryGet("a", out string _));

            cache.Put("c", "C");

            Assert.False(cache.Contains<string>("b"));
            Assert.True(cache.Contains<string>("a"));
            Assert.True(cache.Contains<string>("c"));
        }

        [Fact]
        public void CacheLimitadoComTempo_TodasAsEntradasEALimpezaSoDoTipoPedido()
        {
            // O cache limitado guarda o seu contador (int) no mesmo cache temporizado das entradas
            IRMSCacheService cache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(CacheTests), "limitadoComTempo", TimeSpan.FromMinutes(1), 2, CacheIsolation.NoIsolation, true);
            cache.Put("a", "A");
            cache.Put("b", "B");

            // GetAll<string> must return only the two string values, not the int counter kept in
            // the same cache. Sorting keeps the assertion independent of enumeration order.
            Assert.Equal(new[] { "A", "B" }, cache.GetAll<string>().Values.OrderBy(v => v).ToArray());
            // The predicate gets the key and the value. Removing the entry whose value is A leaves
            // only key b, and the typed clear leaves entries of other types alone.
            cache.Clear<string>((chave, valor) => valor == "A");
            Assert.Equal(new[] { "b" }, cache.GetAll<string>().Keys.ToArray());
        }

        [Fact]
        public void CacheLimitado_EntradaLimpaLiberaOLugar()
        {
            // Capacity is 1, so b can only be stored and found after Clear<string>("a") has
            // released the slot a held.
            IRMSCacheService cache = CacheService.CreateLimitedSizeCache(typeof(CacheTests), "limitadoLimpo", 1, CacheIsolation.NoIsolation, true);
            cache.Put("a", "A");
            cache.Clear<string>("a");

            cache.Put("b", "B");

            Assert.True(cache.Contains<string>("b"));
        }

        [Fact]
        public void CacheTemporizado_LimpaAsChavesDoPredicado()
        {
            IRMSCacheService cache = CacheService.CreateTimedCache(typeof(CacheTests), "temporizadoChaves", TimeSpan.FromMinutes(1));
            cache.Put("a", "A");
            cache.Put("b", "B");

            // ClearKey is typed by key and value and tests only the key, so it removes a and
            // leaves b in place.
            cache.ClearKey<string, string>(chave => chave == "a");

            Assert.False(cache.Contains<string>("a"));
            Assert.True(cache.Contains<string>("b"));
        }

        [Fact]
        public void Isolamento_UmEscopoNaoVeAsEntradasDoOutro()
        {
            var escopo = new EscopoIsolation { Chave = "BANCO_A" };
            // The single isolation provider is asked for its key on each call, so changing Chave
            // changes which entries the same cache shows.
            IRMSCacheService cache = CacheService.CreateCache(typeof(CacheTests), "isolado", new IsolationProvider[] { escopo });
            cache.Put("chave", 1);

            // Under BANCO_B the key chave is not visible, and storing 2 there leaves the value
            // stored under BANCO_A untouched, as the final read of 1 shows.
            escopo.Chave = "BANCO_B";
            Assert.False(cache.Contains<int>("chave"));
            cache.Put("chave", 2);

            escopo.Chave = "BANCO_A";
            Assert.True(cache.TryGet("chave", out int valor));
            Assert.Equal(1, valor);
        }

        [Theory]
        [InlineData(typeof(NSBsonSerializer))]
        [InlineData(typeof(NSJsonSerializer))]
        public void ValorKVS_IdaEVoltaPeloSerializador(Type tipoSerializador)
        {
            // Each serializer is created through its parameterless constructor, so every type
            // listed in InlineData needs one.
            var serializador = (ISerializer)Activator.CreateInstance(tipoSerializador);
            // Nome holds accented characters so the round trip also checks that non-ASCII text
            // keeps its encoding.
            var item = new ItemCache { Codigo = 7, Nome = "Ação", Data = new DateTime(2024, 5, 1, 10, 30, 0, DateTimeKind.Utc) };

            // The KVSValue is cast to byte[] before being read back, so it has to convert to its
            // raw bytes.
            KVSValue valor = serializador.Serialize(item, typeof(ItemCache));
            var lido = (ItemCache)serializador.Deserialize(typeof(ItemCache), (byte[])valor);

            Assert.Equal(item.Codigo, lido.Codigo);
            Assert.Equal(item.Nome, lido.Nome);
            Assert.Equal(item.Data, lido.Data);
        }

        [Fact]
        public void ValorKVS_ListaPeloSerializadorBson()
        {
            var serializador = new NSBsonSerializer();
            // A generic list checks that collections round-trip as well as single objects; only
            // the Codigo values and their order are compared.
            var lista = new List<ItemCache> { new ItemCache { Codigo = 1, Nome = "A" }, new ItemCache { Codigo = 2, Nome = "B" } };

            KVSValue valor = serializador.Serialize(lista, typeof(List<ItemCache>));
            var lida = (List<ItemCache>)serializador.Deserialize(typeof(List<ItemCache>), (byte[])valor);

            Assert.Equal(new[] { 1, 2 }, lida.ConvertAll(i => i.Codigo));
        }

        [Fact]
        public void ValorKVS_DecimalMantemAFracao()
        {
            // The value conversion is called directly on an instance built with two null
            // arguments; 1.25 must come back exactly, fraction included.
            var cache = new KVSCacheImpl(null, null);

            Assert.Equal(1.25m, cache.FromKVSValue<decimal>(cache.ToKVSValue(1.25m)));
        }

        [Fact]
        public void ValorKVS_CampoObjectVoltaSoComTipoDoProduto()
        {
            // Num campo object o resolvedor do cache nomeia o tipo do valor por "-assembly-namespace-classe" (o Mono grava
            // o nome de contrato padrão, trocado aqui pelo do resolvedor) e o lê de volta por esse nome
            var serializador = new MSDataContractSerializer();
            // The lambda serializes an ItemObjeto that wraps the value, then rewrites the type
            // attributes of its single field into the resolver's naming before deserializing the
            // edited XML.
            Func<object, object> idaEVolta = valor =>
            {
                Type tipo = valor.GetType();
                XDocument xml = XDocument.Parse(Encoding.UTF8.GetString((byte[])serializador.Serialize(new ItemObjeto { Valor = valor }, typeof(ItemObjeto))));
                XElement campo = xml.Root.Elements().Single();
                // The r prefix is bound to a name made of a dash, the assembly full name, a dash,
                // the namespace, a dash and the type full name. Combined with xsi:type r:Name,
                // this is the form the resolver reads back.
                campo.SetAttributeValue(XNamespace.Xmlns + "r", "-" + tipo.Assembly.FullName + "-" + tipo.Namespace + "-" + tipo.FullName);
                campo.SetAttributeValue(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "type", "r:" + tipo.Name);
                return ((ItemObjeto)serializador.Deserialize(typeof(ItemObjeto), Encoding.UTF8.GetBytes(xml.ToString()))).Valor;
            };

            Assert.Equal(5, ((ItemCache)idaEVolta(new ItemCache { Codigo = 5 })).Codigo);
            // ItemCache from the test assembly comes back by that name, while StringBuilder is
            // expected to be refused with SerializationException.
            Assert.Throws<SerializationException>(() => idaEVolta(new StringBuilder("texto")));
        }

        /// <summary>
        /// The property is typed as object, so the serializer has to write out the runtime type of
        /// Valor.
        /// </summary>
        public class ItemObjeto
        {
            public object Valor { get; set; }
        }

        public class ItemCache
        {
            public int Codigo { get; set; }
            public string Nome { get; set; }
            public DateTime Data { get; set; }
        }

        /// <summary>
        /// Isolation key is whatever Chave holds at the moment the cache asks for it.
        /// </summary>
        private sealed class EscopoIsolation : IsolationProvider
        {
            public string Chave { get; set; }

            public string GetIsolationKey() => Chave;
        }
    }
}
