/*
 * Declares the contract for a database service object: opening and closing the connection,
 * transactions, queries by SQL text or by numeric sqlId, filling and updating DataSets and
 * DataTables, schema lookup, pagination, operation counters and server time. It also extends
 * IDisposable, an ORM adapter contract, a transaction-eligibility contract and a factory-item
 * contract, so an implementation fills those roles too. Most query families repeat one set of
 * overload shapes, and many have an UnSec twin with the same parameters. Provider objects and
 * pagination are set through methods here and have matching read-only properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace GARMEREL.Lib.Data
{
    public interface IDbServices : IDisposable, IRMSEligibleTransaction, Lib.Data.ORM.IRMSBaseORMAdapter, Lib.IFactoryItem
    {
        bool ApplicationIntentReadOnly { get; }
        /// <summary>
        /// Browsable(false), DesignerSerializationVisibility.Hidden and EditorBrowsable(Never) keep
        /// this member out of property grids, designer-generated code and IntelliSense, but code
        /// can still call it. The same attribute set marks SkipFormat, the other Skip members and
        /// AllowGlobalRecordsInSecurity below.
        /// </summary>
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        int ChangeIsolationLevel(RMSDBIsolationLevel isolationLevel);
        string StackID { get; }
        /// <summary>
        /// DbServicesInterceptor logs this value as the log data of each intercepted OpenConnection
        /// call, in place of the SQL Server statistics.
        /// </summary>
        string Stack { get; }
        bool TableExists(string tableName);
        bool TableExists(string tableName, bool addOnlyTablesThatExistsToCache);
        bool VerifyExistenceOfTableInDB(string tableName);
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool SkipFormat { get; set; }
        RMSDBIsolationLevel TransactionIsolationLevel { get; set; }
        string AuditSchemaName { get; }
        /// <summary>
        /// T must derive from Lib.ObjectItem and have a public parameterless constructor, so the
        /// implementation can create instances with new T(). The UnSec form has the same signature.
        /// </summary>
        Lib.ObjectList<T> QueryDataObjectUnSec<T>(string sqlText, params object[] parameters) where T : Lib.ObjectItem, new();
        Lib.ObjectList<T> QueryDataObject<T>(string sqlText, params object[] parameters) where T : Lib.ObjectItem, new();

        /// <summary>
        /// dataServerInfo is optional and defaults to null, so SetContextInfo() with no argument is
        /// a valid call.
        /// </summary>
        void SetContextInfo(string dataServerInfo = null);
        bool NewLogImplementation();
        void SetUpdateOrder(DataRelation relation, int order);
        bool LogAuditoriaAtivo();
        bool IsExternalBase { get; set; }
        IDbServices CreateNewDbServices(IDbServices dbs);
        string UserName { get; }
        void ReloadConnection();
        string ValidateExtendedSecurity(string sqlText, object[] parameters, DbCommand command, DataTable table, SOLRITRAExtSecurity extSec);
        DataTable CreateTableFromSchema(string tableName, DbCommand command, bool includeKey, string schemaSQL);
        DataTable CreateTableFromSchema(string tableName, DbCommand command, bool includeKey);
        void AddLog(string sqlText, string description);
        DbParameter CreateParameter();
        void ParseSQLFields(DataTable table, string SQL);
        void SetClientInfo(string processName);
        bool UsePagination { get; }
        int StartRecord { get; }
        int MaxRecords { get; }
        bool SkipSecurityCollumns { get; set; }
        /// <summary>
        /// Pagination is set in one call and read back only through UsePagination, StartRecord and
        /// MaxRecords above, which have no setters.
        /// </summary>
        void SetPagination(bool active, int startRecord, int maxRecords);
        IDictionary GetDatabaseStatistics();
        double CountQueryExec { get; }
        double CountQueryValue { get; }
        double CountQueryFind { get; }
        double CountQueryFill { get; }
        double CountQuerySelect { get; }
        double CountQueryUpdate { get; }
        double CountDbOperations { get; }
        string DataServerName { get; }
        string UpdatePartsExtendedProp { get; }
        /// <summary>
        /// DbServicesInterceptor reads DataSource, Database, State and ServerVersion from this
        /// connection when it logs a call.
        /// </summary>
        DbConnection Connection { get; }
        ProviderType ProviderType { get; }
        DatabaseType DatabaseType { get; }
        bool IsSqlServer { get; }
        bool IsOracle { get; }
        bool IsOracleNative { get; }
        bool IsDB2 { get; }
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool SkipSchemaFromProvider { get; set; }
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool SkipSecurity { get; set; }
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool SkipParser { get; set; }
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool SkipUpperCase { get; set; }
        bool TrowSecurityException { get; set; }
        [System.ComponentModel.Browsable(false), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        bool AllowGlobalRecordsInSecurity { get; set; }
        DbTransaction Transaction { get; }
        bool InTransaction { get; }
        int Timeout { get; set; }        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never), System.ComponentModel.Browsable(false)]
        bool SkipControlColumns { get; set; }

        bool TraceRowUpdating { get; set; }

        /// <summary>
        /// These setters take a provider factory, connection, transaction and provider type built
        /// by the caller. Connection, Transaction and ProviderType are the matching read-only
        /// properties.
        /// </summary>
        void SetFactory(DbProviderFactory customFactory);
        void SetConnection(DbConnection customConnection);
        void SetTransaction(DbTransaction customTransaction);
        void SetProviderType(ProviderType providerType);

        IDbServices Clone();
        void OpenConnection();
        void CloseConnection();

        /// <summary>
        /// BeginTransaction, Commit and Rollback take no transaction argument; the current
        /// transaction is exposed through Transaction and InTransaction.
        /// </summary>
        void BeginTransaction();
        void Commit();
        void Rollback();

        string NormalizeConnString(string connString);

        /// <summary>
        /// The query families share four overload shapes: SQL text with object parameters, sqlId
        /// with object parameters, sqlId with SOLRITRAParameter values, and sqlId alone.
        /// </summary>
        bool QueryFind(string sqlText, params object[] parameters);
        /// <summary>
        /// QueryFind(7) binds to the id-only overload, because C# prefers a candidate that needs no
        /// params expansion. QueryFind(7, p), where p is a SOLRITRAParameter, binds to the
        /// SOLRITRAParameter[] overload as the more specific match. QueryFind(7, 1, "x") uses the
        /// object[] overload.
        /// </summary>
        bool QueryFind(int sqlId, params object[] parameters);
        bool QueryFind(int sqlId, params SOLRITRAParameter[] parameters);
        bool QueryFind(int sqlId);

        /// <summary>
        /// Each UnSec overload has the same parameters as the QueryFind overload it pairs with, so
        /// a call switches between them by name alone.
        /// </summary>
        bool QueryFindUnSec(string sqlText, params object[] parameters);
        bool QueryFindUnSec(int sqlId, params object[] parameters);
        bool QueryFindUnSec(int sqlId, params SOLRITRAParameter[] parameters);
        bool QueryFindUnSec(int sqlId);

        bool HasColumnInTable(string columnName, string tableName);

        /// <summary>
        /// nullValue comes first because C# requires the params array to be the last parameter.
        /// </summary>
        object QueryValueUnSec(object nullValue, string sqlText, params object[] parameters);
        object QueryValueUnSec(object nullValue, int sqlId, params object[] parameters);
        object QueryValueUnSec(object nullValue, int sqlId, params SOLRITRAParameter[] parameters);
        object QueryValueUnSec(object nullValue, int sqlId);

        object QueryValue(object nullValue, string sqlText, params object[] parameters);
        object QueryValue(object nullValue, int sqlId, params object[] parameters);
        object QueryValue(object nullValue, int sqlId, params SOLRITRAParameter[] parameters);
        object QueryValue(object nullValue, int sqlId);
        /// <summary>
        /// Unlike QueryValue, this takes no nullValue argument and accepts only SQL text with
        /// object parameters.
        /// </summary>
        object QueryValueWithoutDefault(string sqlText, params object[] parameters);
        /// <summary>
        /// Both generic forms infer T from nullValue, so QueryValueGen(0L, sql) is typed long.
        /// QueryValueGen&lt;int?&gt;(null, sql) must name T explicitly, because a bare null gives
        /// inference no type.
        /// </summary>
        T QueryValueGen<T>(T nullValue, string sqlText, params SOLRITRAParameter[] parameters);
        T QueryValueChangeType<T>(T nullValue, string sqlText, params SOLRITRAParameter[] parameters);
        int QueryExec(string sqlText, params object[] parameters);
        int QueryExec(int sqlId, params object[] parameters);
        int QueryExec(int sqlId, params SOLRITRAParameter[] parameters);
        int QueryExec(int sqlId);
        /// <summary>
        /// This overload takes a prepared DbCommand, such as one returned by CreateCommand, instead
        /// of SQL text or an id.
        /// </summary>
        int QueryExec(DbCommand command);

        /// <summary>
        /// Only the SQL-text overload names the result table; the sqlId overloads take no
        /// tableName.
        /// </summary>
        DataTable QuerySelect(string tableName, string sqlText, params object[] parameters);
        DataTable QuerySelect(int sqlId, params object[] parameters);
        DataTable QuerySelect(int sqlId, params SOLRITRAParameter[] parameters);
        DataTable QuerySelect(int sqlId);

        DataTable QuerySelectUnSec(string tableName, string sqlText, params object[] parameters);
        DataTable QuerySelectUnSec(int sqlId, params object[] parameters);
        DataTable QuerySelectUnSec(int sqlId, params SOLRITRAParameter[] parameters);
        DataTable QuerySelectUnSec(int sqlId);

        DataTable QuerySelectWithKey(string tableName, string sqlText, params object[] parameters);
        DataTable QuerySelectWithKey(int sqlId, params object[] parameters);
        DataTable QuerySelectWithKey(int sqlId, params SOLRITRAParameter[] parameters);
        DataTable QuerySelectWithKey(int sqlId);

        DataTable QuerySelectWithKeyUnSec(string tableName, string sqlText, params object[] parameters);
        DataTable QuerySelectWithKeyUnSec(int sqlId, params object[] parameters);
        DataTable QuerySelectWithKeyUnSec(int sqlId, params SOLRITRAParameter[] parameters);
        DataTable QuerySelectWithKeyUnSec(int sqlId);

        /// <summary>
        /// The paged overloads take filter as a plain array, not params, so filter values must be
        /// wrapped in an array by the caller.
        /// </summary>
        void QueryFillUnSec(DataSet dataSet, string tableName, string sqlText, int startRecord, int maxRecords, object[] filter);
        void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords, SOLRITRAParameter[] filter);
        void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords, object[] filter);
        void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords);
        /// <summary>
        /// QueryFill(ds, "T", sql, 0, 10) has no filter argument, so it binds to the params
        /// overload below and passes 0 and 10 as query parameters instead of paging. QueryFill(ds,
        /// 5, 0, 10) binds to the four-argument paged overload. QueryFill(ds, 5, 0, 10, 3) falls
        /// back to the params overload, with 0, 10 and 3 as parameters.
        /// </summary>
        void QueryFill(DataSet dataSet, string tableName, string sqlText, int startRecord, int maxRecords, object[] filter);
        void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords, object[] filter);
        void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords, SOLRITRAParameter[] filter);
        void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords);

        void QueryFillUnSec(DataSet dataSet, string tableName, string sqlText, params object[] parameters);
        void QueryFillUnSec(DataSet dataSet, int sqlId, params object[] parameters);
        void QueryFillUnSec(DataSet dataSet, int sqlId, params SOLRITRAParameter[] parameters);
        void QueryFillUnSec(DataSet dataSet, int sqlId);
        void QueryFill(DataSet dataSet, string tableName, string sqlText, params object[] parameters);
        void QueryFill(DataSet dataSet, int sqlId, params object[] parameters);
        void QueryFill(DataSet dataSet, int sqlId, params SOLRITRAParameter[] parameters);
        void QueryFill(DataSet dataSet, int sqlId);

        /// <summary>
        /// originNames is a params array, so SetUpdateParts(table) with no names is a legal call
        /// that passes an empty array.
        /// </summary>
        void SetUpdateParts(DataTable table, params string[] originNames);
        /// <summary>
        /// ConflictOption is the System.Data enum with CompareAllSearchableValues,
        /// CompareRowVersion and OverwriteChanges, the same type DbCommandBuilder uses.
        /// </summary>
        void SetConflictOption(DataTable table, ConflictOption conflictOption);
        void SetSchemaSql(DataTable table, string sql);
        void SetSchemaSql(DataTable table, int sqlId);
        void QueryRelation(DataSet dataSet, string relationName, string masterTableName, string masterColumnNames, string detailTableName, string detailColumnNames);

        DbReader QueryReader(string sqlText, params object[] parameters);
        DbReader QueryReader(int sqlId, params object[] parameters);
        DbReader QueryReader(int sqlId, params SOLRITRAParameter[] parameters);
        DbReader QueryReader(int sqlId);

        List<string> GetParamNames(string sql);        
        List<string> GetParamNames(int sqlId);
        /// <summary>
        /// The work is passed as a standard EventHandler, so any method with the (object,
        /// EventArgs) signature fits; the second overload lets the caller supply the EventArgs.
        /// </summary>
        void ExecuteInTransaction(EventHandler userHandler);
        void ExecuteInTransaction(EventHandler userHandler, EventArgs args);
        void ClearCache();
        void ClearCacheValue(string value);
        /// <summary>
        /// Unlike the query methods, CreateCommand takes parameters as a plain array, so callers
        /// pass an array or use the id-only overload.
        /// </summary>
        DbCommand CreateCommand(string sqlText, object[] parameters);
        DbCommand CreateCommand(int sqlId, object[] parameters);
        DbCommand CreateCommand(int sqlId, SOLRITRAParameter[] parameters);
        DbCommand CreateCommand(int sqlId);
        SOLRITRASchemaSet GetSchema(string sql);
        SOLRITRASchemaSet GetSchema(int sqlId);
        SOLRITRASchemaSet GetSchema(string sql, bool ignoreSchemaCache);
        SOLRITRASchemaSet GetSchema(int sqlId, bool ignoreSchemaCache);
        DataTable GetSchemaExt(string sql);
        DataTable GetSchemaExt(int sqlId);

        /// <summary>
        /// The QueryUpdate overloads combine a target (a DataSet table by name, a DataTable, or a
        /// DbsQueryUpdateParams bundle) with optional UpdateMode, logOperation and codUsuario
        /// values, and each returns an int.
        /// </summary>
        int QueryUpdate(DataSet dataSet, string tableName);        
        int QueryUpdate(DataSet dataSet, string tableName, string codUsuario);
        int QueryUpdate(DataTable table);
        int QueryUpdate(DataTable table, DbServices.UpdateMode mode);        
        int QueryUpdate(DataTable table, string codUsuario);
        int QueryUpdate(DataTable table, DbServices.UpdateMode mode, string codUsuario);
        /// <summary>
        /// This overload and the codUsuario one differ only by type, so QueryUpdate(table, mode,
        /// true) picks logOperation and QueryUpdate(table, mode, "u1") picks codUsuario.
        /// </summary>
        int QueryUpdate(DataTable table, DbServices.UpdateMode mode, bool logOperation);
        int QueryUpdate(DataTable table, DbServices.UpdateMode mode, bool logOperation, string codUsuario);
        int QueryUpdate(DbsQueryUpdateParams parms);

        int QueryUpdateUnSec(DataTable table);
        int QueryUpdateUnSec(DataTable table, string codUsuario);
        int QueryUpdateUnSec(DataTable table, DbServices.UpdateMode mode);
        int QueryUpdateUnSec(DataSet dataSet, string tableName);
        int QueryUpdateUnSec(DataSet dataSet, string tableName, string codUsuario);

        int QueryUpdateJoin(DataTable table);
        int QueryUpdateJoin(DataTable table, string codUsuario);        
        int QueryUpdateJoin(DataSet dataSet, string tableName);
        int QueryUpdateJoin(DataSet dataSet, string tableName, string codUsuario);

        int QueryUpdateJoinUnSec(DataTable table);
        int QueryUpdateJoinUnSec(DataTable table, string codUsuario);

        /// <summary>
        /// When a QueryUpdateTable overload takes two strings, the first is originName and the
        /// second is codUsuario.
        /// </summary>
        int QueryUpdateTable(DataTable table, DbServices.UpdateMode mode);
        int QueryUpdateTable(DataTable table, DbServices.UpdateMode mode, string codUsuario);
        int QueryUpdateTable(DataTable table, string originName);
        int QueryUpdateTable(DataTable table, string originName, DbServices.UpdateMode mode);
        int QueryUpdateTable(DataTable table, string originName, string codUsuario);
        int QueryUpdateTable(DataTable table, string originName, DbServices.UpdateMode mode, string codUsuario);

        int QueryUpdateTableUnSec(DataTable table, DbServices.UpdateMode mode);
        int QueryUpdateTableUnSec(DataTable table, DbServices.UpdateMode mode, string codUsuario);
        int QueryUpdateTableUnSec(DataTable table, string originName);
        int QueryUpdateTableUnSec(DataTable table, string originName, DbServices.UpdateMode mode);
        int QueryUpdateTableUnSec(DataTable table, string originName, string codUsuario);
        int QueryUpdateTableUnSec(DataTable table, string originName, DbServices.UpdateMode mode, string codUsuario);
        string GetSqlFileVersion();
        string GetSqlFromId(int sqlId);

        event RowUpdatingEventHandler RowUpdating;
        event DataAdapterCreatedEventHandler DataAdapterCreated;

        /// <summary>
        /// Obsolete with false raises only a compiler warning, so callers of these four members
        /// still build. The messages point to QueryUpdateJoin and to the dataSet/tableName or
        /// DataTable overloads.
        /// </summary>
        [Obsolete("Utilizar agora o método 'QueryUpdateJoin(dataSet, tableName)'", false)]
        int QueryUpdate(DataSet dataSet, string tableName, bool isJoin);
        [Obsolete("Utilizar agora os métodos 'QueryUpdateUnSec(dataSet, tableName)' ou 'QueryUpdateUnSec(DataTable table)'", false)]
        int QueryUpdateUnSec(DataSet dataSet, string tableName, bool isJoin);
        [Obsolete("Utilizar agora os métodos 'QueryUpdate(dataSet, tableName)' ou 'QueryUpdate(DataTable table)'", false)]
        int QueryUpdate(DataSet dataSet);
        [Obsolete("Utilizar agora os métodos 'QueryUpdateUnSec(dataSet, tableName)' ou 'QueryUpdateUnSec(DataTable table)'", false)]
        int QueryUpdateUnSec(DataSet dataSet);

        void Dispose();
        DateTime ServerDate();
        TimeSpan ServerTime();
        DateTime ServerNow();
        DateTime ServerTimeStamp();
        DateTime ServerNowUTC();
        TimeZoneInfo ServerTimeZone();
        void SetTable(DataTable table, string displayLabel, string displayFields);
        void SetColumn(DataTable table, string columnName, string displayLabel, int displayWidth, bool required, object defaultValue);

        string DatabaseId { get; }
    }
}
