using System;
using System.Data;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Parâmetros da gravação de um DataTable (QueryUpdate).
    /// </summary>
    [Serializable]
    public class QueryUpdateParams
    {
        public QueryUpdateParams()
        {
            BatchSize = -1;
        }

        /// <summary>
        /// Tabela com as alterações a gravar.
        /// </summary>
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Usuário gravado nas colunas de controle (RECMODIFIEDBY...). Vazio: o usuário do DbServices.
        /// </summary>
        public string CodUsuario { get; set; }

        /// <summary>
        /// Quantidade de linhas enviadas por lote ao banco (0: o máximo do provider). Negativo: uma linha por vez.
        /// </summary>
        public int BatchSize { get; set; }
    }
}
