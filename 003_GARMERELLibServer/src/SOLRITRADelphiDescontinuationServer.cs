/*
 * Supplies a configuration object downloaded as JSON from a fixed HTTPS address. The object is
 * kept in a timed cache for twelve hours, so repeated GetConfig calls avoid the network until the
 * entry expires.
 */
namespace GARMEREL.Lib.Server
{
    using Newtonsoft.Json;
    using GARMEREL.Lib.Cache;
    using System;
    using System.Net.Http;

    [SOLRITRAServerInfo] 
    public class SOLRITRADelphiDescontinuationServer : SOLRITRAServer, IRMSDelphiDescontinuationServer 
    {
        private const string API_URL = "https://news-storage.example/news-config-v2/LastChance.json";
        /// <summary>
        /// The cache is static, so every server instance shares one entry under the key
        /// "DelphiDescontinuationConfig".
        /// </summary>
        private static readonly IRMSCacheService _cache = CacheService.CreateTimedCache( 
            typeof(SOLRITRADelphiDescontinuationServer),
            "VALRELINDelphiDescontinuationConfig",
            TimeSpan.FromHours( 12 ) );
        
        public DelphiDescontinuationConfig GetConfig()
        {
            DelphiDescontinuationConfig config = _cache.Get<DelphiDescontinuationConfig>( "DelphiDescontinuationConfig" );

            // On a miss the download happens synchronously and the result is stored. If the
            // download or parsing throws, nothing is cached and the exception reaches the caller.
            if (config == null)
            {
                config = RetrieveConfigFromAPI();
                _cache.Put( "DelphiDescontinuationConfig", config );
            }

            return config;
        }
        
        private DelphiDescontinuationConfig RetrieveConfigFromAPI()
        {
            using (var client = new CustomWebClient(3000)) 
            {
                var json = client.DownloadString(API_URL); 
                // The JSON text is deserialized directly into DelphiDescontinuationConfig using
                // default serializer settings.
                return (DelphiDescontinuationConfig)SOLRITRAJsonSerializer.Deserialize(json, typeof(DelphiDescontinuationConfig), new SOLRITRAJsonSerializerSettings());
            }
        }
              
    }
}    
