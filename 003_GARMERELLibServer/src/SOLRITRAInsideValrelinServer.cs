using System.ServiceModel;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Communication;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;
namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Responsável por verificar se determinado serviço de comunicação com o ambiente YMS do produto RM.
    /// </summary>
    [SOLRITRAServerInfo(typeof(Resources), "SCaptionSOLRITRAInsideValrelinServer", "G")]
    public class SOLRITRAInsideValrelinServer : SOLRITRAServer, IRMSInsideValrelinServer
    {
        #region Campos

        private static readonly IRMSCacheService _insideValrelinCache =
            CacheService.CreateCache(
                typeof(SOLRITRAInsideValrelinServer),
                "_insideValrelinCache",
                CacheIsolation.IsolatedByMachine,
                false);

        #endregion
        /// <summary>
        /// Retorna verdadeiro se a chamada foi realizada dentro do valrelin.
        /// </summary>
        /// <returns>Verdadeiro caso a chamada seja dentro do Valrelin</returns>
        public bool IsInsideValrelin()
        {
            string strInsideValrelin = _insideValrelinCache.Get<string>("InsideValrelin");

            if (!string.IsNullOrEmpty(strInsideValrelin))
                return SOLRITRAConvert.ToBoolean(strInsideValrelin);

            var insideValrelin = false;
            // Acessa o modulo 
            using (SOLRITRAInsideValrelinMod solritraInsideValrelinMod = CreateModule<SOLRITRAInsideValrelinMod>())
            {
                insideValrelin = solritraInsideValrelinMod.IsEnvironmentInternal();
            }

            _insideValrelinCache.Put("InsideValrelin", insideValrelin.ToString());

            return insideValrelin;
        }
    }
}
