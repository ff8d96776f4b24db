using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.DataProtection.Server
{
    [ServiceContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public interface IRMSDataProtectionServer : IRMSServer, IDisposable
    {
        /// <summary>
        /// Informs if the table and column in this instance of DataProtection is setted as passivel of anonimization.
        /// </summary>
        /// <param name="tabela">The name of the table that is being read.</param>
        /// <param name="coluna">The name of the field that is being read.</param>
        /// <returns>Returns true if the field is setted as passivel of anonimization and false if is not passivel of anonimization.</returns>
        [OperationContract]
        bool IsPassivelAnonimizacao(
            string tabela, 
            string coluna);

        /// <summary>
        /// Retrieves all Description for the fieds that 
        /// are passible of anonimization based on the given tables.
        /// </summary>
        /// <param name="tabelas">The list of tables we want to retrieve
        /// the Descriptions for their fields.</param>
        /// <returns>List of Protected with Description of the fields based on the given tables.</returns>
        [OperationContract]
        IEnumerable<SOLRITRAProtectedFieldDto> CamposPassiveisAnonimizacao(
            IEnumerable<string> tabelas);

        /// <summary>
        /// Retrieves all the fields anonimizable from a table and its childs.
        /// </summary>
        /// <param name="tabela">The name of the table.</param>
        /// <returns>
        /// List of list of field definition with table mapping if it doesn't exist
        /// in the database when it starts the first list is for the table and the second
        /// is for the tables we couldn't find the table.
        /// </returns>
        [OperationContract]
        IEnumerable<SOLRITRAProtectedFieldDto> CamposPassiveisAnonimizacaoPorTabela(
            string tabela);

        /// <summary>
        /// Escreve no log de visualização do campo protegido.
        /// </summary>
        [OperationContract]
        void WriteViewLog(DataProtectionReadLogDTO dto);
    }
}
