namespace GARMEREL.Lib.ConfigOptions
{
    // INTERFACE A SER IMPLMENTADA PELOS ADAPTERS
    /// <summary>
    /// Interface Base para adpters de configurações
    /// </summary>
    public interface ISettingsAdapter
    {

        /// <summary>
        /// Registra uma configuração
        /// </summary>
        /// <param name="data">Dados da configuração</param>
        void RegisterSetting(object data);

        /// <summary>
        /// Devolve valor de configuração
        /// </summary>
        /// <param name="key">key da configuração</param>
        /// <returns>Valor de configuração de acordo com a chave</returns>
        object GetValue(string key);

        /// <summary>
        /// Devolve todas as keys já registradas 
        /// </summary>            
        string[] All { get; }

    }
}
