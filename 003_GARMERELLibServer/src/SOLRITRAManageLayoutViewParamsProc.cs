using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Parâmetros do processo de cópia da configuração da visão (<see cref="SOLRITRAManageLayoutViewProc"/>):
    /// copia layouts de grid de um usuário para outros usuários e perfis.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAManageLayoutViewParamsProc : SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRAManageLayoutViewParamsProc()
        {
            LayoutNames = new List<string>();
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Usuário dono dos layouts copiados.
        /// </summary>
        [DataMember]
        public string CodUsuario { get; set; }

        /// <summary>
        /// Grid dos layouts.
        /// </summary>
        [DataMember]
        public string GridID { get; set; }

        /// <summary>
        /// Nomes dos layouts copiados.
        /// </summary>
        [DataMember]
        public List<string> LayoutNames { get; set; }

        /// <summary>
        /// Destinos da cópia: tabela GUSUARIO (coluna CODUSUARIO) e tabela GPERFIL (colunas CODSISTEMA e CODPERFIL),
        /// cujos usuários também recebem os layouts.
        /// </summary>
        [DataMember]
        public DataSet DtUsers { get; set; }

        /// <summary>
        /// Substitui o layout de mesmo nome que o destino já tenha.
        /// </summary>
        [DataMember]
        public bool OverwriteLayout { get; set; }
        #endregion
    }
}
