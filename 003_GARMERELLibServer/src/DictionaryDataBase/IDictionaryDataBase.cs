using System.Data;

namespace GARMEREL.Lib.Server.DictionaryDataBase
{
    /// <summary>
    /// Leitura do dicionário de dados próprio de cada banco (SQL Server, Oracle).
    /// </summary>
    public interface IDictionaryDataBase
    {
        /// <summary>
        /// Preenche e devolve o dicionário das tabelas do banco, filtrado pelo nome da tabela.
        /// </summary>
        DataSet GetTableDictionary(DataSet dsTableDic, string tableNameFilter);

        /// <summary>
        /// Devolve as colunas da tabela.
        /// </summary>
        DataSet GetColumnsDictionary(string tableNameFilter);

        /// <summary>
        /// Devolve as tabelas filhas (chaves estrangeiras) da tabela.
        /// </summary>
        DataSet GetTableChilds(string tableNameFilter);
    }
}
