using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Informações de uma tabela do dicionário de dados (GDIC), devolvidas por IRMSGDicUtil.GetTableInfo.
    /// </summary>
    [Serializable]
    public class GDicTableInfo
    {
        public GDicTableInfo()
        {
            Columns = new List<string>();
        }

        /// <summary>
        /// Nome da tabela (GDIC.TABELA).
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Descrição da tabela (GDIC.DESCRICAO da linha da tabela, COLUNA = '#').
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Colunas da tabela registradas no dicionário.
        /// </summary>
        public IList<string> Columns { get; set; }
    }
}
