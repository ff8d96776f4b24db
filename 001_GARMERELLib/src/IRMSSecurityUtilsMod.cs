/*
 * Module-level security helpers: field visibility and read-only checks, supervisor and user tests,
 * checks that two systems are integrated, e-mail update, restricted fields, profiles per company
 * and user, and loading security data into a DataTable, optionally for one table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace="http://www.valrelin.com/")]
    public interface IRMSSecurityUtilsMod : IRMSModule, IDisposable
    {
        /// <summary>
        /// Members without OperationContract, such as this one, are not WCF operations and are
        /// reached only through a direct reference to the module.
        /// </summary>
        bool FieldIsReadOnly(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName);
        bool FieldIsVisible(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName);
        /// <summary>
        /// Only IsSupervisor, IsSupervisorInSomeCompany, IsUser and SistemasIntegrados are marked
        /// as WCF operations.
        /// </summary>
        [OperationContract]
        bool IsSupervisor(string codSistema, int codColigada, string codUsuario);
        [OperationContract]
        bool IsSupervisorInSomeCompany(string codSistema, string codUsuario);
        [OperationContract]
        bool IsUser(string codUsuario);
        [OperationContract]
        bool SistemasIntegrados(int coligada, string sistema1, string sistema2);
        void UpdateEmailUsuario(string codUsuario, string email);
        DataSet GetRestrictedFieldsFromTablesFilteredbyPermiss(int codcoligada, string usuario, string tabela);
        void ReadSecurityData(DataTable table, int codColigada, string codUsuario);
        void ReadSecurityData(DataTable table, int codColigada, string codUsuario, string tableName);
        List<string> GetTableNames(DataTable table, bool includeMainTable);
        string GetUsrPefil(int coligada, string usuario);
        DataSet GetPerfisUsuarioNaColigada(int coligada, string usuario);
    }
}
