using System;
using System.Data;
using System.Linq;

namespace GARMEREL.Lib.Server.SqlProceduresTreatment
{
    /// <summary>
    /// Parâmetro de uma stored procedure associada a uma consulta SQL.
    /// </summary>
    [Serializable]
    public class ParameterItem
    {
        #region Constantes
        // Colunas da tabela de parâmetros da consulta SQL (SOLRITRAConsSQLItem.GetSQLParameters)
        private const string ColNome = "Nome";
        private const string ColValor = "Valor";
        private const string ColTipo = "Tipo";
        private const string ColTipoDesc = "TipoDesc";
        #endregion

        #region Propriedades
        /// <summary>
        /// Nome do parâmetro, sem o prefixo "@".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Valor do parâmetro.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Tipo .NET do parâmetro.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Descrição do tipo do parâmetro no banco.
        /// </summary>
        public string DescriptionType { get; set; }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// Inclui o parâmetro como uma linha da tabela de parâmetros da consulta SQL (colunas Nome, Valor, Tipo e TipoDesc).
        /// </summary>
        /// <param name="table">Tabela de parâmetros.</param>
        /// <param name="ignoreDuplicated">Não inclui o parâmetro se a tabela já tem um de mesmo nome: os dois recebem o mesmo valor.</param>
        public void AppendDataRowInTable(DataTable table, bool ignoreDuplicated)
        {
            if (ignoreDuplicated && table.Rows.Cast<DataRow>().Any(r => string.Equals(Convert.ToString(r[ColNome]), Name, StringComparison.OrdinalIgnoreCase)))
                return;

            DataRow row = table.NewRow();
            row[ColNome] = Name;
            row[ColValor] = Value ?? DBNull.Value;
            row[ColTipo] = (object)Type ?? DBNull.Value;
            row[ColTipoDesc] = (object)DescriptionType ?? DBNull.Value;
            table.Rows.Add(row);
        }
        #endregion
    }
}
