/*
 * Declares the saved-filter service. It lists, reads and saves filters per coligada, application
 * and table, and finds a filter ID by description. It also fetches stored SQL queries with their
 * titles, reads table schemas and coligada lists, and stores or reads a suggested action for a
 * table column and user. Extra results come back through out parameters, such as an ID next to a
 * bool, or a title next to the SQL text.
 */
using System;
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [WebService(Namespace = "http://www.valrelin.com/")]
    [WebServiceBindingAttribute(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFilterServer : IRMSServerAutoRegister
    {
        [OperationContract]
        [WebMethod]
        DataTable ReadFilterList(int CodColigada, string CodAplicacao, string CodTabela, string CodUsuario);

        [OperationContract]
        [WebMethod]
        DataSet ReadFilter(int CodColigada, int ID);

        /// <summary>
        /// Both GetFilterID forms return a bool and an out ID in one call. A C# implementation must
        /// assign ID on every normal return.
        /// </summary>
        [WebMethod]
        [OperationContract(Name = "GetFilterID1")]
        bool GetFilterID(int CodColigada, string Descricao, out int ID);

        [WebMethod]
        [OperationContract(Name = "GetFilterID2")]
        bool GetFilterID(int CodColigada, string CodAplicacao, string Tabela, string Descricao, out int ID);

        /// <summary>
        /// Takes the same arguments as the second GetFilterID form plus a Codusuario argument.
        /// </summary>
        [WebMethod]
        [OperationContract(Name = "GetFilterIDNotUserFilter")]
        bool GetFilterIDNotUserFilter(int CodColigada, string CodAplicacao, string Tabela, string Descricao, String Codusuario, out int ID);


        /// <summary>
        /// dataSet is passed by ref, so the implementation can hand a different DataSet back to the
        /// caller.
        /// </summary>
        [OperationContract]
        [WebMethod]
        void SaveFilter(ref DataSet dataSet);
        
        [OperationContract]
        [WebMethod]
        void GetSQLQuery(int CodColigada, string CodAplicacao, string CodAplicacaoContext, string CodSentenca, out string Titulo, out string SQL);

        /// <summary>
        /// GetSQLQuery2 adds an out isExternal flag to the title and SQL outputs.
        /// </summary>
        [OperationContract(Name = "GetSQLQuery2")]
        [WebMethod]
        void GetSQLQuery(int CodColigada, string CodAplicacao, string CodAplicacaoContext, string CodSentenca, out string Titulo, out string SQL, out bool isExternal);

        [OperationContract]
        [WebMethod]
        DataTable GetSQLQueryList(int CodColigada, string CodAplicacao, string CodAplicacaoContext);

        [OperationContract]
        [WebMethod]
        DataTable GetTableSchema(string tableName);

        [OperationContract(Name = "GetColigadaList1")]
        [WebMethod]
        DataTable GetColigadaList();

        /// <summary>
        /// Has no WebMethod, so this filtered form is WCF-only, while the parameterless form is
        /// also on the ASMX binding.
        /// </summary>
        [OperationContract(Name = "GetColigadaList2")]
        DataTable GetColigadaList(string codSistema, string codUsuario);

        /// <summary>
        /// This member and all those after it lack WebMethod, so they are WCF-only.
        /// UpdateSugestedAction and GetSugestedAction share the table, column and user name keys.
        /// </summary>
        [OperationContract]
        void UpdateSugestedAction(string tableName, string columnName, string userName, string actionName, string actionKeyField, string actionSearchField);

        [OperationContract]
        DataTable GetSugestedAction(string tableName, string columnName, string userName);

        [OperationContract]
        DataSet GetDataSet(string serverName, SOLRITRAContext context);

        [OperationContract]
        bool AllowCopyOtherColigs(string codUsuario, string codSistema, int codColigada, int securityId);

    }
}
