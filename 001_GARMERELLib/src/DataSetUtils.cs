using System;
using System.Data;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários de DataSet/DataRow.
    /// </summary>
    public static class DataSetUtils
    {
        #region Métodos públicos

        /// <summary>
        /// Copia as tabelas, relações e linhas de <paramref name="source"/> para <paramref name="target"/>
        /// (tipicamente um DataSet tipado vazio). As restrições do destino ficam desligadas durante a cópia,
        /// para que a ordem das tabelas não importe, e são religadas ao final.
        /// </summary>
        /// <param name="source">DataSet de origem.</param>
        /// <param name="target">DataSet que recebe os dados.</param>
        /// <param name="preserveChanges">Mantém as alterações pendentes já existentes no destino.</param>
        /// <param name="missingSchemaAction">O que fazer com tabelas e colunas que o destino não tem.</param>
        public static void MergeDataSets(DataSet source, DataSet target, bool preserveChanges, MissingSchemaAction missingSchemaAction)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            if (target == null)
                throw new ArgumentNullException("target");

            bool enforceConstraints = target.EnforceConstraints;
            target.EnforceConstraints = false;
            try
            {
                target.Merge(source, preserveChanges, missingSchemaAction);

                // Propriedades estendidas do DataSet (DsProps) também pertencem ao conteúdo
                foreach (object key in source.ExtendedProperties.Keys)
                    if (!target.ExtendedProperties.ContainsKey(key))
                        target.ExtendedProperties[key] = source.ExtendedProperties[key];
            }
            finally
            {
                target.EnforceConstraints = enforceConstraints && source.EnforceConstraints;
            }
        }

        /// <summary>
        /// Valores da linha para as colunas informadas em <paramref name="columnNames"/>, separadas por ';'
        /// (ex.: "CODCOLIGADA;ID"), na mesma ordem. Coluna inexistente produz null.
        /// </summary>
        public static object[] GetColumnValues(DataRow row, string columnNames)
        {
            if (row == null)
                throw new ArgumentNullException("row");
            if (string.IsNullOrEmpty(columnNames))
                return new object[0];

            string[] names = columnNames.Split(';');
            object[] result = new object[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i].Trim();
                result[i] = row.Table.Columns.Contains(name) ? row[name] : null;
            }
            return result;
        }

        #endregion
    }
}
