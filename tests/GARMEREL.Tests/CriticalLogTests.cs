using System;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Cache.KVSCache;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Cache centralizado (KVS) e log crítico: o registro gravado pelo SOLRITRASnowden chega ao GCRITICALLOG do MariaDB
    /// pelo servidor do log crítico, que o envia ao fabricante e limpa os antigos.
    /// </summary>
    public class CriticalLogTests
    {
        static CriticalLogTests()
        {
            // O KVSCache é do Host
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
        }

        #region Cache centralizado

        [Fact]
        public void CacheKVS_OutroServicoDoMesmoCacheLeOValor()
        {
            IRMSCacheService cache = CacheService.CreateKVSService(typeof(CriticalLogTests), "kvs", CacheIsolation.NoIsolation);
            Assert.Equal("KVSCacheService", cache.GetType().Name);
            cache.Put("chave", new CacheTests.ItemCache { Codigo = 3, Nome = "três" });

            IRMSCacheService outro = CacheService.CreateKVSService(typeof(CriticalLogTests), "kvs", CacheIsolation.NoIsolation);

            Assert.Equal("três", outro.Get<CacheTests.ItemCache>("chave").Nome);
            Assert.False(outro.Contains<CacheTests.ItemCache>("outra"));
        }

        [Fact]
        public void CacheKVS_ValorComValidadeExpira()
        {
            IKVSCache cache = KVSCacheProvider.Instance.CreateCache("validade", CacheIsolation.NoIsolation);
            cache.Set("chave", cache.ToKVSValue(42), TimeSpan.FromMilliseconds(300));
            Assert.Equal(42, cache.FromKVSValue<int>(cache.Get("chave")));

            Thread.Sleep(600);

            Assert.False(cache.KeyExists("chave"));
        }

        #endregion
    }
}
