using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.ImpExp
{
    /// <summary>
    /// Parâmetros do processo de exportação de objetos gerenciais (SOLRITRAImpExpExportProcServer).
    /// As chaves dos objetos exportados vêm em <see cref="SOLRITRAParamsProc.PrimaryKeyList"/>.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAImpExpExportProcParam : SOLRITRAParamsProc
    {
        #region Exportação
        /// <summary>
        /// Servidor (IRMSImpExpProvider) que exporta os objetos.
        /// </summary>
        [DataMember]
        public string ProviderName { get; set; }

        /// <summary>
        /// Modo (destino) da exportação.
        /// </summary>
        [DataMember]
        public ExportMode ExportMode { get; set; }

        /// <summary>
        /// Indica exportação pela gestão de objetos gerenciais (mantém a versão dos objetos).
        /// </summary>
        [DataMember]
        public bool IsObjectManagement { get; set; }

        /// <summary>
        /// Nome de arquivo de onde se tira a extensão dos arquivos exportados.
        /// </summary>
        [DataMember]
        public string ExtensionName { get; set; }

        private SOLRITRAContext _currrentContext;
        /// <summary>
        /// Contexto passado ao provedor na exportação de cada objeto; sem um próprio, o contexto do processo.
        /// </summary>
        [DataMember]
        public SOLRITRAContext CurrrentContext
        {
            get { return _currrentContext ?? (_currrentContext = Context ?? new SOLRITRAContext()); }
            set { _currrentContext = value; }
        }

        [DataMember(Name = "ExportData")]
        private SOLRITRAImpExpData _exportData;
        /// <summary>
        /// Itens exportados (montados no servidor durante a exportação; voltam ao cliente no parâmetro).
        /// </summary>
        public SOLRITRAImpExpData ExportData
        {
            get { return _exportData ?? (_exportData = new SOLRITRAImpExpData()); }
        }
        #endregion

        #region Credenciais do destino
        /// <summary>
        /// Usuário no destino da exportação.
        /// </summary>
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// Senha no destino da exportação.
        /// </summary>
        [DataMember]
        public string Password { get; set; }
        #endregion

        #region Dados gravados nos itens exportados
        /// <summary>
        /// CNPJ da empresa que exporta.
        /// </summary>
        [DataMember]
        public string ExportCNPJ { get; set; }

        /// <summary>
        /// Data e hora da exportação.
        /// </summary>
        [DataMember]
        public DateTime ExportDateTime { get; set; }

        /// <summary>
        /// Versão do produto que exporta.
        /// </summary>
        [DataMember]
        public string ExportProductVersion { get; set; }

        /// <summary>
        /// Usuário que exporta.
        /// </summary>
        [DataMember]
        public string ExportUserName { get; set; }
        #endregion
    }
}
