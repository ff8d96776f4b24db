using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Provedora do serviço de alerta de gráficos.
	/// </summary>	
    public interface IRMSChartAlertProvider
    {
        #region Métodos

        /// <summary>
        /// Envia um alerta de gráfico através dos parâmetros informados no contexto.
        /// </summary>
        void SendChartAlert(SOLRITRAChartAlertContext context);

        /// <summary>
        /// Obtém as informações de implementação do provedor.
        /// </summary>
        /// <param name="assembly">Nome do assembly.</param>
        /// <param name="classe">Nome da Classe.</param>
        void GetProviderParamsInfo(out string assembly, out string classe);

        #endregion Métodos
    }
}
