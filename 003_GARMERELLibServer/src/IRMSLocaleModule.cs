using System;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo que informa a localização (país) e o símbolo da moeda da base (GPARAMS).
    /// </summary>
    public interface IRMSLocaleModule : IRMSModule, IDisposable
    {
        /// <summary>
        /// Retorna a localização e o símbolo da moeda da base do acesso a banco informado ("BRA" e "R$" por padrão).
        /// </summary>
        void GetLocale(IDbServices dbs, out string localeId, out string currencySymbol);
    }
}
