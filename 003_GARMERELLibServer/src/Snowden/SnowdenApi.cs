using System;
using GARMEREL.Lib.Server.Nps;
using Totvs.Snowden.ClientApi;

namespace GARMEREL.Lib.Server.Snowden
{
    /// <summary>
    /// Cliente Snowden do servidor (único por processo), com as respostas de NPS gravadas no histórico local
    /// (SnowdenApiExtensions.ConfigureNps).
    /// </summary>
    public static class SnowdenApi
    {
        #region Campos

        private static readonly Lazy<ISnowdenClientApi> _instance =
            new Lazy<ISnowdenClientApi>(() => new SnowdenClientApi().ConfigureNps());

        #endregion

        #region Propriedades

        /// <summary>
        /// Instância do cliente.
        /// </summary>
        public static ISnowdenClientApi Instance
        {
            get { return _instance.Value; }
        }

        #endregion
    }
}
