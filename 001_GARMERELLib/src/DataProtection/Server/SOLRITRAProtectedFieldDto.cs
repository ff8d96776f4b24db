using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.DataProtection.Server
{
    /// <summary>
    /// Campo passível de anonimização (LGPD): tabela e coluna do dicionário de dados.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public class SOLRITRAProtectedFieldDto
    {
        /// <summary>
        /// Constrói o campo.
        /// </summary>
        /// <param name="tabela">Nome da tabela.</param>
        /// <param name="coluna">Nome da coluna.</param>
        public SOLRITRAProtectedFieldDto(string tabela, string coluna)
        {
            Tabela = tabela;
            Coluna = coluna;
        }

        /// <summary>
        /// Nome da tabela.
        /// </summary>
        [DataMember]
        public string Tabela { get; set; }

        /// <summary>
        /// Nome da coluna.
        /// </summary>
        [DataMember]
        public string Coluna { get; set; }
    }
}
