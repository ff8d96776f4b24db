using System;
using System.Runtime.Serialization;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros do broker, carregados das configurações da aplicação (<see cref="Settings"/>).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public class BrokerParams
    {
        #region Propriedades

        /// <summary>
        /// Endereço do Host (HOST).
        /// </summary>
        [DataMember]
        public string ServerHost { get; set; }

        /// <summary>
        /// Porta em que Host e cliente se comunicam (PORT).
        /// </summary>
        [DataMember]
        public int Port { get; set; }

        /// <summary>
        /// Protocolo da comunicação WCF (WCFPROTOCOL).
        /// </summary>
        [DataMember]
        public string WCFProtocol { get; set; }

        /// <summary>
        /// Caminhos das actions, separados por ";" (ACTIONSPATH).
        /// </summary>
        [DataMember]
        public string ActionsPath { get; set; }

        /// <summary>
        /// Caminhos dos servidores, separados por ";" (SERVERSPATH).
        /// </summary>
        [DataMember]
        public string ServersPath { get; set; }

        /// <summary>
        /// Grava no banco as sentenças ilegais, como select * e sem (nolock) (BADSYNTAXLOGENABLED).
        /// </summary>
        [DataMember]
        public bool BadSyntaxLogEnabled { get; set; }

        /// <summary>
        /// Coleta as estatísticas do SQL Server (ENABLESQLSERVERSTATS).
        /// </summary>
        [DataMember]
        public bool EnableSqlServerStats { get; set; }

        /// <summary>
        /// Coleta os dados de diagnóstico do Host (ENABLEHOSTDIAGNOSTICS).
        /// </summary>
        [DataMember]
        public bool EnableHostDiagnostics { get; set; }

        /// <summary>
        /// Configuração de inicialização do KVSCache; vazia desabilita o KVSCache (KVSCacheConfig).
        /// </summary>
        [DataMember]
        public string KVSCacheConfig { get; set; }

        /// <summary>
        /// Linguagem utilizada na tradução (LOCALIZATIONLANGUAGE).
        /// </summary>
        [DataMember]
        public string LocalizationLanguage { get; set; }

        /// <summary>
        /// Linguagem utilizada na formatação de números (LOCALIZATIONFORMATS).
        /// </summary>
        [DataMember]
        public string LocalizationFormats { get; set; }

        /// <summary>
        /// Identificador da action de login do cliente (derivada de SOLRITRAActionLoginBase), registrada pela aplicação cliente.
        /// </summary>
        [DataMember]
        public string ActionLogin { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Carrega os parâmetros das configurações da aplicação.
        /// </summary>
        public void LoadConfig()
        {
            Settings settings = Settings.Default;

            ServerHost = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.HOST, false);
            Port = settings.GetValue<int>(RMSCONFIGOPTIONSENUM.PORT, false);
            WCFProtocol = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.WCFPROTOCOL, false);
            ActionsPath = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.ACTIONSPATH, false) ?? string.Empty;
            ServersPath = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.SERVERSPATH, false) ?? string.Empty;
            BadSyntaxLogEnabled = settings.GetValue<bool>(RMSCONFIGOPTIONSENUM.BADSYNTAXLOGENABLED, false);
            EnableSqlServerStats = settings.GetValue<bool>(RMSCONFIGOPTIONSENUM.ENABLESQLSERVERSTATS, false);
            EnableHostDiagnostics = settings.GetValue<bool>(RMSCONFIGOPTIONSENUM.ENABLEHOSTDIAGNOSTICS, false);
            KVSCacheConfig = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.KVSCacheConfig, false);
            LocalizationLanguage = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.LOCALIZATIONLANGUAGE, false);
            LocalizationFormats = settings.GetValue<string>(RMSCONFIGOPTIONSENUM.LOCALIZATIONFORMATS, false);
        }

        #endregion
    }
}
