/*
 * Declares the stored-query service published through both WCF and the ASMX web-service
 * attributes. Callers can look up queries by coligada, system and sentence code, or run a stored
 * query or raw SQL text. They can also inspect a query's parameters, clauses, result schema and
 * name, and check or run stored procedures. WCF cannot hold two operations with one name, so each
 * C# overload carries its own OperationContract Name, and those numbered names are what travel on
 * the wire. Members marked WebMethod also appear on the ASMX binding, while members without it are
 * reachable only through WCF or direct calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [WebService(Namespace = "http://www.valrelin.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSConsSQLExecServer : IRMSServer
    {
        /// <summary>
        /// The three GetConsSql forms differ only in their fourth argument: none, a
        /// searchColigadaGlobal flag, or a SOLRITRAContext. Their wire names GetConsSql1 to
        /// GetConsSql3 must stay unchanged, because renaming one changes the SOAP action that
        /// existing clients bind to.
        /// </summary>
        [OperationContract(Name = "GetConsSql1")]
        [WebMethod]
        DataSet GetConsSql(int coligada, string sistema, string codSentenca);

        [OperationContract(Name = "GetConsSql2")]
        [WebMethod]
        DataSet GetConsSql(int coligada, string sistema, string codSentenca, bool searchColigadaGlobal);

        [OperationContract(Name = "GetConsSql3")]
        [WebMethod]
        DataSet GetConsSql(int coligada, string sistema, string codSentenca, SOLRITRAContext context);

        /// <summary>
        /// Obsolete only makes the compiler warn, so this operation stays on the wire. Its message
        /// points callers to the overload that adds a user argument.
        /// </summary>
        [Obsolete("Não utilizar esse método pois ele será removido na versão 10.80. Favor utilizar o seguinte overload: DataTable ExecSQL(int coligada, string sistema, string codSentenca, string usuario, params object[] parameters)")]
        [OperationContract(Name = "ExecSQL1")]
        [WebMethod]
        DataTable ExecSQL(int coligada, string sistema, string codSentenca, params object[] parameters);

        [Obsolete("Não utilizar esse método pois ele será removido na versão 10.80. Favor utilizar o seguinte overload: DataTable ExecSQL(string sql, int coligada, string sistema, string usuario, params object[] parameters)")]
        [OperationContract(Name = "ExecSQL2")]
        [WebMethod]
        DataTable ExecSQL(string sql, params object[] parameters);

        /// <summary>
        /// params is C# call-site sugar only: over the wire the trailing values travel as one
        /// object array, so a remote client sends an array.
        /// </summary>
        [OperationContract(Name = "ExecSQL3")]
        [WebMethod]
        DataTable ExecSQL(string sql, int coligada, string sistema, string usuario, params object[] parameters);

        /// <summary>
        /// Unlike its neighbours, this form takes a filter string and a plain object[] without
        /// params, so C# callers must build the array themselves, even an empty one.
        /// </summary>
        [OperationContract(Name = "ExecSQLFilter")]
        [WebMethod]
        DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, string codUsuario, string filter, object[] parameters);

        /// <summary>
        /// No WebMethod here, so this skipSecurity variant is published through WCF only and not
        /// through the ASMX binding.
        /// </summary>
        [OperationContract(Name = "ExecSQL4")]
        DataTable ExecSQL(string sql, int coligada, string sistema, string usuario, bool skipSecurity, params object[] parameters);

        [OperationContract(Name = "ExecSQL5")]
        [WebMethod]
        DataTable ExecSQL(int coligada, string sistema, string codSentenca, string usuario,  params object[] parameters);

        /// <summary>
        /// This operation has its own C# method name yet still gets a numbered wire name, ExecSQL8.
        /// Its extra string argument is named context.
        /// </summary>
        [OperationContract(Name = "ExecSQL8")]
        [WebMethod]
        DataTable ExecSQLWithParamsNameValue(int coligada, string sistema, string codSentenca, string usuario, string context, params object[] parameters);

        [OperationContract(Name = "ExecSQL6")]
        [WebMethod]
        DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, string codUsuario, bool skipSecurity, params object[] parameters);

        /// <summary>
        /// Takes parameters as a DataTable instead of an object array, and has no user argument.
        /// </summary>
        [OperationContract(Name = "ExecSQL7")]
        [WebMethod]
        DataTable ExecSQL(int codColigada, string codAplicacao, string codSentenca, bool skipSecurity, DataTable parameters);
        
        /// <summary>
        /// The obsolete message asks callers to use the getTypesFromDB overloads for performance.
        /// The attribute only warns at compile time.
        /// </summary>
        [Obsolete("Deve-se utilizar os métodos com o parâmetro getTypesFromDB em função de melhoria de Performance!")]
        [OperationContract(Name = "GetSQLParameters1")]
        [WebMethod]
        DataTable GetSQLParameters(int codColigada, string codAplicacao, string codSentenca);
        [OperationContract(Name = "GetSQLParameters2")]
        [WebMethod]
        DataTable GetSQLParameters(int codColigada, string codAplicacao, string codSentenca, bool getTypesFromDB);

        [Obsolete("Deve-se utilizar os métodos com o parâmetro getTypesFromDB em função de melhoria de Performance!")]
        [OperationContract(Name = "GetSQLParameters3")]
        [WebMethod]
        DataTable GetSQLParameters(string sql);
        [OperationContract(Name = "GetSQLParameters4")]
        [WebMethod]
        DataTable GetSQLParameters(string sql, bool getTypesFromDB);
        /// <summary>
        /// Has no overload, so it needs no Name. It returns the clause of sql selected by the
        /// sqlClause argument as a string.
        /// </summary>
        [OperationContract]
        [WebMethod]
        string GetSQLClause(string sql, SQLClause sqlClause);

        /// <summary>
        /// The first form adds a connection string argument, cnnStr, which the second form lacks.
        /// </summary>
        [OperationContract(Name = "GetSQLTableSchema1")]
        [WebMethod]
        DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca, string cnnStr);

        [OperationContract(Name = "GetSQLTableSchema2")]
        [WebMethod]
        DataTable GetSQLTableSchema(int codColigada, string codAplicacao, string codSentenca);

        [OperationContract]
        [WebMethod]
        string GetConsSqlName(int codColigada, string codAplicacao, string codSentenca);

        [OperationContract]
        [WebMethod]
        bool StoredProcedureExists(string storedProcedure, int idDbConnection);

        /// <summary>
        /// GetDatabaseType has no WebMethod, so it is WCF-only.
        /// </summary>
        [OperationContract]
        string GetDatabaseType();

        [OperationContract]
        [WebMethod]
        string GetSQLExtendedSecurity(string sqlText, object[] parameters);

        [OperationContract]
        [WebMethod]
        DataTable RunStoredProcedure(string procedure, DataTable parameters);

        [OperationContract]
        [WebMethod]
        DataTable GetProcedureParameters(string procedure);

        /// <summary>
        /// Several results come back in one Dictionary keyed by string. The implementation sets the
        /// key names, so callers must match them exactly.
        /// </summary>
        [OperationContract]
        [WebMethod]
        Dictionary<string, object> GetConsSqlAndSchemaAndParameters(int coligada, string sistema, string codSentenca);
    }
}
