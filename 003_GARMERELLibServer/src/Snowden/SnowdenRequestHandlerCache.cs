/*
 * Adapts a generic cache storage to the request-cache interface, mapping request messages to
 * response messages wrapped in expiring cache items. Get removes expired entries when it reads
 * them, Set skips items whose lifetime is zero or negative or that are already expired, and
 * iteration is unsupported. When fail-in-silence is on, which is the default, any storage
 * exception is swallowed, so a failed read acts as a miss and a failed write does nothing.
 */
using System;
using System.Collections.Generic;
using Totvs.Snowden.Utils.Cache;
using Totvs.Snowden.Utils.Requests;

namespace GARMEREL.Lib.Server.Snowden
{
    public class SnowdenRequestHandlerCache : IRequestsCache
    {
        private readonly ISnowdenCacheStorage _storage;
        private readonly bool _failInSilence;

        public SnowdenRequestHandlerCache(ISnowdenCacheStorage storage, bool fis = true)
        {
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _failInSilence = fis;
        }

        public ResponseMessage this[RequestMessage key] => Get(key);

        /// <summary>
        /// Both GetEnumerator overloads delegate here, so enumerating this cache always throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<ResponseMessage> Items => throw new InvalidOperationException("Acesso aos itens de forma iterativa não suportado");

        public IEnumerator<ResponseMessage> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public ResponseMessage Get(RequestMessage key)
        {
            try
            {
                var inCache = _storage.Get<RequestMessage, ResponseMessage>(key);

                if (inCache == null)
                    return null;

                // Expired entries are deleted from storage on read, so later lookups for the key
                // miss directly.
                if (inCache.IsExpired())
                {
                    _storage.Remove<RequestMessage, ResponseMessage>(key);
                    return null;
                }

                return inCache.Value;
            }
            catch when (_failInSilence)
            {
                return null;
            }
        }

        public void Set(RequestMessage key, ResponseMessage value, int ttl)
        {
            try
            {
                // A ttl of zero or less means the response is not cached; for example, ttl 0
                // returns before any item is built.
                if (ttl <= 0)
                    return;

                var newState = new CacheItem<ResponseMessage>(value, ttl);
                // An item that is already expired when built is never written.
                if (newState.IsExpired())
                    return;

                _storage.Set<RequestMessage, ResponseMessage>(key, newState);
            }
            catch when (_failInSilence)
            {
            }
        }

        public void Remove(RequestMessage key)
        {
            try
            {
                _storage.Remove<RequestMessage, ResponseMessage>(key);
            }
            catch when (_failInSilence)
            {
            }
        }

        public void Clear()
        {
            try
            {
                _storage.Clear<RequestMessage, ResponseMessage>();
            }
            catch when (_failInSilence)
            {
            }
        }
    }
}
