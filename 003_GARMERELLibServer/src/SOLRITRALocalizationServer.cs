using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor de localização (IRMSLocalization), criado pelo nome "SOLRITRALocalizationServer" pelo login, pelo
    /// cliente de login, pela cultura (SOLRITRACulture) e pelo servidor de arquivos (SOLRITRAFileServerModule).
    /// Sem acesso a banco: a língua e o path tenanciado vêm da configuração do servidor.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRALocalizationServer : SOLRITRAServer, IRMSLocalization
    {
        #region IRMSLocalization

        /// <summary>
        /// Língua da localização configurada no servidor (a cultura do servidor quando não há uma).
        /// </summary>
        public string GetLocalizationLanguage()
        {
            return SOLRITRACulture.GetLocalizationLanguage();
        }

        /// <summary>
        /// Indica se o servidor de arquivos usa um path por tenant (opção TENANTPATHENABLED).
        /// </summary>
        public bool IsTenantPathenabledEnabled()
        {
            return Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.TENANTPATHENABLED);
        }

        #endregion
    }
}
