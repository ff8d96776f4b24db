using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.ImpExp
{
    /// <summary>
    /// Parâmetros do processo de importação de objetos gerenciais (SOLRITRAImpExpImportProcServer).
    /// As chaves dos objetos importados voltam em <see cref="SOLRITRAParamsProc.PrimaryKeyList"/>.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAImpExpImportProcParam : SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRAImpExpImportProcParam()
        {
            FilesId = new List<Guid>();
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Arquivos a importar, já enviados ao servidor de arquivos.
        /// </summary>
        [DataMember]
        public List<Guid> FilesId { get; set; }

        /// <summary>
        /// Usuário que importa.
        /// </summary>
        [DataMember]
        public string CodUsuario { get; set; }

        /// <summary>
        /// Indica importação pela gestão de objetos gerenciais (aceita objetos de outra versão).
        /// </summary>
        [DataMember]
        public bool IsObjectManagement { get; set; }
        #endregion
    }
}
