using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor de dados das definições de campos complementares (GDEFCOMPL).
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSUserFieldsDefComplServer : IRMSDataServer, IRMSServer, IDisposable
    {
        /// <summary>
        /// Colunas da tabela, separadas por vírgula.
        /// </summary>
        [OperationContract]
        string GetColumnsOfTable(string tableName);

        /// <summary>
        /// Limpa o cache de schema do acesso a banco.
        /// </summary>
        [OperationContract]
        void ClearSchemaCache();
    }
}
