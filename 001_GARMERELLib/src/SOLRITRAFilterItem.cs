using System;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Um filtro salvo (GFILTROS) já carregado: identificação e a expressão montada a partir das condições.
    /// </summary>
    [Serializable]
    public class SOLRITRAFilterItem
    {
        public SOLRITRAFilterItem(int codColigada, int id, string description, string tableName, SOLRITRAFilterExpression expression)
        {
            CodColigada = codColigada;
            Id = id;
            Description = description;
            TableName = tableName;
            Expression = expression ?? new SOLRITRAFilterExpression();
        }

        public int CodColigada { get; private set; }
        public int Id { get; private set; }
        public string Description { get; private set; }
        public string TableName { get; private set; }
        public SOLRITRAFilterExpression Expression { get; private set; }

        /// <summary>
        /// A linha satisfaz o filtro? Avalia a expressão de DataTable do filtro sobre a linha (valores atuais).
        /// Filtro sem condições avaliáveis aceita qualquer linha.
        /// </summary>
        public bool ValidateRow(DataRow row)
        {
            if (row == null)
                throw new ArgumentNullException("row");

            string expression = Expression.GetDataSetExpression();
            if (string.IsNullOrEmpty(expression))
                return true;

            DataTable copy = row.Table.Clone();
            copy.ImportRow(row);
            DataViewRowState state = row.RowState == DataRowState.Deleted ? DataViewRowState.OriginalRows : DataViewRowState.CurrentRows;
            return copy.Select(expression, string.Empty, state).Any();
        }
    }
}
