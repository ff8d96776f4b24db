using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Devart.Data.Oracle;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Data.Interceptors;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.Dapper;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Data.Properties;
using GARMEREL.Lib.Interfaces.ORM;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Data
{
	/// <summary>
	/// Locks are taken only in Dispose, the vote members and the log schema load; everything else
	/// assumes one caller at a time per instance, while the static caches below are shared by every
	/// instance in the process.
	/// </summary>
	public class DbServices : IDbServices, IDisposable, IRMSEligibleTransaction, IRMSBaseORMAdapter, IFactoryItem
	{
		/// <summary>
		/// Key on DataRelation.ExtendedProperties holding an explicit save order; SetUpdateOrder
		/// writes it, and GetOrderedRelations switches to sorted order as soon as one child
		/// relation of a table carries it.
		/// </summary>
		private const string UpdateOrderExtendedProp = "$UpdateOrder";
		/// <summary>
		/// Token that FixDate replaces in command text with the server's current-date expression,
		/// so SQL can write $DATE and get GETDATE, SYSDATE or NOW() depending on the database.
		/// </summary>
		public const string sDate = "$DATE";
		/// <summary>
		/// Table extended property holding the SQL that last filled the table; InternalSelect and
		/// InternalFill set it, and UpdateRowState reads it to build the command builder's select.
		/// </summary>
		private const string _SQL = "@SQL";
		private const string _withOriginNames = "@withOriginNames";
		private const string _baseTableName = "@baseTableName";
		private const string _baseColumnName = "@baseColumnName";
		/// <summary>
		/// Table extended property with alternative SQL used for schema discovery and update
		/// commands; when present it wins over the stored fill SQL in ParseSQLFields,
		/// CreateColumns, InternalFill and UpdateRowState.
		/// </summary>
		private const string _schemaSql = "@schemaSql";
		/// <summary>
		/// Column that GetSchema adds to the provider schema table as a copy of ColumnName, so
		/// FixColumnNames can make duplicate names unique without touching ColumnName.
		/// </summary>
		private const string _columnNameDb = "ColumnNameDB";
		/// <summary>
		/// Table extended property holding the ConflictOption that UpdateChanges passes to the
		/// command builder.
		/// </summary>
		private const string _conflictOption = "@conflictOption";
		/// <summary>
		/// Audit columns: the creator pair is filled on insert only, the modifier pair on every
		/// insert and update, users from the current user name and dates from the server clock.
		/// </summary>
		private const string sColUserCreator = "RECCREATEDBY";
		private const string sColDateCreate = "RECCREATEDON";
		private const string sColUserModify = "RECMODIFIEDBY";
		private const string sColDateModify = "RECMODIFIEDON";
		private const string sExtPropUserModify = "@RECMODIFIEDBY";
		/// <summary>
		/// Error code attached to the exception raised when a statement lacks a required control
		/// column.
		/// </summary>
		private const string sErrorCodeControlColumn = "LibErrorControlColumn01";
		/// <summary>
		/// User name stored when a constructor or PrepareDbServices receives an empty one.
		/// </summary>
		internal const string sSystemUser = "$SYSTEM";
		/// <summary>
		/// Keys of the Exception.Data entries written by AddExceptionInfo.
		/// </summary>
		private const string MSG_EXCEPTION_OPERATION = "Operation";
		private const string MSG_EXCEPTION_SQL = "SQL";
		private const string MSG_EXCEPTION_SQLPARAMS = "SQLParams";
		private const string MSG_EXCEPTION_DATASERVERNAME = "DataServerName";
		private const string MSG_EXCEPTION_TRACEUPDATING = "TraceUpdating";
		private const string MSG_EXCEPTION_DBSSTACK = "DbsStack";

		/// <summary>
		/// Format templates for the report BuildDataSnowden writes when opening fails with a pool
		/// error.
		/// </summary>
		public const string Data1 = "1- Quantidade de solicitações da Stack mais utilizada: {0}";
		public const string Data2 = "2- Quantidade de conexões abertas no momento: ConnectionControlList.Count: {0}";
		public const string Data3 = "3- Quantidade de conexões ativas no momento (Banco/sys.dm_exec_sessions): {0}";
		public const string Data4 = "4- Sessões com status Sleeping: {0}";
		public const string Data5 = "5- ConnectionString: {0}";

		#region IRMSBaseORMAdapter
		/// <summary>
		/// Only the constructors that build their own connection assign this; instances made by
		/// CreateNewDbServices or from another IDbServices leave it null, and then SqlBuilder and
		/// Dialect return null.
		/// </summary>
		private IRMSBaseORMAdapter ORMAdapter { get; set; }
		/// <summary>
		/// Reads the appSettings key ORMAdapter and defaults to Dapper. Enum.Parse is
		/// case-sensitive and throws ArgumentException on an unknown name. EntityFramework is
		/// refused with NotSupportedException, and any other parsed value falls back to the Dapper
		/// adapter.
		/// </summary>
		private IRMSBaseORMAdapter CreateFactoryORMAdapter()
		{
			var adapter = System.Configuration.ConfigurationManager.AppSettings["ORMAdapter"];
			adapter = adapter ?? SOLRITRAOrmAdapterType.Dapper.ToString();
			var adapterType = (SOLRITRAOrmAdapterType)Enum.Parse(typeof(SOLRITRAOrmAdapterType), adapter);

			switch (adapterType)
			{
				case SOLRITRAOrmAdapterType.Dapper:
					return new SOLRITRADapperORMAdapter(this, true);

				case SOLRITRAOrmAdapterType.EntityFramework:
					throw new NotSupportedException();
			}

			// padrão
			return new SOLRITRADapperORMAdapter(this, true);
		}
		public ISqlBuilder SqlBuilder
		{
			get { return ORMAdapter?.SqlBuilder; }
		}

		public ISqlDialect Dialect
		{
			get { return ORMAdapter?.Dialect; }
		}

		/// <summary>
		/// Explicit implementation, so the interface member does not clash with object.GetType.
		/// </summary>
		SOLRITRAOrmAdapterType IRMSBaseORMAdapter.GetType
		{
			get { return ORMAdapter.GetType; }
		}

		/// <summary>
		/// Each ORM method forwards to ORMAdapter and passes any failure through HandledException.
		/// That can wrap the failure with the text of the last update command and turn database
		/// errors into key, foreign-key or generic database exceptions.
		/// </summary>
		public int Count<T>() where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Count<T>();
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public int Count<T>(string sql, IDictionary<string, object> parameters) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Count<T>(sql, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Delete<T>(T entity) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Delete<T>(entity);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Delete<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Delete<T>(entity, classMap);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Delete<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Delete<T>(sql, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public T Get<T>(object id) where T : IRMSORMDataModel
		{
			try
			{
				// The cast to dynamic makes the adapter overload be chosen at run time from the
				// id's actual type instead of object.
				return ORMAdapter.Get<T>((dynamic)id);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public T Get<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Get<T>(sql, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public T GetValue<T>(string sql, IDictionary<string, object> parameters) where T : struct, IConvertible
		{
			try
			{
				return ORMAdapter.GetValue<T>(sql, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetAll<T>(IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetAll<T>(parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetAll<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetAll<T>(sql, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetList<T>(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetList<T>(sql, firstResult, maxResults, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetList<T>(string[] fieldsToShow, string[] fieldsOrder, NameValueCollection filterValues, int firstResult, int maxResults, IDictionary<string, object> queryParameters) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetList<T>(fieldsToShow, fieldsOrder, filterValues, firstResult, maxResults, queryParameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetPage<T>(int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetPage<T>(page, resultsPerPage, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public IEnumerable<T> GetPage<T>(string sql, int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.GetPage<T>(sql, page, resultsPerPage, parameters);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public void Insert<T>(IEnumerable<T> entities) where T : IRMSORMDataModel
		{
			try
			{
				ORMAdapter.Insert<T>(entities);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public void Insert<T>(IEnumerable<T> entities, string sql) where T : IRMSORMDataModel
		{
			try
			{
				ORMAdapter.Insert<T>(entities, sql);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public object Insert<T>(T entity) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Insert<T>(entity);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public object Insert<T>(T entity, string sql) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Insert<T>(entity, sql);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public void Insert<T>(IEnumerable<T> entities, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel
		{
			try
			{
				ORMAdapter.Insert<T>(entities, classMap, insertControlColumns);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public object Insert<T>(T entity, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Insert<T>(entity, classMap, insertControlColumns);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public void Insert<T>(IEnumerable<T> entities, IClassMapper classMap) where T : IRMSORMDataModel
		{
			try
			{
				ORMAdapter.Insert<T>(entities, classMap);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public object Insert<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Insert<T>(entity, classMap);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(T entity, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entity, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(T entity, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entity, sql, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entity, classMap, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entity, classMap, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(IEnumerable<T> entities, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entities, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(IEnumerable<T> entities, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entities, sql, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entities, classMap, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}

		public bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel
		{
			try
			{
				return ORMAdapter.Update<T>(entities, classMap, ignoreAllKeyProperties);
			}
			catch (Exception ex)
			{
				throw HandledException(ex);
			}
		}
		#endregion

		#region SqlId
		/// <summary>
		/// Id-based overloads look up the SQL text with SqlCaching.Instance.GetSQLByID and delegate
		/// to the string overloads. object[] values bind by position, while SOLRITRAParameter[]
		/// values are first matched to the parsed parameter names by PrepareQuery.
		/// </summary>
		public bool QueryFind(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryFind(sqlText, parameters);
		}

		/// <summary>
		/// SOLRITRAParameter overloads turn named values into a positional array before delegating,
		/// so the caller can list values in any order.
		/// </summary>
		public bool QueryFind(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryFind(sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public bool QueryFind(int sqlId)
		{
			// Passing an empty object[] picks the positional overload; BindParameters then
			// requires the SQL to declare no parameters and otherwise throws ApplicationException.
			return QueryFind(sqlId, new object[0]);
		}

		public bool QueryFindUnSec(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryFindUnSec(sqlText, values);
		}

		public bool QueryFindUnSec(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryFindUnSec(sqlText, parameters);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public bool QueryFindUnSec(int sqlId)
		{
			return QueryFindUnSec(sqlId, new object[0]);
		}

		public object QueryValueUnSec(object nullValue, int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryValueUnSec(nullValue, sqlText, parameters);
		}

		public object QueryValueUnSec(object nullValue, int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryValueUnSec(nullValue, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public object QueryValueUnSec(object nullValue, int sqlId)
		{
			return QueryValueUnSec(nullValue, sqlId, new object[0]);
		}

		public object QueryValue(object nullValue, int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryValue(nullValue, sqlText, parameters);
		}

		public object QueryValue(object nullValue, int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryValue(nullValue, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public object QueryValue(object nullValue, int sqlId)
		{
			return QueryValue(nullValue, sqlId, new object[0]);
		}

		public int QueryExec(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryExec(sqlText, parameters);
		}

		public int QueryExec(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryExec(sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public int QueryExec(int sqlId)
		{
			return QueryExec(sqlId, new object[0]);
		}

		public DataTable QuerySelect(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			// The table is named after the id in decimal text, so id 1234 fills a table called
			// "1234".
			string tableName = sqlId.ToString();
			return QuerySelect(tableName, sqlText, parameters);
		}

		public DataTable QuerySelect(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QuerySelect(tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable QuerySelect(int sqlId)
		{
			return QuerySelect(sqlId, new object[0]);
		}

		public DataTable QuerySelectUnSec(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			return QuerySelectUnSec(tableName, sqlText, parameters);
		}

		public DataTable QuerySelectUnSec(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QuerySelectUnSec(tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable QuerySelectUnSec(int sqlId)
		{
			return QuerySelectUnSec(sqlId, new object[0]);
		}

		public DataTable QuerySelectWithKey(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			return QuerySelectWithKey(tableName, sqlText, parameters);
		}

		public DataTable QuerySelectWithKey(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QuerySelectWithKey(tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable QuerySelectWithKey(int sqlId)
		{
			return QuerySelectWithKey(sqlId, new object[0]);
		}

		public DataTable QuerySelectWithKeyUnSec(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			return QuerySelectWithKeyUnSec(tableName, sqlText, parameters);
		}

		public DataTable QuerySelectWithKeyUnSec(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QuerySelectWithKeyUnSec(tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable QuerySelectWithKeyUnSec(int sqlId)
		{
			return QuerySelectWithKeyUnSec(sqlId, new object[0]);
		}

		/// <summary>
		/// filter holds a WHERE condition in its first slot and that condition's values after it;
		/// see GetFilterCondition and GetFilterValues.
		/// </summary>
		public void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords, object[] filter)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			QueryFill(dataSet, tableName, sqlText, startRecord, maxRecords, filter);
		}

		public void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords, SOLRITRAParameter[] filter)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, filter, out sqlText, out values);
			QueryFill(dataSet, tableName, sqlText, startRecord, maxRecords, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public void QueryFill(DataSet dataSet, int sqlId, int startRecord, int maxRecords)
		{
			QueryFill(dataSet, sqlId, startRecord, maxRecords, new object[0]);
		}

		public void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords, SOLRITRAParameter[] filter)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, filter, out sqlText, out values);
			QueryFillUnSec(dataSet, tableName, sqlText, startRecord, maxRecords, values);
		}

		public void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords, object[] filter)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			QueryFillUnSec(dataSet, tableName, sqlText, startRecord, maxRecords, filter);
		}

		public void QueryFillUnSec(DataSet dataSet, int sqlId, int startRecord, int maxRecords)
		{
			QueryFillUnSec(dataSet, sqlId, startRecord, maxRecords, new object[0]);
		}

		public void QueryFillUnSec(DataSet dataSet, int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			QueryFillUnSec(dataSet, tableName, sqlText, parameters);
		}

		public void QueryFillUnSec(DataSet dataSet, int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			QueryFillUnSec(dataSet, tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public void QueryFillUnSec(DataSet dataSet, int sqlId)
		{
			QueryFillUnSec(dataSet, sqlId, new object[0]);
		}

		public void QueryFill(DataSet dataSet, int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			string tableName = sqlId.ToString();
			QueryFill(dataSet, tableName, sqlText, parameters);
		}

		public void QueryFill(DataSet dataSet, int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			string tableName = sqlId.ToString();
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			QueryFill(dataSet, tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public void QueryFill(DataSet dataSet, int sqlId)
		{
			QueryFill(dataSet, sqlId, new object[0]);
		}

		public DbReader QueryReader(int sqlId, params object[] parameters)
		{
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			return QueryReader(sqlText, parameters);
		}

		public DbReader QueryReader(int sqlId, params SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return QueryReader(sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DbReader QueryReader(int sqlId)
		{
			return QueryReader(sqlId, new object[0]);
		}

		public DbCommand CreateCommand(int sqlId, object[] parameters)
		{
			DbCommand command = _factory.CreateCommand();
			string sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			UpdateCommand(command, sqlText, parameters);
			return command;
		}

		public DbCommand CreateCommand(int sqlId, SOLRITRAParameter[] parameters)
		{
			string sqlText;
			object[] values;
			PrepareQuery(sqlId, parameters, out sqlText, out values);
			return CreateCommand(sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DbCommand CreateCommand(int sqlId)
		{
			return CreateCommand(sqlId, new object[0]);
		}

		/// <summary>
		/// Builds the value array in the order the parser finds parameter names in the SQL. For
		/// each name it takes the first SOLRITRAParameter whose Name equals the name, or the name
		/// without its first character, and uses null when none matches. A name that occurs twice
		/// gets the same value twice. Example: parsed names X1 and X2 with parameters {X2=5} give
		/// values [null, 5].
		/// </summary>
		private void PrepareQuery(int sqlId, SOLRITRAParameter[] parameters, out string sqlText, out object[] values)
		{
			sqlText = SqlCaching.Instance.GetSQLByID(sqlId);
			List<string> paramNames = GetParamNames(sqlText);
			values = paramNames
					.Select(name => new { name, parameter = parameters.FirstOrDefault(p => p.Name == name || p.Name == name.Substring(1)) })
					.Select(a => a.parameter == null ? null : a.parameter.Value)
					.ToArray();
		}

		/// <summary>
		/// Same matching as PrepareQuery, but by exact Name only, with no first-character variant.
		/// </summary>
		public DataTable QuerySelect(string tableName, string sqlText, params SOLRITRAParameter[] parameters)
		{
			List<string> paramNames = GetParamNames(sqlText);
			object[] values = paramNames
					.Select(name => new { name, parameter = parameters.FirstOrDefault(p => p.Name == name) })
					.Select(a => a.parameter == null ? null : a.parameter.Value)
					.ToArray();
			return QuerySelect(tableName, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable QuerySelect(string tableName, string sqlText)
		{
			return QuerySelect(tableName, sqlText, new object[0]);
		}

		public object QueryValue(object nullValue, string sqlText, params SOLRITRAParameter[] parameters)
		{
			List<string> paramNames = GetParamNames(sqlText);
			object[] values = paramNames
					.Select(name => new { name, parameter = parameters.FirstOrDefault(p => p.Name == name) })
					.Select(a => a.parameter == null ? null : a.parameter.Value)
					.ToArray();
			return QueryValue(nullValue, sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public object QueryValue(object nullValue, string sqlText)
		{
			return QueryValue(nullValue, sqlText, new object[0]);
		}

		public int QueryExec(string sqlText, params SOLRITRAParameter[] parameters)
		{
			List<string> paramNames = GetParamNames(sqlText);
			object[] values = paramNames
					.Select(name => new { name, parameter = parameters.FirstOrDefault(p => p.Name == name) })
					.Select(a => a.parameter == null ? null : a.parameter.Value)
					.ToArray();
			return QueryExec(sqlText, values);
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public int QueryExec(string sqlText)
		{
			return QueryExec(sqlText, new object[0]);
		}
		#endregion

		public static Devart.Data.Oracle.OracleMonitor DbMonitor = null;

		/// <summary>
		/// Counts opens per StackID, the hash of the stack that created the instance, across all
		/// instances. OpenConnection adds to it, CloseConnection removes the key, and a pool error
		/// reports the key with the highest count.
		/// </summary>
		private static ConcurrentDictionary<string, ConnectionStacks> ConnectionControlList = new ConcurrentDictionary<string, ConnectionStacks>();

		/// <summary>
		/// Created by CreateFactory; commands, parameters, adapters and connections all come from
		/// it, so it must match _connection's provider.
		/// </summary>
		private DbProviderFactory _factory;
		private DbConnection _connection;
		private ProviderType _providerType;
		private DbTransaction _transaction = null;
		private List<DataTable> _pendingAcceptChanges = new List<DataTable>();
		/// <summary>
		/// Nesting depth of OpenConnection; the physical open happens only going from zero to one,
		/// and the close only when CloseConnection brings it back to zero.
		/// </summary>
		private int _openCount = 0;
		/// <summary>
		/// Nesting depth of BeginTransaction; only the outermost Commit commits, while any Rollback
		/// ends the whole transaction.
		/// </summary>
		private int _transactionCount = 0;
		/// <summary>
		/// True when this instance created _connection and so may dispose it; connections borrowed
		/// from another instance or given through SetConnection keep it false.
		/// </summary>
		private bool _connectionCreated = false;
		/// <summary>
		/// Last command run by QueryExec or seen in RowUpdating; HandledException inlines its
		/// parameter values into the error it builds.
		/// </summary>
		private DbCommand lastUpdateCommand = null;
		internal string _userName = string.Empty;
		internal string _dataServerName = string.Empty;
		/// <summary>
		/// Set when BeginTransaction itself had to open the connection, so Commit or Rollback
		/// closes it again.
		/// </summary>
		private bool _transactionOpenedConnection = false;
		/// <summary>
		/// -1 means the timeout has not been read from configuration yet.
		/// </summary>
		private int _timeout = -1;
		/// <summary>
		/// Per-instance copy of the GDATALOG schema that collects log rows until EndLog or AddLog
		/// inserts them.
		/// </summary>
		private DataTable _dataLog = null;
		/// <summary>
		/// Text of the last RowUpdating trace, added to exception data by AddExceptionInfo.
		/// </summary>
		private string traceUpdating = string.Empty;
		/// <summary>
		/// Filled lazily by DatabaseId.
		/// </summary>
		private string _lasyDatabaseId;

		/// <summary>
		/// When true, ParseSQLFields skips the provider schema and CreateColumns adds no columns,
		/// so tables get their columns only from the fill itself.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool SkipSchemaFromProvider { get; set; } = false;
		/// <summary>
		/// The UnSec methods set this to true for one call and restore the previous value in
		/// finally, so nested calls keep the outer setting.
		/// </summary>
		public virtual bool SkipSecurity { get; set; } = false;
		public virtual bool SkipSecurityCollumns { get; set; } = false;
		/// <summary>
		/// When true, InternalSelect and InternalFill skip ParseSQLFields; QueryFind,
		/// QueryFindUnSec and QueryValueWithoutDefault set it for the length of their call.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool SkipParser { get; set; } = false;
		/// <summary>
		/// When false, and the base is not external, FormatSQL uppercases everything outside
		/// single-quoted literals.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool SkipUpperCase { get; set; } = false;
		/// <summary>
		/// Passed to extended security's ValidateTable when saving changes.
		/// </summary>
		public virtual bool TrowSecurityException { get; set; } = true;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool AllowGlobalRecordsInSecurity { get; set; } = false;
		/// <summary>
		/// Sends logs to the principal's database through LogExternalBase and turns off uppercasing
		/// in FormatSQL.
		/// </summary>
		public virtual bool IsExternalBase { get; set; } = false;

		/// <summary>
		/// Order matters: AddControlColumns appends missing columns to INSERT and UPDATE text in
		/// the order of controlColumns.
		/// </summary>
		private string[] controlUserColumns = { sColUserCreator, sColUserModify };
		private string[] controlColumns = { sColUserCreator, sColDateCreate, sColUserModify, sColDateModify };

		/// <summary>
		/// Time zone per connection string, kept for 59 minutes.
		/// </summary>
		private static IRMSCacheService dataBaseTimeZoneCache = CacheService.CreateTimedCache(typeof(TimeZoneInfo), "DataBaseTimeZoneCache", TimeSpan.FromMinutes(59));
		/// <summary>
		/// Per connection string: the local time the server clock was read, and local time minus
		/// server time; ServerNowUTC and ServerTimeStamp reuse it for ten minutes.
		/// </summary>
		private static ConcurrentDictionary<string, KeyValuePair<DateTime, TimeSpan>> UTCTimeDifference = new ConcurrentDictionary<string, KeyValuePair<DateTime, TimeSpan>>();
		private static ConcurrentDictionary<string, KeyValuePair<DateTime, TimeSpan>> TimeDifference = new ConcurrentDictionary<string, KeyValuePair<DateTime, TimeSpan>>();

		/// <summary>
		/// Server date with the time cut off, taken from the cached server timestamp.
		/// </summary>
		public virtual DateTime ServerDate()
		{
			DateTime ServerTimeStamp = this.ServerTimeStamp();
			return new DateTime(ServerTimeStamp.Year, ServerTimeStamp.Month, ServerTimeStamp.Day);
		}

		public virtual TimeSpan ServerTime()
		{
			return this.ServerNow().TimeOfDay;
		}

		/// <summary>
		/// Example: a server timestamp of 10:15:30.750 gives 10:15:30.000.
		/// </summary>
		public virtual DateTime ServerNow()
		{
			DateTime ServerTimeStamp = this.ServerTimeStamp();
			DateTime ServerTimeStampNoMilliseconds = ServerTimeStamp.AddMilliseconds(-ServerTimeStamp.Millisecond);
			return ServerTimeStampNoMilliseconds;
		}

		/// <summary>
		/// Within ten minutes of the last reading, the server UTC time is estimated from the local
		/// clock and the stored difference. Read at local 10:00 as server 13:00, the difference is
		/// -3 hours, so at local 10:05 it returns 13:05. Otherwise the database is queried, or the
		/// local UTC clock is used when the dialect has no query or no row comes back.
		/// </summary>
		public virtual DateTime ServerNowUTC()
		{
			string cacheKey = Connection.ConnectionString;
			KeyValuePair<DateTime, TimeSpan> HashedTimeDiff;
			bool isHashed = false;
			if (UTCTimeDifference.TryGetValue(cacheKey, out HashedTimeDiff))
			{
				isHashed = true;
				if ((DateTime.Now - HashedTimeDiff.Key).TotalMinutes < 10)
					return (DateTime.Now - HashedTimeDiff.Value);
			}

			DateTime serverTimeStamp = DateTime.UtcNow;
			string queryUtc = GetQueyUTCDateTime();
			if (!string.IsNullOrWhiteSpace(queryUtc))
			{
				ExecuteReader(queryUtc, (reader) =>
					{
						serverTimeStamp = reader.Read() ? reader.GetDateTime(0) : DateTime.UtcNow;
					});
			}
			var HashedValue = new KeyValuePair<DateTime, TimeSpan>(DateTime.Now, DateTime.Now - serverTimeStamp);
			// TryUpdate replaces the entry only if it still holds the value read above, so a
			// concurrent refresh by another thread is kept.
			if (!isHashed)
				UTCTimeDifference.TryAdd(cacheKey, HashedValue);
			else
				UTCTimeDifference.TryUpdate(cacheKey, HashedValue, HashedTimeDiff);
			return serverTimeStamp;
		}

		/// <summary>
		/// Builds a custom zone from the whole-hour offset the database returns and caches it by
		/// connection string; with no query for the dialect the offset is zero. Any exception gives
		/// TimeZoneInfo.Local, which is not cached.
		/// </summary>
		public virtual TimeZoneInfo ServerTimeZone()
		{
			TimeZoneInfo result = null;

			try
			{
				var cacheKey = Connection.ConnectionString;

				if (dataBaseTimeZoneCache.Contains<TimeZoneInfo>(cacheKey))
				{
					result = dataBaseTimeZoneCache.Get<TimeZoneInfo>(cacheKey);
				}
				else
				{
					int timeZone = 0;
					string queryTimeZone = GetQueryTimeZone();
					if (!string.IsNullOrWhiteSpace(queryTimeZone))
						ExecuteReader(queryTimeZone, (reader) =>
												{
													timeZone = reader.Read() ? reader.GetInt32(0) : 0;
												});

					var offSet = new TimeSpan(timeZone, 0, 0);
					var timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone("dbTimeZone", offSet, "dbTimeZone", "dbTimeZone");
					dataBaseTimeZoneCache.Put(cacheKey, timeZoneInfo);
					result = timeZoneInfo;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Não foi possível resolver o timezone: " + ex.ToString());
				result = TimeZoneInfo.Local;
			}
			return result;
		}

		/// <summary>
		/// Same caching scheme as ServerNowUTC, using the server's local clock and the
		/// TimeDifference dictionary.
		/// </summary>
		public virtual DateTime ServerTimeStamp()
		{
			string cacheKey = Connection.ConnectionString;
			KeyValuePair<DateTime, TimeSpan> HashedTimeDiff;
			bool isHashed = false;
			if (TimeDifference.TryGetValue(cacheKey, out HashedTimeDiff))
			{
				isHashed = true;
				if ((DateTime.Now - HashedTimeDiff.Key).TotalMinutes < 10)
					return (DateTime.Now - HashedTimeDiff.Value);
			}
			DateTime serverTimeStamp = DateTime.Now;
			string queryDate = GetQueyDateTime();
			if (!string.IsNullOrWhiteSpace(queryDate.ToString()))
			{
				ExecuteReader(queryDate, (reader) =>
					{
						serverTimeStamp = reader.Read() ? reader.GetDateTime(0) : DateTime.Now;
					});
			}
			var HashedValue = new KeyValuePair<DateTime, TimeSpan>(DateTime.Now, DateTime.Now - serverTimeStamp);
			if (!isHashed)
				TimeDifference.TryAdd(cacheKey, HashedValue);
			else
				TimeDifference.TryUpdate(cacheKey, HashedValue, HashedTimeDiff);
			return serverTimeStamp;
		}

		/// <summary>
		/// The command runs on this instance's connection inside its current transaction;
		/// RecoverConnection makes the connection usable before the reader runs.
		/// </summary>
		private void ExecuteReader(string query, Action<IDataReader> run)
		{
			using (DbConnection connection = _factory.CreateConnection())
			{
				connection.ConnectionString = this._connection.ConnectionString;

				using (DbCommand command = _factory.CreateCommand())
				{
					command.Connection = this._connection;
					command.Transaction = this._transaction;
					command.CommandText = query;
					RecoverConnection();
					using (DbDataReader dataReader = command.ExecuteReader())
					{
						run(dataReader);
					}
				}
			}
		}

		/// <summary>
		/// An empty result tells the callers to use the local clock instead.
		/// </summary>
		private string GetQueyDateTime()
		{
			if (IsSqlServer)
				return "SELECT GETDATE()";
			else if (IsOracle)
				return "SELECT SYSDATE FROM DUAL";
			else if (IsDB2)
				return "SELECT CURRENT TIMESTAMP FROM sysibm.sysdummy1";
			else if (IsMySql)
				return "SELECT NOW()";
			else
				return string.Empty;
		}

		private string GetQueyUTCDateTime()
		{
			if (IsSqlServer)
				return "SELECT GETUTCDATE()";
			else if (IsOracle)
				return "SELECT SYS_EXTRACT_UTC(SYSTIMESTAMP) FROM DUAL";
			else if (IsDB2)
				return "SELECT CURRENT TIMESTAMP - CURRENT TIMEZONE FROM sysibm.sysdummy1";
			else if (IsMySql)
				return "SELECT UTC_TIMESTAMP()";
			else
				return string.Empty;
		}

		/// <summary>
		/// DB2 has no entry here, so its time zone offset is zero.
		/// </summary>
		private string GetQueryTimeZone()
		{
			if (IsSqlServer)
				return "SELECT DATEDIFF(HOUR,GETUTCDATE(),GETDATE())";
			else if (IsOracle)
				return "SELECT EXTRACT(TIMEZONE_HOUR FROM SYSTIMESTAMP) FROM DUAL";
			else if (IsMySql)
				return "SELECT TIMESTAMPDIFF(HOUR, UTC_TIMESTAMP(), NOW())";
			else
				return string.Empty;
		}

		public virtual void SetTable(DataTable table, string displayLabel, string displayFields)
		{
			table.ExtendedProperties["Caption"] = displayLabel;
			table.ExtendedProperties["Id"] = displayFields;
		}

		/// <summary>
		/// table.Columns[columnName] returns null for an unknown name, so such a call fails with
		/// NullReferenceException; a required column gets AllowDBNull false.
		/// </summary>
		public virtual void SetColumn(DataTable table, string columnName, string displayLabel, int displayWidth, bool required, object defaultValue)
		{
			DataColumn column;

			column = table.Columns[columnName];
			column.Caption = displayLabel;
			column.MaxLength = displayWidth;
			column.AllowDBNull = !required;
			column.DefaultValue = defaultValue;
		}

		/// <summary>
		/// Names are separated by semicolons, so "CODIGO;NOME" gives two columns; a name missing
		/// from the table leaves a null slot.
		/// </summary>
		private DataColumn[] GetDataColumns(DataSet dataSet, string tableName, string columnNames)
		{
			string[] fieldNames = columnNames.Split(';');
			DataColumn[] columns = new DataColumn[fieldNames.Length];
			for (int i = 0; i < fieldNames.Length; i++)
				columns[i] = dataSet.Tables[tableName].Columns[fieldNames[i]];
			return columns;
		}

		/// <summary>
		/// Replaces every occurrence of clause, ignoring case. The next search starts after the
		/// inserted value, so a value that itself ends with the clause, as in
		/// InsertFilterCondition, is not replaced again.
		/// </summary>
		private static string ReplaceClause(string sqlText, string clause, string value)
		{
			int i;
			for (
					i = sqlText.IndexOf(clause, StringComparison.OrdinalIgnoreCase);
					i >= 0;
					i = sqlText.IndexOf(clause, i + value.Length, StringComparison.OrdinalIgnoreCase)
				)
			{
				sqlText = sqlText.Remove(i, clause.Length);
				sqlText = sqlText.Insert(i, value);
			}
			return sqlText;
		}

		public static string InsertFilterCondition(string sqlText, string condition)
		{
			const string MARCADOR_WHERE = "/*WHERE*/";
			const string MARCADOR_AND = "/*AND*/";
			const string MARCADOR_OR = "/*OR*/";
			if (!string.IsNullOrEmpty(condition))
			{
				if (sqlText.IndexOf(MARCADOR_WHERE, StringComparison.OrdinalIgnoreCase) >= 0)
					sqlText = ReplaceClause(sqlText, MARCADOR_WHERE, String.Format("WHERE ({0}) {1}", condition, MARCADOR_AND));
				else if (sqlText.IndexOf(MARCADOR_AND, StringComparison.OrdinalIgnoreCase) >= 0)
					sqlText = ReplaceClause(sqlText, MARCADOR_AND, String.Format("AND ({0}) {1}", condition, MARCADOR_AND));
				else if (sqlText.IndexOf(MARCADOR_OR, StringComparison.OrdinalIgnoreCase) >= 0)
					sqlText = ReplaceClause(sqlText, MARCADOR_OR, String.Format("OR ({0}) {1}", condition, MARCADOR_OR));
				else
					sqlText = sqlText + " " + String.Format("WHERE ({0}) {1}", condition, MARCADOR_AND);
			}
			return sqlText;
		}

		/// <summary>
		/// Returns null for a missing or empty filter and for a first element that is not a string.
		/// </summary>
		public static string GetFilterCondition(object[] filter)
		{
			if (filter == null || filter.Length == 0)
				return null;
			else
				return filter[0] as string;
		}

		/// <summary>
		/// A filter of one element yields an empty array, so the SQL must have no parameters; a
		/// null or empty filter yields null, which makes BindParameters bind DBNull to every
		/// parameter.
		/// </summary>
		public static object[] GetFilterValues(object[] filter)
		{
			if (filter == null || filter.Length == 0)
				return null;
			else
			{
				object[] values = new object[filter.Length - 1];
				for (int i = 0; i < values.Length; i++)
					values[i] = filter[i + 1];
				return values;
			}
		}

		/// <summary>
		/// Fills column origin metadata in two passes. The provider schema of the SQL, or of the
		/// table's schema SQL, sets Origin as TABLE.COLUMN plus the list of base tables. Then
		/// SOLRITRASchemaExtractor fills the origins the first pass left unresolved, marks
		/// function-generated columns and adds filter tokens. DB2 and SkipSchemaFromProvider skip
		/// the first pass.
		/// </summary>
		public virtual void ParseSQLFields(DataTable table, string SQL)
		{
			SOLRITRASchemaSet schema;
			List<string> parsedTables = new List<string>();

			var sqlToParse = SQL;
			if (table.ExtendedProperties.ContainsKey(_schemaSql))
				sqlToParse = (string)table.ExtendedProperties[_schemaSql];

			schema = null;
			if (!SkipSchemaFromProvider && !IsDB2)
				schema = this.GetSchema(sqlToParse);

			if (schema != null)
			{
				foreach (DataColumn c in table.Columns)
				{
					foreach (SOLRITRASchemaItem si in schema)
					{
						string colName = si.ColumnNameDB;
						// Column names compare case-insensitively, and the first matching schema
						// item wins.
						if (String.Compare(colName, c.ColumnName, true) == 0)
						{
							var originName = si.BaseTableName;
							var columnName = si.BaseColumnName;
							// With a base table Origin is TABLE.COLUMN; without one it is only the
							// base column name.
							if (!string.IsNullOrEmpty(originName))
							{
								DataProps.SetProps(c, ColProps.Origin, originName + "." + columnName, ColProps.OriginName, originName, ColProps.OriginalColumnName, columnName);
							}
							else
								DataProps.SetProps(c, ColProps.Origin, columnName);

							if (!string.IsNullOrEmpty(originName) && !parsedTables.Contains(originName))
								parsedTables.Add(originName);

							break;
						}
					}
				}
				if (parsedTables.Count > 0)
					DataProps.SetProps(table, TabProps.BaseTableNames, parsedTables.ToArray());
			}

			IReadOnlyDictionary<string, SOLRITRASchemaExtractorItem> solritraSQL;
			try
			{
				// If parsing fails, the error is logged and the method returns, keeping what the
				// provider pass set.
				solritraSQL = SOLRITRASchemaExtractor.GetSQLSchema(this, sqlToParse);
			}
			catch (Exception ex)
			{
				SOLRITRASnowden.Write("SOLRITRASchemaExtractor error: " + ex.Message, "SQL:" + sqlToParse + " | Exception:" + ex.StackTrace);
				return;
			}

			foreach (DataColumn dataColumn in table.Columns)
			{
				SOLRITRASchemaExtractorItem item;
				// The extractor keys are uppercase, so the column name is uppercased for the
				// lookup.
				solritraSQL.TryGetValue(dataColumn.ColumnName.ToUpper(), out item);

				if (item != null)
				{
					// Define origin, se necessário
					if (Convert.ToString(DataProps.GetProps(dataColumn, ColProps.Origin)) == dataColumn.ColumnName)
					{
						try
						{
							// Reached only for columns whose Origin is still just their own name;
							// the origin splits at its first dot, so "T.COL" gives table "T" and
							// column "COL".
							string origin = item.Origin;
							if (!string.IsNullOrEmpty(origin) && origin.Contains('.'))
							{
								int points = origin.IndexOf('.');
								string table2 = origin.Substring(0, points);
								string col = origin.Substring(points + 1);
								DataProps.SetProps(dataColumn, ColProps.Origin, origin, ColProps.OriginName, table2, ColProps.OriginalColumnName, col);
							}
							if (item.IsGeneratedByFunction)
								DataProps.SetProps(dataColumn, ColProps.GeneratedByFunction, true);
						}
						catch
						{
						}
					}

					// Adiciona FilterToken, se houver
					if (!string.IsNullOrEmpty(item.TokenForFilter))
						DataProps.SetProps(dataColumn, ColProps.TokenForFilter, item.TokenForFilter);
				}
			}
		}

        /// <summary>
        /// Makes ColumnNameDB unique: the first occurrence keeps its name and later ones get the
        /// running count appended, so three columns named CODIGO become CODIGO, CODIGO1 and
        /// CODIGO2. The schema table's columns are read-only, so the flag is lifted here and
        /// restored in finally.
        /// </summary>
        private void FixColumnNames(DataTable schema)
        {
            schema.Columns[_columnNameDb].ReadOnly = false;
            try
            {
                Dictionary<string, int> nameCount = new Dictionary<string, int>();
                foreach (DataRow row in schema.Rows)
                {
                    string name = Convert.ToString(row[_columnNameDb]);
                    if (!nameCount.ContainsKey(name))
                        nameCount.Add(name, 1);
                    else
                        row[_columnNameDb] = string.Format("{0}{1}", name, nameCount[name]++);
                }
            }
            finally
            {
                schema.Columns[_columnNameDb].ReadOnly = true;
            }
        }

        #region  DataLog
		/// <summary>
		/// Schema of GDATALOG, shared by all instances and loaded once; each instance works on its
		/// own copy.
		/// </summary>
		private static DataTable _dataLogSchema = null;
		private static object _dataLogLocker = new object();

		private void CreateLogRow(string sqlText, ref DataTable dataLog, string message, DateTime startDate, string className)
		{
			DataRow dataLogRow = dataLog.NewRow();
			dataLogRow["NOMECLASSE"] = className;
			dataLogRow["DATAINICIO"] = startDate;
			dataLogRow["SQLTEXT"] = sqlText;
			dataLogRow["MESSAGE"] = message;
			dataLog.Rows.Add(dataLogRow);
		}

		/// <summary>
		/// Returns null when the bad-syntax log is off. The checks run only while this instance has
		/// no log table yet: a SQL Server select without NOLOCK (unless it mentions GAUTOINC) and
		/// any SELECT * each add a warning row.
		/// </summary>
		private DataTable StartLog(DateTime startDate, string sqlText, Operation operation)
		{
			if (!IsBadSyntaxLogEnabled)
				return null;

			IDbServices db;
			string className;
			LogExternalBase(out db, out className);
			if (_dataLog == null)
			{
				PreencheDataLogTable(db);

				if (db.IsSqlServer && sqlText.IndexOf("NOLOCK", StringComparison.InvariantCultureIgnoreCase) < 0 &&
						operation == Operation.QuerySelect && sqlText.IndexOf("GAUTOINC", StringComparison.InvariantCultureIgnoreCase) < 0)
					CreateLogRow(sqlText, ref _dataLog, Resources.SLibMsgSentencaSemNolock, startDate, className);

				if (sqlText.IndexOf("SELECT*", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
						sqlText.IndexOf("SELECT *", StringComparison.InvariantCultureIgnoreCase) >= 0)
					CreateLogRow(sqlText, ref _dataLog, Resources.SLibMsgSentencaSelectAll, startDate, className);
			}
			return _dataLog;
		}
		/// <summary>
		/// Loads the empty GDATALOG schema through InternalSelect on the logging database, whose
		/// WHERE 0=1 returns columns and no rows, then gives this instance its own copy.
		/// </summary>
		private void PreencheDataLogTable(IDbServices dbs)
		{
			if (_dataLogSchema == null)
			{
				lock (_dataLogLocker)
				{
					var dbServ = dbs as DbServices;
					_dataLogSchema = dbServ == null
							? null
							: dbServ.InternalSelect("GDATALOG", @"SELECT  NOMECLASSE,
			              DATAINICIO,
			              DATAFIM,
			              SQLTEXT,
			              MESSAGE,
                    ROWSAFFECTED,
                    COLUMNNUMBER

            FROM    GDATALOG (NOLOCK)

            WHERE   0=1", false);
				}
			}

			_dataLog = _dataLogSchema.Copy();
		}

		/// <summary>
		/// A statement running longer than QueryWaitTimeToLog seconds is reported even when the
		/// table log is off. With the log on, every pending row gets the end date, row count and
		/// column count. The rows are inserted with logOperation false, so the insert does not log
		/// itself.
		/// </summary>
		private void EndLog(string sqlText, ref DataTable dataLog, DateTime startDate, DateTime endDate, int rowsAffected,
				int columnNumber)
		{
			var longexec = startDate.AddSeconds(QueryWaitTimeToLog) < endDate;
			if (longexec)
				SOLRITRASnowden.Write("Execução muito lenta da query abaixo:" + Environment.NewLine + " Query: " + sqlText);

			if (!IsBadSyntaxLogEnabled)
				return;

			IDbServices db;
			string className;
			LogExternalBase(out db, out className);

			if (longexec && IsBadSyntaxLogEnabled)
			{
				CreateLogRow(sqlText, ref dataLog, string.Format(Resources.SLibMsgSentencaTempoExcedido, QueryWaitTimeToLog),
						startDate, className);
			}

			if (dataLog != null && dataLog.Rows.Count > 0)
			{
				foreach (DataRow dataLogRow in dataLog.Rows)
				{
					dataLogRow["DATAFIM"] = endDate;
					dataLogRow["ROWSAFFECTED"] = rowsAffected;
					dataLogRow["COLUMNNUMBER"] = columnNumber;
				}
				db.QueryUpdate(dataLog, UpdateMode.Insert, false);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void AddLog(string sqlText, string description)
		{
			if (!IsBadSyntaxLogEnabled)
				return;

			IDbServices db;
			string className;

			LogExternalBase(out db, out className);

			if (_dataLog == null)
				PreencheDataLogTable(db);
			CreateLogRow(sqlText, ref _dataLog, description, DateTime.Now, className);
			foreach (DataRow dataLogRow in _dataLog.Rows)
			{
				dataLogRow["DATAFIM"] = DateTime.Now;
			}
			db.QueryUpdate(_dataLog, UpdateMode.Insert);
		}

		/// <summary>
		/// For an external base, rows name the source as DataSource\Database and are written
		/// through a new DbServices built from the current principal's driver and connection
		/// string.
		/// </summary>
		private void LogExternalBase(out IDbServices dbs, out string className)
		{
			dbs = this;
			className = _dataServerName;
			if (IsExternalBase)
			{
				className = dbs.Connection.DataSource + "\\" + dbs.Connection.Database;

				dbs = SOLRITRAFluentFactory.Current.DbServices(SOLRITRAContextManager.Principal.DriverType, SOLRITRAContextManager.Principal.ConnectionString);
			}
		}
		#endregion

		private static bool IsBadSyntaxLogEnabled
		{
			get
			{
				return SOLRITRABroker.Params.BadSyntaxLogEnabled;
			}
		}

		private static int? _waitToLogQuery;
		/// <summary>
		/// Read from configuration once per process; zero or a negative value gives 30 seconds.
		/// </summary>
		private static int QueryWaitTimeToLog
		{
			get
			{
				if (!_waitToLogQuery.HasValue)
					_waitToLogQuery = ConfigOptions.Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.QueryWaitTimeToLog);

				return _waitToLogQuery.Value > 0 ? _waitToLogQuery.Value : 30;
			}
		}

        /// <summary>
        /// Read from configuration on every access.
        /// </summary>
        public static bool UseDevart
        {
            get
            {
                return ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UseDevart);
            }
        }

        public static bool UseDevartDirect
        {
            get
            {
                return ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UseDevartDirect);
            }
        }

		public enum SOLRITRAOracleLanguageEnum
		{
			ptBR = 0,
			enUS = 1,
		}

		/// <summary>
		/// Flag values combine: Insert|Update is 5 and All is 7. UpdateTable runs the delete,
		/// update and insert passes whose bits are set, and Dummy runs none.
		/// </summary>
		[Flags]
		public enum UpdateMode
		{
			Dummy = 0,
			Insert = 1,
			Delete = 2,
			Update = 4,
			InsertUpdate = 5,
			All = 7,
			// Sinônimos: o QueryUpdate aplica as alterações conforme o estado das linhas (Added/Modified/Deleted)
			smModified = Update,
			UpdateIfDiffer = Update,
			InsertOrUpdate = InsertUpdate,
			Auto = All,
		}

		private static SOLRITRAOracleLanguageEnum? _oracleLanguage = null;
		/// <summary>
		/// Read once per process; "PT-BR" and "EN-US" match without regard to case, and anything
		/// else, including a missing value, gives ptBR.
		/// </summary>
		public static SOLRITRAOracleLanguageEnum OracleLanguage
		{
			get
			{
				if (!_oracleLanguage.HasValue)
				{
					string asText = ConfigOptions.Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.OracleLanguage)
							?.ToUpper();
					switch (asText)
					{
						case "PT-BR":
							_oracleLanguage = SOLRITRAOracleLanguageEnum.ptBR;
							break;
						case "EN-US":
							_oracleLanguage = SOLRITRAOracleLanguageEnum.enUS;
							break;
						default:
							_oracleLanguage = SOLRITRAOracleLanguageEnum.ptBR;
							break;
					}
				}

				return _oracleLanguage.Value;
			}
		}

		private static IRMSCacheService DbSchemaCache = null; // Only for Oracle
		private static bool? _useDbSchemaCache = null;
		/// <summary>
		/// Read once per process; GetSchema also requires Oracle before using the cache.
		/// </summary>
		private static bool UseDbSchemaCache
		{
			get
			{
				if (!_useDbSchemaCache.HasValue)
					_useDbSchemaCache = ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UseDbSchemaCache);

				return _useDbSchemaCache.Value;
			}
		}

		private static string _appIntentReadOnly = "ApplicationIntent=ReadOnly;";

		/// <summary>
		/// Skips the three innermost frames and hashes the rest with MD5, so instances created from
		/// the same call path share a StackID in ConnectionControlList; on any failure both values
		/// are empty.
		/// </summary>
		private void PreencheStackTrace()
		{
			try
			{
				string stack = new StackTrace(3, false).ToString();
				StackID = SOLRITRACriptografia.GetMd5Hash(stack);
				Stack = stack;
			}
			catch
			{
				Stack = StackID = string.Empty;
			}
		}

		/// <summary>
		/// Wraps the instance in a logging proxy only when a server log configuration exists.
		/// </summary>
		private static IDbServices CreateInterceptor(IDbServices dbs)
		{
			return SOLRITRALogConfig.ServerConfigurationExists
					? SOLRITRAInterceptorTypedFactory.CreateInterfaceProxy<IDbServices>(dbs, new DbServicesInterceptor())
					: dbs;
		}

		public DbServices()
		{
			PreencheStackTrace();
		}
        
		private DbServices(String userName)
			: this()
		{
			if (String.IsNullOrEmpty(userName))
				_userName = DbServices.sSystemUser;
			else
				_userName = userName;
		}

		/// <summary>
		/// Builds its own connection. For SqlClient the connect timeout is set and read-only intent
		/// may be added, for OracleClient the Devart options are applied, and configured extensions
		/// are appended before the string is assigned. CreateFactory must run before
		/// ConfigNumberMappingForOracle, which checks the provider type and casts the new
		/// connection.
		/// </summary>
		internal DbServices(ProviderType providerType, string connectionString, bool applicationIntentReadOnly)
			: this(String.Empty)
		{
			if (providerType == ProviderType.SqlClient)
			{
				connectionString = AppendSqlTimeout(connectionString);

				if (applicationIntentReadOnly)
					connectionString = SetApplicationIntentReadOnly(connectionString);
			}
			
			_factory = CreateFactory(providerType);
			_connection = _factory.CreateConnection();
			ConfigNumberMappingForOracle();
			if (String.IsNullOrEmpty(connectionString) && providerType == ProviderType.SqlClient)
			{
				connectionString += ";Min Pool Size=100;Max Pool Size=500;";
			}
			else if (providerType == ProviderType.OracleClient)
			{
				connectionString = AppendDevartConnectionStringAndLanguage(connectionString);
			}

			connectionString = AppendConnStrExtensions(connectionString);

			_connection.ConnectionString = connectionString;

			ORMAdapter = CreateFactoryORMAdapter();
			_connectionCreated = true;
		}

		internal DbServices(string driverName, string connectionString)
			: this(driverName, connectionString, null, null, false)
		{
		}

		/// <summary>
		/// Returns a new instance on the same connection and transaction as dbs, marked as not
		/// owning the connection; Oracle gets a DbServicesWithFinalizer instead. Providers other
		/// than SqlClient, OracleClient, OleDb and MySQL throw ApplicationException. The result is
		/// wrapped by CreateInterceptor and has no ORM adapter.
		/// </summary>
		public virtual IDbServices CreateNewDbServices(IDbServices dbs)
		{
			DbServices result = new DbServices();
            
			if (dbs.ProviderType == ProviderType.OracleClient)
				result = new DbServicesWithFinalizer(dbs);

			switch (dbs.ProviderType)
			{
				case ProviderType.SqlClient:
					result._factory = result.CreateFactory(ProviderType.SqlClient);
					break;
				case ProviderType.OracleClient:
					result._factory = result.CreateFactory(ProviderType.OracleClient);
					break;
				case ProviderType.OleDb:
					result._factory = result.CreateFactory(ProviderType.OleDb);
					break;
				case ProviderType.MysqlClient:
					result._factory = result.CreateFactory(ProviderType.MysqlClient);
					break;
				default:
					throw new ApplicationException(Resources.SLibValidErroCriarDbServices);
			}
			result._connection = dbs.Connection;
			result._transaction = dbs.Transaction;
			result._connectionCreated = false;
			result._userName = dbs.UserName;
			result.PreencheStackTrace();

			return CreateInterceptor(result);
		}

		/// <summary>
		/// Same sharing as CreateNewDbServices, without the proxy; the stack trace is filled here
		/// so the copy gets a StackID.
		/// </summary>
		internal DbServices(IDbServices dbs)
		{
			switch (dbs.ProviderType)
			{
				case ProviderType.SqlClient:
					_factory = CreateFactory(ProviderType.SqlClient);
					break;
				case ProviderType.OracleClient:
					_factory = CreateFactory(ProviderType.OracleClient);
					break;
				case ProviderType.OleDb:
					_factory = CreateFactory(ProviderType.OleDb);
					break;
				case ProviderType.MysqlClient:
					_factory = CreateFactory(ProviderType.MysqlClient);
					break;
				default:
					throw new ApplicationException(Resources.SLibValidErroCriarDbServices);
			}
			_connection = dbs.Connection;
			_transaction = dbs.Transaction;
			_connectionCreated = false;
			_userName = dbs.UserName;
			PreencheStackTrace();
		}

		internal DbServices(string driverName, string connectionString, string dataServerName, string userName,
				bool applicationIntentReadOnly = false) : this()
		{
			PrepareDbServices(driverName, connectionString, dataServerName, userName, applicationIntentReadOnly);
		}

		/// <summary>
		/// Chooses the factory from the driver name, compared without case; unknown names use
		/// OleDb. Extensions are appended before the connection exists and Oracle number mappings
		/// right after it is created. SetDefaultIsolationLevel may already query the database, so
		/// the connection string is assigned first.
		/// </summary>
		public void PrepareDbServices(string driverName, string connectionString, string dataServerName, string userName, bool applicationIntentReadOnly = false)
		{
			if (String.IsNullOrEmpty(userName))
				_userName = DbServices.sSystemUser;
			else
				_userName = userName;

			if (String.Compare(driverName, "GARMEREL.Lib.Data.SqlDriver", true) == 0)
			{
				_factory = CreateFactory(ProviderType.SqlClient);

				connectionString = AppendSqlTimeout(connectionString);

				if (applicationIntentReadOnly)
					connectionString = SetApplicationIntentReadOnly(connectionString);
			}
			else if (String.Compare(driverName, "GARMEREL.Lib.Data.OracleDriver", true) == 0)
			{
				_factory = CreateFactory(ProviderType.OracleClient);
				connectionString = AppendDevartConnectionStringAndLanguage(connectionString);
			}
			else if (String.Compare(driverName, "GARMEREL.Lib.Data.DB2Driver", true) == 0)
			{
				_factory = CreateFactory(ProviderType.DB2);
			}
			else if (String.Compare(driverName, "GARMEREL.Lib.Data.OracleDataAccessDriver", true) == 0)
			{
				_factory = CreateFactory(ProviderType.OracleDataAccess);
			}
			else if (String.Compare(driverName, "MySql.Data.MySqlClient", true) == 0)
			{
				_factory = CreateFactory(ProviderType.MysqlClient);
			}
			else
			{
				_factory = CreateFactory(ProviderType.OleDb);
			}
			connectionString = AppendConnStrExtensions(connectionString);
			_connection = _factory.CreateConnection();
			ConfigNumberMappingForOracle();
			_connection.ConnectionString = connectionString;

			_connectionCreated = true;
			_dataServerName = dataServerName;
			SetDefaultIsolationLevel();
			ORMAdapter = CreateFactoryORMAdapter();
        }

		/// <summary>
		/// Each key=value part of the extensions replaces a key of the same name. Example: for
		/// "Server=a;Pooling=true" with "Pooling=false", RemoveParamIfExists cuts "Pooling=true"
		/// and leaves "Server=a;". The part is then appended, giving "Server=a;Pooling=false".
		/// </summary>
		private string AddConnStrExtensions(string connectionString, string connStrExtensions)
		{
			var extId = new[] { ';' };
			string[] exts = connStrExtensions.Split(extId);
			string conn = connectionString;

			for (int i = 0; i < exts.Length; ++i)
			{
				string ext = exts[i];
				if (!string.IsNullOrWhiteSpace(ext))
				{
					conn = RemoveParamIfExists(ext, conn);
					if (!conn.EndsWith(";"))
					{
						conn += ";";
					}
					conn += ext;
				}
			}

			return conn;
		}

		/// <summary>
		/// Takes the key before '=', lowercases it, and removes its first case-insensitive
		/// occurrence up to and including the next semicolon, or to the end of the string.
		/// </summary>
		private string RemoveParamIfExists(string ext, string connstr)
		{
			ext = ext.Replace(';', ' ');

			if (ext.Contains("="))
			{
				ext = ext.Remove(ext.IndexOf("="), ext.Length - ext.IndexOf("="));
			}

			ext = ext.Trim().ToLower();
			string loweredConnstr = connstr.ToLower();

			string newconnstr = connstr;
			int idx = loweredConnstr.IndexOf(ext);
			if (idx >= 0)
			{

				int endIdx = loweredConnstr.IndexOf(';', idx);
				if (endIdx < 0)
				{
					endIdx = loweredConnstr.Length - 1;
				}

				newconnstr = connstr.Remove(idx, (endIdx - idx + 1));
			}

			return newconnstr;
		}

		/// <summary>
		/// Sets the connect timeout from appSettings ConnectionTimeOut, 30 seconds by default;
		/// SqlConnectionStringBuilder rewrites the string in its own key form and throws on keys it
		/// does not know.
		/// </summary>
		private string AppendSqlTimeout(string connectionString)
		{
			SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
			sqlBuilder.ConnectionString = connectionString;
			var config = System.Configuration.ConfigurationManager.AppSettings;
			int timeout = SOLRITRAConvert.ToInt32(config["ConnectionTimeOut"], 30);
			sqlBuilder.ConnectTimeout = timeout;
			return sqlBuilder.ToString();
		}

		/// <summary>
		/// With Devart on Oracle, rebuilds the string in MSDAORA form. In direct mode Data Source
		/// is server/service or server:port/service, otherwise the server name alone. Other cases
		/// return the string unchanged.
		/// </summary>
		public virtual string NormalizeConnString(string connString)
        {
			string result;
			if (UseDevart && this.IsOracle)
			{
				OracleConnectionStringBuilder connectionStringBuilder = new OracleConnectionStringBuilder();
				connectionStringBuilder.ConnectionString = connString;
				if (DbServices.UseDevartDirect)
				{
					string binder_server = string.IsNullOrEmpty(connectionStringBuilder["Port"].ToString())
						? connectionStringBuilder["Server"]?.ToString() + "/" + connectionStringBuilder["Service Name"]?.ToString()
						: connectionStringBuilder["Server"]?.ToString() + ":" + connectionStringBuilder["Port"]?.ToString() + "/" + connectionStringBuilder["Service Name"]?.ToString();
					result = string.Format("Provider={0};Persist Security Info={1};user id={2};password={3};Data Source={4}", "MSDAORA", connectionStringBuilder["Persist Security Info"], connectionStringBuilder["user id"], connectionStringBuilder["password"], binder_server);
				}
				else
				{
					result = string.Format("Provider={0};Persist Security Info={1};user id={2};password={3};Data Source={4}", "MSDAORA", connectionStringBuilder["Persist Security Info"], connectionStringBuilder["user id"], connectionStringBuilder["password"], connectionStringBuilder["Server"]);
				}
			}
			else
				result = connString;
			return result;
		}
        /// <summary>
        /// Skips appending when the whole extensions text already appears in the string, ignoring
        /// case.
        /// </summary>
        private string AppendConnStrExtensions(string connectionString)
        {
			var extensions = ConfigOptions.Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.DefaultConnectionStringExtensions) ?? "";
			if (!String.IsNullOrEmpty(extensions) && connectionString.IndexOf(extensions, StringComparison.CurrentCultureIgnoreCase) < 0)
			    return AddConnStrExtensions(connectionString, extensions);
			else
				return connectionString;
        }

		/// <summary>
		/// Adds ApplicationIntent=ReadOnly only for SQL Server, when the option is on and the
		/// string has no ApplicationIntent yet; the flag is kept so Clone can ask for the same
		/// intent.
		/// </summary>
		private string SetApplicationIntentReadOnly(string connectionString)
		{
			if (!IsSqlServer)
				return connectionString;

			if (!ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UseApplicationIntentReadOnly))
				return connectionString;

			if (connectionString.IndexOf("ApplicationIntent=") >= 0)
				return connectionString;

			var endWithSeparator = connectionString.Trim().EndsWith(";");
			var newConnectionString = connectionString + (endWithSeparator ? "" : ";") + _appIntentReadOnly;

			ApplicationIntentReadOnly = true;

			return newConnectionString;
		}
		
		/// <summary>
		/// Assigning _providerType here is what IsSqlServer and the related properties read, so the
		/// factory must be created before any dialect test. OracleDataAccess falls to the default
		/// branch and gets the OleDb factory.
		/// </summary>
		private DbProviderFactory CreateFactory(ProviderType providerType)
		{
			switch( _providerType = providerType)
			{
				case ProviderType.SqlClient:
					return DbProviderFactories.GetFactory("System.Data.SqlClient");
				case ProviderType.OracleClient:
				{
						if (UseDevart)
							return new OracleProviderFactory();

						return DbProviderFactories.GetFactory("System.Data.OracleClient");
				}
				case ProviderType.DB2:
					return DbProviderFactories.GetFactory("IBM.Data.DB2");
				case ProviderType.MysqlClient:
					return DbProviderFactories.GetFactory("MySql.Data.MySqlClient");
				case ProviderType.Odbc:
					return DbProviderFactories.GetFactory("System.Data.Odbc");
				default:
					return DbProviderFactories.GetFactory("System.Data.OleDb");
			}          
		}
		/// <summary>
		/// Devart maps NUMBER of precision 10 to int, INTEGER of precision 1 to 5 to short, and
		/// NUMBER of precision 11 to 38 to decimal.
		/// </summary>
		private void ConfigNumberMappingForOracle()
		{
			if (UseDevart && this.ProviderType == ProviderType.OracleClient)
			{
				OracleConnection conn = (OracleConnection)_connection;
				conn.NumberMappings.Add(OracleNumberType.Number, 10, typeof(int));
				conn.NumberMappings.Add(OracleNumberType.Integer, 1, 5, typeof(short));
				conn.NumberMappings.Add(OracleNumberType.Number, 11, 38, typeof(decimal));
			}
		}

		internal static string AppendDevartConnectionStringAndLanguage(string connectionString)
		{
			if (!UseDevart)
				return connectionString;

			return CheckUseDevartDirectAndAppendConnectionString(connectionString, true);
		}

		internal static string AppendDevartConnectionString(string connectionString)
		{
			if (!UseDevart)
				return connectionString;

			return CheckUseDevartDirectAndAppendConnectionString(connectionString, false);
		}

		/// <summary>
		/// Sets pool size 500, Unicode and untrimmed fixed chars in every case; direct mode also
		/// splits the server address and may add the session language.
		/// </summary>
		private static string CheckUseDevartDirectAndAppendConnectionString(string connectionString, bool setLanguage)
		{
			OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder() { ConnectionString = connectionString, MaxPoolSize = 500, Unicode = true, TrimFixedChar = false };
			if (UseDevartDirect)
			{
				AppendConnectionString(builder);

				if (setLanguage)
					SetOracleSessionLanguage(builder);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Example: Server "dbhost:1522/ORCL" becomes Server "dbhost", Port 1522, ServiceName
		/// "ORCL". A server without exactly one slash is left alone, and a port that does not parse
		/// becomes 0.
		/// </summary>
		private static void AppendConnectionString(OracleConnectionStringBuilder builder)
		{
			builder.Direct = true;
			if (builder.Server.Contains("/"))
			{
				var slashSplit = builder.Server.Split('/');
				if (slashSplit.Length == 2)
				{
					string host = slashSplit[0].Trim();
					string service = slashSplit[1].Trim();

					int port = builder.Port;

					if (host.Contains(":"))
					{
						slashSplit = host.Split(':');
						if (slashSplit.Length == 2)
						{
							host = slashSplit[0].Trim();
							int.TryParse(slashSplit[1].Trim(), out port);
						}
					}
					builder.Server = host;
					builder.ServiceName = service;
					builder.Port = port;
				}
			}
		}
		/// <summary>
		/// RunOnceCommand sets language, territory, number separators and date format on each new
		/// session; appSettings RunOnceCommandExtension is appended verbatim after the last
		/// statement.
		/// </summary>
		private static void SetOracleSessionLanguage(OracleConnectionStringBuilder builder)
		{
			switch (OracleLanguage)
			{
				case SOLRITRAOracleLanguageEnum.enUS:
					builder.RunOnceCommand = @"Alter Session Set NLS_LANGUAGE = 'AMERICAN';
              Alter Session Set NLS_TERRITORY = 'AMERICA';
              Alter Session Set NLS_NUMERIC_CHARACTERS = '.,';
              Alter Session Set NLS_DATE_FORMAT = 'DD-MON-RR';";
					break;
				default:
					builder.RunOnceCommand = @"Alter Session Set NLS_LANGUAGE = 'BRAZILIAN PORTUGUESE';
              Alter Session Set NLS_TERRITORY = 'BRAZIL';
              Alter Session Set NLS_NUMERIC_CHARACTERS = ',.';
              Alter Session Set NLS_DATE_FORMAT = 'DD/MM/YYYY HH24:MI:SS';";
					break;
			}

            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings.Get("RunOnceCommandExtension")))
            {
                builder.RunOnceCommand += System.Configuration.ConfigurationManager.AppSettings.Get("RunOnceCommandExtension");
            }
        }

		/// <summary>
		/// When true, FormatSQL returns the text untouched; the isolation-level code sets it around
		/// its own statements.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool SkipFormat { get; set; }


		/// <summary>
		/// Any other level gets READ COMMITTED.
		/// </summary>
		private static String GetIsolationSentence(RMSDBIsolationLevel isolationLevel)
		{
			switch (isolationLevel)
			{
				case RMSDBIsolationLevel.ReadCommitted:
					return "SET TRANSACTION ISOLATION LEVEL READ COMMITTED";
				case RMSDBIsolationLevel.ReadUncommitted:
					return "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED";
				case RMSDBIsolationLevel.Snapshot:
					return "SET TRANSACTION ISOLATION LEVEL SNAPSHOT";
				default:
					return "SET TRANSACTION ISOLATION LEVEL READ COMMITTED";
			}
		}

		private static Boolean? _enableChangeIsolationLevel;

		private static Boolean EnableChangeIsolationLevel
		{
			get
			{
				if (!_enableChangeIsolationLevel.HasValue)
					_enableChangeIsolationLevel =
							ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.EnableChangeIsolationLevel);

				return _enableChangeIsolationLevel.Value;
			}
		}

		/// <summary>
		/// Default level per connection string; the first reading is kept for the life of the
		/// process.
		/// </summary>
		private static ConcurrentDictionary<String, RMSDBIsolationLevel> IsolationLevelStore = new ConcurrentDictionary<String, RMSDBIsolationLevel>();

		public RMSDBIsolationLevel GetDefaultIsolationLevel()
		{
			var cacheKey = Connection.ConnectionString;

			RMSDBIsolationLevel result;

			if (IsolationLevelStore.ContainsKey(cacheKey))
				return IsolationLevelStore[cacheKey];
			else
			{
				result = InternalGetCurrentIsolationLevel();
				IsolationLevelStore.TryAdd(cacheKey, result);
			}

			return result;
		}

		/// <summary>
		/// With level changes disabled the tracked level is Unspecified, and ChangeIsolationLevel
		/// does nothing.
		/// </summary>
		public void SetDefaultIsolationLevel()
		{
			if (!EnableChangeIsolationLevel)
			{
				TransactionIsolationLevel = RMSDBIsolationLevel.Unspecified;
				return;
			}

			TransactionIsolationLevel = GetDefaultIsolationLevel();
		}

		/// <summary>
		/// Oracle reports READ COMMITTED without a query. Others read the session's level from
		/// sys.dm_exec_sessions as a smallint cast to the enum, so the enum values follow the
		/// server's numbering. Any exception gives ReadCommitted, and SkipFormat keeps the text out
		/// of FormatSQL.
		/// </summary>
		private RMSDBIsolationLevel InternalGetCurrentIsolationLevel()
		{
			if (IsOracle)
				return RMSDBIsolationLevel.ReadCommitted;

			String SQL = @"SELECT TRANSACTION_ISOLATION_LEVEL
        FROM SYS.DM_EXEC_SESSIONS 
        WHERE SESSION_ID = @@SPID";

			bool skip = SkipFormat;

			SkipFormat = true;
			try
			{
				using (var command = CreateCommand(SQL, null))
				{
					return (RMSDBIsolationLevel)(Int16)command.ExecuteScalar();
				}
			}
			catch (Exception)
			{
				return RMSDBIsolationLevel.ReadCommitted;
			}
			finally
			{
				SkipFormat = skip;
			}
		}

		/// <summary>
		/// Matches the literal "(NOLOCK)" hint in any case.
		/// </summary>
		internal static readonly Regex RegexNoLock = new Regex(Regex.Escape("(NOLOCK)"), RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// GETDATE() with an optional "- N" of whole days: "GETDATE() - 7" captures 7, while in
		/// "GETDATE() - 1.5" the lookahead rejects the number and only GETDATE() matches.
		/// </summary>
		internal static readonly Regex RegexGetDate = new Regex(@"GETDATE\(\)(?:\s*-\s*(\d+)(?![\d.]))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Matches " AND ROWNUM &lt;= n" and " AND ROWNUM = n", capturing n.
		/// </summary>
		internal static readonly Regex RegexRowNum = new Regex(@"\s+AND\s+ROWNUM\s*<?=\s*(\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Collapses the doubled WITH that the Azure NOLOCK rewrite produces when the hint already
		/// followed WITH.
		/// </summary>
		internal static readonly Regex RegexWith = new Regex(@"\s+WITH\s+WITH", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Function names to rewrite for MySQL, matched up to their opening parenthesis.
		/// </summary>
		internal static readonly Regex RegexMySqlFunctions = new Regex(@"\b(ISNULL|CHARINDEX|SQUARE)\s*\(", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// A WITH(UPDLOCK ...) hint up to its first closing parenthesis.
		/// </summary>
		internal static readonly Regex RegexUpdLock = new Regex(@"\s*WITH\s*\(\s*UPDLOCK[^)]*\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// A ROWNUM limit only at the very end of the text.
		/// </summary>
		internal static readonly Regex RegexWhereRowNum = new Regex(@"\s+(WHERE|AND)\s+ROWNUM\s*<=\s*(\d+)\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// DELETE followed directly by a table name and then WHERE or the end of the text.
		/// </summary>
		internal static readonly Regex RegexDeleteSemFrom = new Regex(@"^(\s*DELETE)\s+(?!FROM\s)([\w.]+)(?=\s+WHERE\b|\s*$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		/// <summary>
		/// Group 1 is the digit of RMDVALORn; the other alternatives are told apart by their text.
		/// </summary>
		internal static readonly Regex RegexSqlServerTipos = new Regex(@"\bSCHEMA_NAME\(\)|\bDATETIME2\b|\bRMDVALOR(\d)\b|\bVARCHAR\(MAX\)", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		/// <summary>
		/// SQL Server no MySQL/MariaDB: a dica WITH(UPDLOCK, ...) vira o bloqueio FOR UPDATE do SELECT; as funções sem o mesmo nome,
		/// ISNULL(a, b) → IFNULL, CHARINDEX(a, b) → LOCATE, SQUARE(x) → POWER(x, 2). O limite do Oracle no fim da sentença,
		/// WHERE/AND ROWNUM &lt;= n, vira LIMIT n. O DELETE sem FROM (DELETE GTABELA WHERE ...) ganha o FROM que o MySQL exige.
		/// SCHEMA_NAME() é o banco da conexão, DATABASE(); os tipos do SQL Server (campos complementares) têm o equivalente do
		/// MySQL: DATETIME2 → DATETIME, RMDVALORn → DECIMAL(15,n), VARCHAR(MAX) → MEDIUMTEXT.
		/// </summary>
		private static string FormatMySqlFunctions(string sqlText)
		{
			// Example: RMDVALOR4 becomes DECIMAL(15,4).
			sqlText = RegexSqlServerTipos.Replace(sqlText, m => m.Groups[1].Success ? "DECIMAL(15," + m.Groups[1].Value + ")"
				: m.Value.ToUpper() == "SCHEMA_NAME()" ? "DATABASE()" : m.Value.ToUpper() == "DATETIME2" ? "DATETIME" : "MEDIUMTEXT");
			// Example: "SELECT A FROM T WHERE ROWNUM <= 1" becomes "SELECT A FROM T LIMIT 1".
			sqlText = RegexWhereRowNum.Replace(sqlText, " LIMIT $2");
			sqlText = RegexDeleteSemFrom.Replace(sqlText, "$1 FROM $2");
			// The hint becomes a space and FOR UPDATE goes to the end of the whole text, so
			// "SELECT A FROM T WITH(UPDLOCK) WHERE X=1" ends as "... WHERE X=1 FOR UPDATE".
			if (RegexUpdLock.IsMatch(sqlText))
				sqlText = RegexUpdLock.Replace(sqlText, " ").TrimEnd() + " FOR UPDATE";
			Match match;
			// Each pass rewrites the first remaining call, scanning from its opening parenthesis
			// to the matching close so nested calls stay inside the arguments: "ISNULL(SUM(V), 0)"
			// becomes "IFNULL(SUM(V), 0)". The loop ends because the new names no longer match.
			while ((match = RegexMySqlFunctions.Match(sqlText)).Success)
			{
				string name = match.Groups[1].Value.ToUpper();
				int start = match.Index + match.Length, depth = 1, end = start;
				for (; end < sqlText.Length && depth > 0; end++)
					depth += sqlText[end] == '(' ? 1 : sqlText[end] == ')' ? -1 : 0;
				string args = sqlText.Substring(start, end - start - 1);
				string call = name == "ISNULL" ? "IFNULL(" + args + ")" : name == "CHARINDEX" ? "LOCATE(" + args + ")" : "POWER(" + args + ", 2)";
				sqlText = sqlText.Substring(0, match.Index) + call + sqlText.Substring(end);
			}
			return sqlText;
		}

		/// <summary>
		/// Resolved lazily through CacheService from the connection string; without a connection
		/// string it stays empty and is tried again on the next access.
		/// </summary>
		public string DatabaseId
		{
			get
			{
				if (string.IsNullOrEmpty(_lasyDatabaseId))
				{
					if (!string.IsNullOrEmpty(Connection?.ConnectionString))
						_lasyDatabaseId = CacheService.GetDataBaseId(Connection?.ConnectionString);
				}

				return _lasyDatabaseId;
			}
		}

		/// <summary>
		/// Acts only on SQL Server with level changes enabled, only when the database default is
		/// ReadCommitted, and only when the requested level differs from the tracked one. It then
		/// runs SET TRANSACTION ISOLATION LEVEL, records the new level and returns
		/// ExecuteNonQuery's result. Every other case returns 0, and SkipFormat keeps the statement
		/// as written.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int ChangeIsolationLevel(RMSDBIsolationLevel isolationLevel)
		{
			if (!IsSqlServer)
				return 0;

			if (!EnableChangeIsolationLevel)
				return 0;

			var skip = SkipFormat;
			SkipFormat = true;
			var isoLevelStore = GetDefaultIsolationLevel();

			try
			{
				//Só altera o isolation quando o padrão do banco for ReadCommitted
				if (isoLevelStore == RMSDBIsolationLevel.ReadCommitted)
				{
					if (TransactionIsolationLevel != isolationLevel)
					{
						using (var command = CreateCommand(GetIsolationSentence(isolationLevel), null))
						{
							var rowAffected = command.ExecuteNonQuery();
							TransactionIsolationLevel = isolationLevel;
							return rowAffected;
						}
					}
					else
						return 0;
				}
				else
					return 0;
				 
			}
			finally
			{
				SkipFormat = skip;
			}
		}

		/// <summary>
		/// Uppercases outside single quotes. Each quote toggles the state, so "select 'abc' from t"
		/// becomes "SELECT 'abc' FROM T"; a doubled quote toggles twice and leaves the state
		/// unchanged.
		/// </summary>
		private String UpperCaseSql(String source)
		{
			StringBuilder sb = new StringBuilder();

			Char c;
			Boolean IsUppercase = false;
			for (Int32 i = 0; i < source.Length; i++)
			{
				c = source[i];

				if (!IsUppercase)
					c = Char.ToUpper(c);

				if (c == '\'')
					IsUppercase = !IsUppercase;

				sb.Append(c);
			}

			return sb.ToString();
		}


		/// <summary>
		/// Rewrites the text for the target database and caches the result. The text is uppercased
		/// first. SQL Server gets the Azure NOLOCK form, || turned into + and a leading comment
		/// with the server name; other databases lose (NOLOCK), and MySQL also gets date, ROWNUM
		/// and function rewrites. Oracle loses a leading block comment and gets prefixed context
		/// variables.
		/// </summary>
		private string FormatSQL(string sqlText)
		{
			if (SkipFormat)
				return sqlText;

			// Chave própria: o SQLParser guarda no mesmo cache o SQL que recebe, com a chave SQL + nome do provider, e o nome
			// do provider pode ser o do banco (MySql, DB2): o SQL ainda não formatado (com "(NOLOCK)") voltaria daqui
			var key = "FORMATSQL:" + sqlText + this.DatabaseType.ToString();
			SqlCacheData cache = SqlCacheData.Get(key);

			if (cache != null)
				return cache.Sql;

			if (!SkipUpperCase && !IsExternalBase)
				sqlText = UpperCaseSql(sqlText);

			if (IsSqlServer)
			{
				if (_connection != null && _connection.ConnectionString.Contains("database.windows.net"))
				{
					sqlText = RegexNoLock.Replace(sqlText, " WITH(NOLOCK/*AZURE*/)");
					sqlText = RegexWith.Replace(sqlText, " WITH ");
				}
				// Turns the Oracle concatenation operator into SQL Server's +, anywhere in the
				// text.
				sqlText = sqlText.Replace("||", "+");

				// The server name goes in a leading line comment, so it shows in the query text
				// the server sees.
				if (!string.IsNullOrEmpty(_dataServerName))
					sqlText = "--" + _dataServerName + Environment.NewLine + sqlText;
			}
			else
			{
				sqlText = RegexNoLock.Replace(sqlText, " ");
				// MySQL: GETDATE() é NOW(); "GETDATE() - N" do SQL Server tira N dias
				if (IsMySql)
				{
					sqlText = RegexGetDate.Replace(sqlText, m => m.Groups[1].Success ? "(NOW() - INTERVAL " + m.Groups[1].Value + " DAY)" : "NOW()");
					// "AND ROWNUM <= N" do ramo não SQL Server (Oracle) é o LIMIT N no fim da sentença a que pertence:
					// a externa ou, dentro de parênteses, a subconsulta (o EXISTS de GetMenuData não limita a sentença toda)
					Match rowNum;
					// Moves each ROWNUM limit to a LIMIT at the end of the statement it belongs
					// to, so "SELECT A FROM T WHERE X=1 AND ROWNUM <= 5 ORDER BY A" becomes "...
					// WHERE X=1 ORDER BY A LIMIT 5". Inside a subquery the scan stops at the
					// closing parenthesis that takes the depth below zero. The end then steps back
					// one, so LIMIT lands just before that parenthesis. Parentheses inside quotes
					// are ignored.
					while ((rowNum = RegexRowNum.Match(sqlText)).Success)
					{
						int end = rowNum.Index + rowNum.Length, depth = 0;
						bool quoted = false;
						for (; end < sqlText.Length && depth >= 0; end++)
						{
							quoted ^= sqlText[end] == '\'';
							if (!quoted)
								depth += sqlText[end] == '(' ? 1 : sqlText[end] == ')' ? -1 : 0;
						}
						end -= depth < 0 ? 1 : 0;
						sqlText = sqlText.Substring(0, rowNum.Index) + sqlText.Substring(rowNum.Index + rowNum.Length, end - rowNum.Index - rowNum.Length)
							+ " LIMIT " + rowNum.Groups[1].Value + sqlText.Substring(end);
					}
				}
			}

			if (IsMySql)
				sqlText = FormatMySqlFunctions(sqlText);

			if (IsOracle)
			{
				sqlText = sqlText.TrimStart();

				if (sqlText.StartsWith("/*"))
				{
					//Ignora os comentários das annotations dos Runtime.T500USU e T510FLI.
					int idxStartComment = sqlText.IndexOf("*/");

					if (idxStartComment >= 0)
						sqlText = sqlText.Remove(0, idxStartComment + 2);
				}

				// Plain text replace: every ":NAME" of a context variable becomes ":CONTEXT_NAME".
				foreach (string var in SOLRITRAContextVarResolver.GetVarList())
				{
					//O Oracle não suporta nomes de variáveis com "." no nome, então inserimos um prefixo
					sqlText = sqlText.Replace(":" + var, ":CONTEXT_" + var);
				}
			}

			SqlCacheData.Put(key, sqlText, "", null);

			return sqlText;
		}

		private static void ParseSQLQueries(ref String sqlText, Dictionary<String, String> parsedQueries, int startIndex = 0, int queryNumber = 1)
		{
			var innerSelectStartIndex = GetInnerSelectStartIndex(sqlText, startIndex);

			if (innerSelectStartIndex >= 0)
				ParseSQLQueries(ref sqlText, parsedQueries, innerSelectStartIndex, queryNumber + 1);

			var innerSelectTag = String.Format("[><{0}]", queryNumber);
			var selectEndIndex = GetSelectEndIndex(sqlText, startIndex);
			var lenght = selectEndIndex - startIndex;
			var selectText = sqlText.Substring(startIndex, lenght);
			var sqlExtract = sqlText.Substring(0, startIndex);
			var sqlNext = sqlText.Substring(startIndex + selectText.Length);

			var positionMarker = GetQueryPositionMarker(selectText);
			selectText = ApplyPositionMarker(selectText, positionMarker);

			parsedQueries.Add(innerSelectTag, selectText);
			sqlText = sqlExtract + innerSelectTag + sqlNext;
		}
		

		/// <summary>
		/// Searches past the current SELECT keyword for the next whole-word SELECT, ignoring case,
		/// and returns its absolute index or -1.
		/// </summary>
		private static int GetInnerSelectStartIndex(String sqlText, int startIndex)
		{
			Regex regexChkSelect = new Regex(@"\bSELECT\b", RegexOptions.IgnoreCase);
			var matches = regexChkSelect.Matches(sqlText.Substring(startIndex + "SELECT".Length));

			return matches == null || matches.Count <= 0 ? -1 : matches[0].Index + (startIndex + "SELECT".Length);
		}

		private static string GetQueryPositionMarker(String sqlText)
		{
			if (String.IsNullOrEmpty(sqlText))
				return String.Empty;

			if (sqlText.Contains("/*") || sqlText.Contains("*/"))
				return string.Empty;

			if (sqlText.IndexOf("where", StringComparison.CurrentCultureIgnoreCase) < 0)
				return "/*WHERE*/";

			return "/*AND*/";
		}

		/// <summary>
		/// The marker goes before the first keyword of the list that appears, in list order rather
		/// than text order, or at the end; with both ORDER BY and GROUP BY present it lands before
		/// GROUP BY.
		/// </summary>
		private static string ApplyPositionMarker(string sqlText, string positionMarker)
		{
			var index = -1;
			List<string> markers = new List<string>();
			markers.Add("GROUP BY");
			markers.Add("HAVING");
			markers.Add("ORDER BY");
			markers.Add("COMPUTE");
			markers.Add("OPTION");
			markers.Add("UNION");

			foreach (var keyword in markers)
			{
				index = sqlText.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase);
				if (index != -1)
				{
					break;
				}
			}
			if (index == -1)
				return sqlText + " " + positionMarker;

			return sqlText.Insert(index, positionMarker + " ");
		}

		/// <summary>
		/// Counts parentheses from startIndex, starting at depth one; the parenthesis that closes
		/// the enclosing group ends the select and is left outside it. With no such parenthesis the
		/// select runs to the end.
		/// </summary>
		private static int GetSelectEndIndex(String selectText, int startIndex)
		{
			char[] chars = selectText.ToCharArray();
			int affinity = 1;

			for (int i = startIndex; i < chars.Length; i++)
			{
				char _char = chars[i];

				if (_char == ')')
					affinity--;
				else if (_char == '(')
					affinity++;

				if (affinity == 0)
					return i;
			}

			return chars.Length;
		}

		/// <summary>
		/// Starts from tag 1 and substitutes tags 2, 3 and onward until a number is missing; since
		/// each text can contain the next tag, the ascending order expands the nesting fully.
		/// </summary>
		private static String AssembleQuery(Dictionary<String, String> parsedSQL)
		{
			if (parsedSQL == null || parsedSQL.Count <= 0)
				return String.Empty;

			String result = parsedSQL["[><1]"];
			int i = 2;
			var key = String.Format("[><{0}]", i);

			while (parsedSQL.ContainsKey(key))
			{
				var queryText = parsedSQL[key];
				result = result.Replace(key, queryText);

				i++;
				key = String.Format("[><{0}]", i);
			}

			return result;
		}

		private DataTable GetTableFromQuery(string tableName, DbCommand command)
		{
			var tableFromQuery = CreateTable(tableName, command, false, null);
			DataProps.SetProps(tableFromQuery, TabProps.BaseTableNames, new string[] { tableFromQuery.TableName });
			return tableFromQuery;
		}

		/// <summary>
		/// Splits the SQL into subqueries, with the split cached per SQL text, and lets extended
		/// security rewrite each one for every table it references. Each table gets a schema table
		/// built from the command and named after that table, and the parts are then reassembled.
		/// SqlFilter and Initialized are reset per table, so one table's filter is not reused for
		/// the next.
		/// </summary>
		public virtual String ValidateExtendedSecurity(string sqlText, object[] parameters, DbCommand command,
				DataTable table, SOLRITRAExtSecurity extSec)
		{
			var sqlTextCopy = sqlText;
			var parsedQueries = SOLRITRAExtSecurity.ParsedQueriesCache.Get<Dictionary<String, String>>(sqlTextCopy);
			if (parsedQueries == null)
			{
				parsedQueries = new Dictionary<string, string>();
				ParseSQLQueries(ref sqlText, parsedQueries);
				SOLRITRAExtSecurity.ParsedQueriesCache.Put(sqlTextCopy, parsedQueries);
			}

			var parsedSecuredQueries = new Dictionary<String, String>();

			foreach (var queryNumber in parsedQueries.Keys)
			{
				var queryText = parsedQueries[queryNumber];

				List<RMSSQLTablesExtractorItem> innerSearch = RMSSQLTablesExtractor.ExtractFull(queryText);

				foreach (var innerSearchItem in innerSearch)
				{
					table = GetTableFromQuery(innerSearchItem.TableName, command);

					extSec.SqlFilter = null;
					extSec.Initialized = false;
					extSec.ValidateSQL(ref queryText, parameters, ref table, innerSearchItem);
				}

				parsedSecuredQueries.Add(queryNumber, queryText);
			}

			sqlText = AssembleQuery(parsedSecuredQueries);

			return sqlText;
		}

		/// <summary>
		/// Column lists are semicolon separated; the DataRelation constructor also adds the
		/// matching unique and foreign-key constraints.
		/// </summary>
		public virtual void QueryRelation(DataSet dataSet, string relationName, string masterTableName, string masterColumnNames, string detailTableName, string detailColumnNames)
		{
			DataColumn[] parentColumns = GetDataColumns(dataSet, masterTableName, masterColumnNames);
			DataColumn[] childColumns = GetDataColumns(dataSet, detailTableName, detailColumnNames);
			DataRelation dataRelation = new DataRelation(relationName, parentColumns, childColumns);
			dataSet.Relations.Add(dataRelation);
		}

		/// <summary>
		/// Applied to each command in UpdateCommand; read from DbTimeOut on first use, and setting
		/// -1 makes it read again.
		/// </summary>
		public virtual int Timeout
		{
			get
			{
				if (_timeout == -1)
				{
					_timeout = ConfigOptions.Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.DbTimeOut);
				}
				return _timeout;
			}
			set
			{
				_timeout = value;
			}
		}

		/// <summary>
		/// Names come back in the order the parser finds them in the SQL.
		/// </summary>
		public virtual List<String> GetParamNames(string sql)
		{
			String newSQL;
			ArrayList paramNames;
			SQLParser.Parse(sql, out newSQL, out paramNames, this.ProviderType);
			List<String> result = new List<string>();
			foreach (var param in paramNames)
				result.Add(param as String);
			return result;
		}

		public virtual void ExecuteInTransaction(EventHandler userHandler)
		{
			ExecuteInTransaction(userHandler, EventArgs.Empty);
		}

		/// <summary>
		/// Nested calls share the outer transaction through the counts; a failure rolls back the
		/// whole transaction, even an outer one, logs the error and rethrows.
		/// </summary>
		public virtual void ExecuteInTransaction(EventHandler userHandler, EventArgs args)
		{
			BeginTransaction();
			try
			{
				userHandler(this, args);
				Commit();
			}
			catch (Exception ex)
			{
				Rollback();
				SOLRITRATracklog.Error(LogOption.Default, TargetLog.RmLib.Lib.Host, ex);
				throw;
			}
		}

		public virtual void ClearCache()
		{
			if (DbSchemaCache != null)
				DbSchemaCache.Clear<DataTable>();
		}

		/// <summary>
		/// Stores null under the key instead of removing it.
		/// </summary>
		public virtual void ClearCacheValue(string value)
		{
			if (DbSchemaCache != null)
				DbSchemaCache.Put<DataTable>(value, null);
		}

		/// <summary>
		/// UpdateCommand formats the SQL, may open the connection, and binds parameters, timeout
		/// and transaction.
		/// </summary>
		public virtual DbCommand CreateCommand(string sqlText, object[] parameters)
		{
			DbCommand command = _factory.CreateCommand();
			UpdateCommand(command, sqlText, parameters);
			return command;
		}

		public virtual SOLRITRASchemaSet GetSchema(string sql)
		{
			return GetSchema(CreateCommand(sql, null));
		}

		public virtual SOLRITRASchemaSet GetSchema(string sql, bool ignoreSchemaCache)
		{
			return GetSchema(CreateCommand(sql, null), ignoreSchemaCache);
		}

		public virtual DataTable GetSchemaExt(string sql)
		{
			return GetSchemaExt(CreateCommand(sql, null));
		}

		#region Update
		/// <summary>
		/// batchSize -1 leaves the adapter's default batch size.
		/// </summary>
		private int UpdateTable(DataTable table, DbServices.UpdateMode mode, string userName, int batchSize)
		{
			return UpdateTable(table, mode, true, userName, batchSize);
		}

		/// <summary>
		/// Saves a table tree in the order delete, update, insert, after StringEmptyToDBNull.
		/// Without an active transaction one is opened and committed here. Inside a caller's
		/// transaction a failure is only rethrown, and rows keep their states until the caller's
		/// outermost Commit runs AcceptChanges on them.
		/// </summary>
		private int UpdateTable(DataTable table, DbServices.UpdateMode mode, bool logOperation, string userName, int batchSize)
		{
			CountQueryUpdate++;
			int result = 0;
			StringEmptyToDBNull(table);
			bool ownTransaction = !InTransaction;
			if (ownTransaction)
				BeginTransaction();
			try
			{
				if ((mode & DbServices.UpdateMode.Delete) == DbServices.UpdateMode.Delete)
					result += DeleteRows(table, logOperation, batchSize);
				if ((mode & DbServices.UpdateMode.Update) == DbServices.UpdateMode.Update)
					result += UpdateRows(table, logOperation, userName, batchSize);
				if ((mode & DbServices.UpdateMode.Insert) == DbServices.UpdateMode.Insert)
					result += InsertRows(table, logOperation, userName, batchSize);
				if (ownTransaction)
					Commit();
			}
			catch (Exception)
			{
				if (ownTransaction)
					Rollback();
				throw;
			}
			return result;
		}

		/// <summary>
		/// Without any $UpdateOrder the relations keep their natural order or its reverse.
		/// Otherwise they sort by GetUpdateOrder, bumping colliding numbers up by one, and reverse
		/// negates the keys so SortedList yields them descending. Example: orders 1, 1, 2 give keys
		/// 1, 2, 3 forward and -1, -2, -3 in reverse, so the last relation comes first.
		/// </summary>
		private DataRelation[] GetOrderedRelations(DataTable table, bool reverse)
		{
			bool hasUpdateOrder = false;
			foreach (DataRelation relation in table.ChildRelations)
				if (relation.ExtendedProperties.ContainsKey(UpdateOrderExtendedProp))
				{
					hasUpdateOrder = true;
					break;
				}

			if (!hasUpdateOrder)
			{
				DataRelation[] relations = new DataRelation[table.ChildRelations.Count];
				if (!reverse)
					table.ChildRelations.CopyTo(relations, 0);
				else
				{
					for (int i = 0; i < relations.Length; i++)
						relations[relations.Length - (i + 1)] = table.ChildRelations[i];
				}
				return relations;
			}

			SortedList<int, DataRelation> orderedRelations = new SortedList<int, DataRelation>();
			foreach (DataRelation relation in table.ChildRelations)
			{
				int order = GetUpdateOrder(relation);
				while (orderedRelations.ContainsKey(order * (reverse ? -1 : 1)))
					order++;
				if (reverse)
					order *= -1;
				orderedRelations.Add(order, relation);
			}
			DataRelation[] result = new DataRelation[orderedRelations.Count];
			orderedRelations.Values.CopyTo(result, 0);
			return result;
		}

		private int DeleteRows(DataTable table, int batchSize)
		{
			return DeleteRows(table, true, batchSize);
		}

		/// <summary>
		/// Children are deleted before their parent so foreign keys hold; self relations are
		/// skipped to avoid endless recursion.
		/// </summary>
		private int DeleteRows(DataTable table, bool logOperation, int batchSize)
		{
			int result = 0;
			DataRelation[] relations = GetOrderedRelations(table, true);
			for (int i = 0; i < relations.Length; i++)
			{
				DataRelation relation = relations[i];
				if (relation.ChildTable != table)
					result += DeleteRows(relation.ChildTable, batchSize);
			}
			result += UpdateRowState(table, DataRowState.Deleted, logOperation, string.Empty, batchSize);
			return result;
		}

		private int UpdateRows(DataTable table, bool logOperation, string userName, int batchSize)
		{
			int result = 0;
			result += UpdateRowState(table, DataRowState.Modified, logOperation, userName, batchSize);
			DataRelation[] relations = GetOrderedRelations(table, false);
			for (int i = 0; i < relations.Length; i++)
			{
				DataRelation relation = relations[i];
				if (relation.ChildTable != table)
					result += UpdateRows(relation.ChildTable, logOperation, userName, batchSize);
			}
			return result;
		}

		/// <summary>
		/// Parents are inserted before children, so child rows find their parent.
		/// </summary>
		private int InsertRows(DataTable table, bool logOperation, string userName, int batchSize)
		{
			int result = 0;
			result += UpdateRowState(table, DataRowState.Added, logOperation, userName, batchSize);
			DataRelation[] relations = GetOrderedRelations(table, false);
			for (int i = 0; i < relations.Length; i++)
			{
				DataRelation relation = relations[i];
				if (relation.ChildTable != table)
					result += InsertRows(relation.ChildTable, logOperation, userName, batchSize);
			}
			return result;
		}

		/// <summary>
		/// Builds the update SQL list from the stored fill SQL or schema SQL, or from a SELECT *
		/// returning no rows when neither is stored. With update parts, each origin table gets its
		/// own select: in reverse order for deletes, and for other states after dropping the schema
		/// columns the DataTable lacks. Each command then saves a fresh change copy, and the table
		/// is queued for AcceptChanges on commit.
		/// </summary>
		private int UpdateRowState(DataTable table, DataRowState rowState, bool logOperation, string userName, int batchSize)
		{
			int result = 0;
			using (DataTable changes = table.GetChanges(rowState))
			{
				if (changes != null)
				{
					List<string> updateSqls = new List<string>();
					string sql = (string)table.ExtendedProperties[_SQL];
					string[] updateParts = table.GetUpdateParts();
					if (table.ExtendedProperties.ContainsKey(_schemaSql))
						sql = (string)table.ExtendedProperties[_schemaSql];

					if (updateParts == null)
					{
						if (string.IsNullOrEmpty(sql))
							sql = "SELECT * FROM " + table.TableName + " " + Dialect.NoLockStatment + " WHERE 0=1";
						updateSqls.Add(sql);
					}
					else
					{
						if (string.IsNullOrEmpty(sql))
							sql = "SELECT * FROM " + updateParts[0] + " " + Dialect.NoLockStatment + " WHERE 0=1";
						using (DbCommand command = CreateCommand(sql, null))
						{
							SOLRITRASchemaSet schema = GetSchema(command);
							if (rowState == DataRowState.Deleted)
							{
								for (int i = updateParts.Length - 1; i >= 0; i--)
									updateSqls.Add(GetUpdateSql(schema, updateParts[i]));
							}
							else
							{
								for (int i = 0; i < updateParts.Length; i++)
								{
									RemoveSchemaColumnsFromTable(schema, table, updateParts[i]);
									updateSqls.Add(GetUpdateSql(schema, updateParts[i]));
								}
							}
						}
					}

					using (SOLRITRAExtSecurity extSec = new SOLRITRAExtSecurity(this))
					{
						if (extSec.IsSecurityOn())
							extSec.ValidateTable(ref table, TrowSecurityException);
					}

					for (int i = 0; i < updateSqls.Count; i++)
					{
						DateTime startDate = DateTime.Now;
						DataTable dataLog = null;
						if (logOperation)
						{
							startDate = DateTime.Now;
							dataLog = StartLog(startDate, updateSqls[i], Operation.QueryExec);
						}
						using (DataTable rowChanges = table.GetChanges(rowState))
						{
							// result is a running total, so the value passed to EndLog includes
							// earlier commands.
							result += UpdateChanges(updateSqls[i], rowChanges, userName, batchSize);
						}
						if (logOperation)
						{
							EndLog(updateSqls[i], ref dataLog, startDate, DateTime.Now, result, table.Columns.Count);
						}
					}
					_pendingAcceptChanges.Add(table);
				}
			}
			return result;
		}

		private void RemoveSchemaColumnsFromTable(SOLRITRASchemaSet schema, DataTable dataTable, string originName)
		{
			string[] tableColumns = dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToUpper().Trim()).ToArray();
			// Iterates a copy, so items can be removed from the schema during the loop.
			foreach (SOLRITRASchemaItem item in schema.ToList())
			{
				if (string.IsNullOrEmpty(item.BaseTableName))
					continue;

				string baseTableName = item.BaseTableName.ToUpper().Trim();
				if (string.IsNullOrEmpty(originName) || baseTableName != originName.ToUpper().Trim())
					continue;

				if (string.IsNullOrEmpty(item.ColumnName))
					continue;

				string columnName = item.ColumnName.ToUpper().Trim();
				if (!tableColumns.Contains(columnName))
					schema.Remove(item);
			}
		}

		/// <summary>
		/// Writes audit values into the change copy and saves it through a command builder. With
		/// the default CompareAllSearchableValues, the generated UPDATE and DELETE compare all
		/// searchable original values. A row changed by someone else then affects no rows, and the
		/// adapter throws DBConcurrencyException.
		/// </summary>
		private int UpdateChanges(string sql, DataTable changes, string userName, int batchSize)
		{
			AddControlColumnsValues(changes, userName);
			using (DbCommand command = CreateCommand(sql, null))
			{
				ConflictOption conflictOption = ConflictOption.CompareAllSearchableValues;
				if (changes.ExtendedProperties[_conflictOption] != null)
					conflictOption = (ConflictOption)changes.ExtendedProperties[_conflictOption];

				using (DbDataAdapter adapter = CreateAdapter(command, true, conflictOption))
				{
					adapter.ContinueUpdateOnError = false;
					// SQL Server takes any non-negative batch size as given. Oracle caps it at 100
					// and treats 0 as 100, so 250 becomes 100 and 40 stays 40. -1 keeps the
					// adapter default.
					if (IsSqlServer && batchSize >= 0)
						adapter.UpdateBatchSize = batchSize;
					else if (IsOracle && batchSize >= 0)
					{
						if (batchSize >= 100 || batchSize == 0)
							adapter.UpdateBatchSize = 100;
						else
							adapter.UpdateBatchSize = batchSize;
					}

					if (command is OleDbCommand)
						command.Parameters.Clear();

					int result = 0;
					string previousUserName = _userName;
					try
					{
						try
						{
							// The user name is swapped in for the update because the RowUpdating
							// handler reads _userName, and it is restored in finally.
							if (!string.IsNullOrEmpty(userName))
								_userName = userName;
							result = adapter.Update(changes);
						}
						catch (SqlException sqlEx)
						{
							try
							{
								// A SqlException number of -2 and Oracle code 12170 write the
								// timeout message of WriteCriticalLog before the error is
								// rethrown.
								if (sqlEx.Number == -2)
									WriteCriticalLog(sql);
							}
							catch
							{
							}
							throw HandledException(sqlEx);
						}
						catch (OracleException oex)
						{
							try
							{
								if (oex.Code == 12170)
									WriteCriticalLog(sql);
							}
							catch
							{
							}
							throw HandledException(oex);
						}
						catch (Exception ex)
						{
							throw HandledException(ex);
						}
					}
					finally
					{
						_userName = previousUserName;
						UnplugDataAdapterEvents(adapter);
					}
					return result;
				}
			}
		}

		private bool HasOnlyPkColumns(DataTable table)
		{
			bool result = false;
			if (table.PrimaryKey != null && table.PrimaryKey.Length != 0)
				result = table.Columns.Count == table.PrimaryKey.Length;
			return result;
		}

		/// <summary>
		/// In added and modified rows, empty strings in writable string columns become DBNull, down
		/// the child relation tree except through self relations.
		/// </summary>
		private void StringEmptyToDBNull(DataTable table)
		{
			foreach (DataRow row in table.Rows)
				if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
				{
					foreach (DataColumn column in table.Columns)
						if (column.DataType == typeof(string))
							if (row[column] != DBNull.Value && (string)row[column] == string.Empty)
								if (!column.ReadOnly)
									row[column] = DBNull.Value;
				}

			foreach (DataRelation relation in table.ChildRelations)
				if (relation.ChildTable != table)
					StringEmptyToDBNull(relation.ChildTable);
		}

		/// <summary>
		/// Builds a readable SQL for error messages: string values are quoted or "null", dates
		/// quoted or "null", and other types appear as plain text. Each parameter replaces only the
		/// first occurrence of ":name", or of the bare name when the prefixed form is absent.
		/// </summary>
		private string GetCommandText(DbCommand cmd)
		{
			string commandText = cmd.CommandText;
			foreach (DbParameter parameter in cmd.Parameters)
			{
				string value = Convert.ToString(parameter.Value);
				switch (parameter.DbType)
				{
					case DbType.AnsiString:
					case DbType.String:
					case DbType.AnsiStringFixedLength:
					case DbType.StringFixedLength:
						if (parameter.Value == DBNull.Value)
							value = "null";
						else
							value = "'" + value + "'";
						break;
					case DbType.Date:
					case DbType.DateTime:
					case DbType.Time:
						if (string.IsNullOrEmpty(value))
							value = "null";
						else
							value = "'" + value + "'";
						break;
				}

				string paramName = ":" + parameter.ParameterName;
				int idx = commandText.IndexOf(paramName);
				if (idx == -1)
				{
					paramName = parameter.ParameterName;
					idx = commandText.IndexOf(paramName);
				}
				if (idx >= 0)
					commandText = commandText.Substring(0, idx) + value + commandText.Substring(idx + paramName.Length);
			}
			return commandText;
		}

		/// <summary>
		/// Adds the last update command's SQL as inner exception when known, then maps
		/// DbExceptions. SQL Server 2627 and 2601 and MySQL 1062 become SOLRITRADbKeyException; SQL
		/// Server 547 and MySQL 1451 and 1452 become SOLRITRADbFkException; anything else becomes
		/// SOLRITRADbException. Other databases take the number from characters 4 to 8 of the
		/// message, so "ORA-00001: ..." gives 1, a key error, and 2291 or 2292 give a foreign-key
		/// error. If the mapping itself fails, both errors are logged and the result built so far
		/// is returned.
		/// </summary>
		private Exception HandledException(Exception ex)
		{
			Exception result = ex;
			try
			{
				if (lastUpdateCommand != null)
					result = new Exception(ex.Message, new Exception(GetCommandText(lastUpdateCommand), ex.InnerException));

				if (!(ex is DbException))
					return result;

				int errorNumber = 0;
				string errorMessage = "";
				if (IsSqlServer)
				{
					if (this.ProviderType == ProviderType.SqlClient)
					{
						SqlError sqlError = ((SqlException)ex).Errors[0];
						errorNumber = sqlError.Number;
						errorMessage = sqlError.Message;
					}
					else
					{
						// The OleDb path reads the second error of the collection.
						OleDbError oleDbError = ((OleDbException)ex).Errors[1];
						errorNumber = oleDbError.NativeError;
						errorMessage = oleDbError.Message;
					}

					if (errorNumber == 2627 || errorNumber == 2601)
						result = new SOLRITRADbKeyException(errorNumber, errorMessage, result);
					else if (errorNumber == 547)
						result = new SOLRITRADbFkException(errorNumber, errorMessage, result);
					else
						result = new SOLRITRADbException(errorMessage, errorNumber, errorMessage, result);
				}
				else if (ex is MySql.Data.MySqlClient.MySqlException)
				{
					errorNumber = ((MySql.Data.MySqlClient.MySqlException)ex).Number;
					errorMessage = ex.Message;

					if (errorNumber == 1062)
						result = new SOLRITRADbKeyException(errorNumber, errorMessage, result);
					else if (errorNumber == 1451 || errorNumber == 1452)
						result = new SOLRITRADbFkException(errorNumber, errorMessage, result);
					else
						result = new SOLRITRADbException(errorMessage, errorNumber, errorMessage, result);
				}
				else
				{
					errorNumber = Convert.ToInt32(ex.Message.Substring(4, 5));
					errorMessage = ex.Message.TrimEnd('\n');

					if (errorNumber == 1)
						result = new SOLRITRADbKeyException(errorNumber, errorMessage, result);
					else if (errorNumber == 2291 || errorNumber == 2292)
						result = new SOLRITRADbFkException(errorNumber, errorMessage, result);
					else
						result = new SOLRITRADbException(errorMessage, errorNumber, errorMessage, result);
				}
			}
			catch (Exception handlingEx)
			{
				SOLRITRATracklog.Information(LogOption.Default, TargetLog.RmLib.Lib.Host, "DbException: {dbexception}", new { dbexception = result.Message });
				SOLRITRATracklog.Error(LogOption.Default, TargetLog.RmLib.Lib.Host, result);
				SOLRITRATracklog.Information(LogOption.Default, TargetLog.RmLib.Lib.Host, "Erro ao tentar manipular o DbException: {exception}", new { exception = handlingEx.Message });
				SOLRITRATracklog.Error(LogOption.Default, TargetLog.RmLib.Lib.Host, handlingEx);
			}
			return result;
		}

		public virtual int QueryUpdate(DataTable table, string codUsuario)
		{
			return UpdateTable(table, DbServices.UpdateMode.All, codUsuario, -1);
		}

		public virtual int QueryUpdate(DataTable table)
		{
			return UpdateTable(table, DbServices.UpdateMode.All, string.Empty, -1);
		}

		/// <summary>
		/// The UnSec variants set SkipSecurity for one call and restore the previous value in
		/// finally.
		/// </summary>
		public virtual int QueryUpdateUnSec(DataTable table, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(table, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdateUnSec(DataTable table)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(table);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdate(DataTable table, DbServices.UpdateMode mode, string codUsuario)
		{
			return UpdateTable(table, mode, codUsuario, -1);
		}

		public virtual int QueryUpdate(DataTable table, DbServices.UpdateMode mode)
		{
			// Statement logging is on by default.
			return QueryUpdate(table, mode, true);
		}

		public virtual int QueryUpdate(DataTable table, DbServices.UpdateMode mode, bool logOperation, string codUsuario)
		{
			return UpdateTable(table, mode, logOperation, codUsuario, -1);
		}

		public virtual int QueryUpdate(DataTable table, DbServices.UpdateMode mode, bool logOperation)
		{
			return UpdateTable(table, mode, logOperation, string.Empty, -1);
		}

		public virtual int QueryUpdateUnSec(DataTable table, DbServices.UpdateMode mode)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(table, mode);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdate(DataSet dataSet, string tableName)
		{
			return QueryUpdate(dataSet, tableName, string.Empty);
		}

		public virtual int QueryUpdate(DataSet dataSet, string tableName, string codUsuario)
		{
			DataTable table = dataSet.Tables[tableName];
			return UpdateTable(table, DbServices.UpdateMode.All, codUsuario, -1);
		}

		public virtual int QueryUpdateUnSec(DataSet dataSet, string tableName, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(dataSet, tableName, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdateUnSec(DataSet dataSet, string tableName)
		{
			return QueryUpdateUnSec(dataSet, tableName, string.Empty);
		}

		/// <summary>
		/// Marks every table in the relation tree, except through self relations, to update only
		/// its own table name, then saves everything.
		/// </summary>
		public virtual int QueryUpdateJoin(DataSet dataSet, string tableName, string codUsuario)
		{
			DataTable table = dataSet.Tables[tableName];
			SetUpdatePartsInTree(table);
			return UpdateTable(table, DbServices.UpdateMode.All, codUsuario, -1);
		}

		public virtual int QueryUpdateJoin(DataSet dataSet, string tableName)
		{
			return QueryUpdateJoin(dataSet, tableName, string.Empty);
		}

		public virtual int QueryUpdateJoin(DataTable table, string codUsuario)
		{
			SetUpdatePartsInTree(table);
			return UpdateTable(table, DbServices.UpdateMode.All, codUsuario, -1);
		}

		public virtual int QueryUpdateJoin(DataTable table)
		{
			return QueryUpdateJoin(table, string.Empty);
		}

		public virtual int QueryUpdateJoinUnSec(DataTable table, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdateJoin(table, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdateJoinUnSec(DataTable table)
		{
			return QueryUpdateJoinUnSec(table, string.Empty);
		}

		public virtual int QueryUpdateTable(DataTable table, DbServices.UpdateMode mode, string codUsuario)
		{
			return UpdateTable(table, mode, codUsuario, -1);
		}

		public virtual int QueryUpdateTable(DataTable table, DbServices.UpdateMode mode)
		{
			return QueryUpdateTable(table, mode, string.Empty);
		}

		public virtual int QueryUpdateTableUnSec(DataTable table, DbServices.UpdateMode mode, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdateTable(table, mode, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdateTableUnSec(DataTable table, DbServices.UpdateMode mode)
		{
			return QueryUpdateTableUnSec(table, mode, string.Empty);
		}

		/// <summary>
		/// Restricts saving to the given origin table.
		/// </summary>
		public virtual int QueryUpdateTable(DataTable table, string originName, string codUsuario)
		{
			SetUpdateParts(table, originName);
			return UpdateTable(table, DbServices.UpdateMode.All, codUsuario, -1);
		}

		public virtual int QueryUpdateTable(DataTable table, string originName)
		{
			return QueryUpdateTable(table, originName, string.Empty);
		}

		public virtual int QueryUpdateTableUnSec(DataTable table, string originName, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdateTable(table, originName, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual int QueryUpdateTableUnSec(DataTable table, string originName)
		{
			return QueryUpdateTableUnSec(table, originName, string.Empty);
		}

		public virtual int QueryUpdateTable(DataTable table, string originName, DbServices.UpdateMode mode, string codUsuario)
		{
			SetUpdateParts(table, originName);
			return UpdateTable(table, mode, codUsuario, -1);
		}

		public virtual int QueryUpdateTable(DataTable table, string originName, DbServices.UpdateMode mode)
		{
			return QueryUpdateTable(table, originName, mode, string.Empty);
		}

		public virtual int QueryUpdateTableUnSec(DataTable table, string originName, DbServices.UpdateMode mode, string codUsuario)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdateTable(table, originName, mode, codUsuario);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}
 
		public virtual int QueryUpdateTableUnSec(DataTable table, string originName, DbServices.UpdateMode mode)
		{
			return QueryUpdateTableUnSec(table, originName, mode, string.Empty);
		}

		public virtual int QueryUpdate(DbsQueryUpdateParams updateParams)
		{
			// A negative batch size becomes 1, one row per round trip; 0 passes through.
			int batchSize = updateParams.BatchSize < 0 ? 1 : updateParams.BatchSize;
			return UpdateTable(updateParams.DataTable, DbServices.UpdateMode.All, updateParams.CodUsuario, batchSize);
		}

		[Obsolete("Utilizar agora o método 'QueryUpdateJoin(dataSet, tableName)'", false)]
		public virtual int QueryUpdate(DataSet dataSet, string tableName, bool isJoin)
		{
			// isJoin is ignored; the join save always runs.
			return QueryUpdateJoin(dataSet, tableName);
		}

		[Obsolete("Utilizar agora os métodos 'QueryUpdateUnSec(dataSet, tableName)' ou 'QueryUpdateUnSec(DataTable table)'", false)]
		public virtual int QueryUpdateUnSec(DataSet dataSet, string tableName, bool isJoin)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(dataSet, tableName, isJoin);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		[Obsolete("Utilizar agora os métodos 'QueryUpdate(dataSet, tableName)' ou 'QueryUpdate(DataTable table)'", false)]
		public virtual int QueryUpdate(DataSet dataSet)
		{
			// Saves the first table of the data set with the join behaviour.
			return QueryUpdateJoin(dataSet.Tables[0]);
		}

		[Obsolete("Utilizar agora os métodos 'QueryUpdateUnSec(dataSet, tableName)' ou 'QueryUpdateUnSec(DataTable table)'", false)]
		public virtual int QueryUpdateUnSec(DataSet dataSet)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QueryUpdate(dataSet);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}
		#endregion

		/// <summary>
		/// Waits at most five seconds for the instance lock; if another thread holds it longer,
		/// nothing is cleaned and finalization is not suppressed.
		/// </summary>
		public virtual void Dispose()
		{
			if (!Monitor.TryEnter(this, 5000))
				return;

			try
			{
				CleanUpInstance(false);
			}
			finally
			{
                GC.SuppressFinalize(this);
				Monitor.Exit(this);
			}
		}

		protected virtual void CleanUpInstance(bool finalizing)
		{
			HasCleanUpInstance(finalizing);
		}

		/// <summary>
		/// Closes an open connection, even a borrowed one, and then disposes it when this instance
		/// created it; during finalization a SqlConnection is left untouched. A failed close is
		/// traced with the creation stack. Afterwards factory, connection and transaction are
		/// cleared, so the instance can no longer run queries. Returns whether a close succeeded.
		/// </summary>
		protected bool HasCleanUpInstance(bool finalizing)
		{
			bool open = false;
			var hasSql = finalizing && Connection is SqlConnection;
			if (!hasSql && _connection != null && _connection.State == ConnectionState.Open)
			{
				try
				{
					_connection?.Close();
					open = true;
				}
				catch (Exception cex)
				{
					var msg = "#LeakDbConnection - DBS não descartado via Dispose " + DataServerName + ". Não foi possível fechar a conexão com o Banco de dados";
						
					msg += Environment.NewLine + Stack + cex.Message;
					Trace.Write(msg);
				}
				
				if (_connectionCreated)
				{
					_connection?.Dispose();
					_connection = null;
				}
			}

			_pendingAcceptChanges.Clear();
			if (lastUpdateCommand != null)
				lastUpdateCommand?.Dispose();
			_connection = null;
			_factory = null;
			_transaction = null;
			lastUpdateCommand = null;

            return open;
		}

	    /// <summary>
	    /// Formats "user;process;" and "net;host;ip;" in the old format, or "user#1process#2" and
	    /// "net#3host#4ip" in the new one. The host falls back to the client name and the user to
	    /// the principal's identity; without a principal both are empty.
	    /// </summary>
	    public static string GetLogAuditoriaData(string processName, string username, out string info2, bool newImplementation)
	    {
	        if (SOLRITRAContextManager.Principal == null)
	        {
	            info2 = string.Empty;
	            return string.Empty;
	        }

	        var userName = string.IsNullOrEmpty(username) ? SOLRITRAContextManager.Principal.Identity.Name : username;
	        var NetUser = SOLRITRAContextManager.Principal.NetworkUser;
	        var hostOrClient = string.IsNullOrEmpty(SOLRITRAContextManager.Principal.HostName) ? SOLRITRAContextManager.Principal.ClientName : SOLRITRAContextManager.Principal.HostName;
            var IP = SOLRITRAContextManager.Principal.Ip;

            string processNameWithSplitter = newImplementation ? "{0}#1{1}#2" : "{0};{1};";
	        string infoToReturn = string.Format(processNameWithSplitter, userName, processName);
	        string info2WithSplitter = newImplementation ? "{0}#3{1}#4{2}" : "{0};{1};{2};";
	        info2 = string.Format(info2WithSplitter, NetUser, hostOrClient, IP);

	        return infoToReturn;
	    }

	    public virtual void SetContextInfo(string dataServerInfo = null)
		{
			// Semicolons would break the old format's separators, so they become underscores.
			string processName = string.IsNullOrEmpty(dataServerInfo) ? DataServerName : dataServerInfo.Replace(";", "_");
			SetClientInfo(processName);
		}

		/// <summary>
		/// Sends the first string through DBMS_APPLICATION_INFO.SET_CLIENT_INFO and the second
		/// through DBMS_SESSION.SET_IDENTIFIER, each at most 64 characters. An overlong first
		/// string is rebuilt with only the last dot-separated part of the process name and, if
		/// still too long, cut to 62 characters plus "#2". The connection is opened and closed
		/// around the calls.
		/// </summary>
		protected virtual void SetOracleClientInfo(string processName, bool newImplementation)
		{
			string info2;
			var info1 = GetLogAuditoriaData(processName, _userName, out info2, newImplementation);

			if (String.IsNullOrEmpty(info1))
				return;

			OpenConnection();
			try
			{
				//O Limite para o CLIENT_INFO são de 64 caracteres.
				if (info1.Length > 64)
				{
					string FullProcessName = String.Empty;

					if (!String.IsNullOrEmpty(processName))
					{
						FullProcessName = processName.Split('.').Last();
						info1 = GetLogAuditoriaData(FullProcessName, _userName, out info2, newImplementation);

						if (info1.Length > 64)
							info1 = info1.Substring(0, 62) + "#2";
					}
				}

				if (info2.Length > 64)
					info2 = info2.Substring(0, 64);

				using (DbCommand command = Connection.CreateCommand())
				{
					command.CommandText = "DBMS_APPLICATION_INFO.SET_CLIENT_INFO";
					command.CommandType = CommandType.StoredProcedure;
					command.Transaction = Transaction;

					DbParameter param1 = command.CreateParameter();
					param1.ParameterName = "client_info";
					param1.DbType = DbType.String;
					param1.Value = info1;

					command.Parameters.Add(param1);
					command.ExecuteNonQuery();
				}

				if (!String.IsNullOrEmpty(info2))
				{
					using (DbCommand command = Connection.CreateCommand())
					{
						command.CommandText = "DBMS_SESSION.SET_IDENTIFIER";
						command.CommandType = CommandType.StoredProcedure;
						command.Transaction = Transaction;

						DbParameter param2 = command.CreateParameter();
						param2.ParameterName = "client_id";
						param2.DbType = DbType.String;
						param2.Value = info2;

						command.Parameters.Add(param2);
						command.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				CloseConnection();
			}
		}

        /// <summary>
        /// CONTEXT_INFO takes up to 128 bytes, here ASCII. When too long, the process name is
        /// shortened to its last dot-separated part; if that still exceeds 128, it is cut to 128
        /// minus the second string, the user and four separator characters. Example: a second
        /// string of 40 and a user of 10 characters leave 74 characters of a 100-character process
        /// name, exactly 128 in the new format. If nothing fits, the second string is blanked and
        /// the whole is cut to 127. Unlike the Oracle path, the connection is not opened here.
        /// </summary>
        protected virtual void SetSqlServerClientInfo(string processName, bool newImplementation)
        {
            string info2;
            var info1 = GetLogAuditoriaData(processName, _userName, out info2, newImplementation);

            if (String.IsNullOrEmpty(info1))
                return;

            using (SqlCommand command = new SqlCommand("SET CONTEXT_INFO @p1", Connection as SqlConnection))
            {
                command.Transaction = (SqlTransaction)Transaction;
				// Limite de 128 para o CONTEXT_INFO
				var bytesInfo = Encoding.ASCII.GetBytes(info1 + info2);
				
				if (bytesInfo.Length > 128)
				{
					string FullProcessName = processName.Split('.').LastOrDefault() ?? string.Empty;
					string userName = string.IsNullOrEmpty(_userName) ? SOLRITRAContextManager.Principal.Identity.Name : _userName;
					info1 = newImplementation ? userName + "#1" + FullProcessName + "#2" : userName + ";" + FullProcessName + ";";
					if ((info1 + info2).Length <= 128)
					{
						bytesInfo = Encoding.ASCII.GetBytes(info1 + info2);
					}
					else
					{
						int info2Length = info2.Length;
						int userNameLength = string.IsNullOrEmpty(userName) ? 0 : userName.Length;
						int avLength = 128 - info2Length - userNameLength - 4; //Os 3 char, acrescidos do possível underlying underline.
						if (avLength >= 0)
						{
							if (avLength > FullProcessName.Length)
								avLength = FullProcessName.Length - 4;
							string _processName = FullProcessName.Substring(0, avLength);
							info1 = newImplementation ? userName + "#1" + _processName + "#2" : userName + ";" + _processName + ";";
							bytesInfo = Encoding.ASCII.GetBytes(info1 + info2);
						}
						else
						{
							info1 = newImplementation ? userName + "#1" + FullProcessName + "#2" : userName + ";" + FullProcessName + ";";
							info2 = newImplementation ? " #3 #4" : "; ;";
							var s = info1 + info2;
							if (s.Length > 128)
								s = s.Substring(0, 127);
							bytesInfo = Encoding.ASCII.GetBytes(s);
						}
					}
				}
                command.Parameters.Add("p1", System.Data.SqlDbType.VarBinary).Value = bytesInfo;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Records the process name as the data server name used in SQL comments and error data.
        /// MySQL gets no client info, and every other non-SQL Server database takes the Oracle
        /// path.
        /// </summary>
        public virtual void SetClientInfo(string processName)
		{
			bool newLogImpl = NewLogImplementation();
			_dataServerName = processName;
			if (IsSqlServer)
				SetSqlServerClientInfo(processName, newLogImpl);
			else if (!IsMySql)
				SetOracleClientInfo(processName, newLogImpl);
		}

		private static ConcurrentDictionary<string, bool> _IsNewLog = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Absence of ZLOGPROCESSOS means the new log format; the answer is cached per connection
		/// string for the life of the process.
		/// </summary>
		public virtual bool NewLogImplementation()
		{
			if (!_IsNewLog.ContainsKey(Connection.ConnectionString))
			{
				var result = !TableExists("ZLOGPROCESSOS");
				_IsNewLog.TryAdd(Connection.ConnectionString, result);
			}
			return _IsNewLog[Connection.ConnectionString];
		}

		private static ConcurrentDictionary<string, bool> TableExistence = new ConcurrentDictionary<string, bool>();

		public virtual bool TableExists(String tableName)
		{
			return TableExists(tableName, false);
		}

        /// <summary>
        /// SQL Server looks in sys.tables, MySQL in the current schema, and any other database in
        /// USER_TABLES, which holds the connected Oracle user's own tables.
        /// </summary>
        public bool VerifyExistenceOfTableInDB(string tableName)
        {
            var sql = (IsSqlServer) ? 
                    @"SELECT 1 FROM SYS.TABLES (NOLOCK) WHERE UPPER(NAME) = UPPER(:TBLNAME) /*AND*/" : 
                    (IsMySql) ? @"SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = DATABASE() AND UPPER(TABLE_NAME) = UPPER(:TBLNAME)" :
                    @"SELECT 1 FROM USER_TABLES WHERE UPPER(TABLE_NAME) = UPPER(:TBLNAME)";
            return QueryFind(sql, tableName);
        }

        /// <summary>
        /// Cached per table name and connection string; with addOnlyTablesThatExistsToCache a
        /// missing table is not cached, so a later call checks the database again.
        /// </summary>
        public bool TableExists(string tableName, bool addOnlyTablesThatExistsToCache)
		{
			string cacheDBService = tableName + "_" + Connection.ConnectionString;
			if (TableExistence.ContainsKey(cacheDBService))
			{
				bool result;
				if (TableExistence.TryGetValue(cacheDBService, out result))
					return result;
				else
					return false;
			}
			else
			{
				var result = VerifyExistenceOfTableInDB(tableName);

				if (addOnlyTablesThatExistsToCache)
				{
					if (result)
						TableExistence.TryAdd(cacheDBService, result);
				}
				else
					TableExistence.TryAdd(cacheDBService, result);

				return result;
			}
		}

		/// <summary>
		/// Entries are added only when absent, so as an exception passes through nested calls the
		/// innermost operation's details remain.
		/// </summary>
		protected virtual void AddExceptionInfo(Exception ex, string operationName, string command, object[] parameters)
		{
			if (!ex.Data.Contains(MSG_EXCEPTION_OPERATION))
				ex.Data.Add(MSG_EXCEPTION_OPERATION, operationName);
			if (!ex.Data.Contains(MSG_EXCEPTION_SQL))
				ex.Data.Add(MSG_EXCEPTION_SQL, command);
			if (!ex.Data.Contains(MSG_EXCEPTION_SQLPARAMS))
				ex.Data.Add(MSG_EXCEPTION_SQLPARAMS, parameters != null ? SOLRITRAArray.ArrayToString(parameters) : string.Empty);
			if (!ex.Data.Contains(MSG_EXCEPTION_DATASERVERNAME))
				ex.Data.Add(MSG_EXCEPTION_DATASERVERNAME, DataServerName);
			if (!ex.Data.Contains(MSG_EXCEPTION_TRACEUPDATING))
				ex.Data.Add(MSG_EXCEPTION_TRACEUPDATING, traceUpdating);
			if (!ex.Data.Contains(MSG_EXCEPTION_DBSSTACK))
				ex.Data.Add(MSG_EXCEPTION_DBSSTACK, Stack);
		}

		/// <summary>
		/// The audit-log flag is cached for five minutes and column existence for one day, both
		/// across instances.
		/// </summary>
		private static readonly IRMSCacheService _enabledAuditLogCache = CacheService.CreateTimedCache(typeof(Boolean), "_enabledAuditLogCache", TimeSpan.FromMinutes(5), false, CacheIsolation.NoIsolation, true);
		private static readonly IRMSCacheService _isColumnOnTableCache = CacheService.CreateTimedCache(typeof(String), "_isColumnOnTableCache", TimeSpan.FromDays(1), true, CacheIsolation.NoIsolation, true);

        public virtual bool LogAuditoriaAtivo()
		{
			var cacheKey = "AUDITOLOGDB|" + DatabaseId;
			
			var result = _enabledAuditLogCache.Get<Boolean?>(cacheKey);
			if (!result.HasValue)
			{
				result = DoGetAuditLogEnabledFromDB();
				_enabledAuditLogCache.Put(cacheKey, result);
			}

			return result.Value;
		}

		/// <summary>
		/// In the new format the log is enabled when ZAUDITCONFIG has a row with STATUS 1; in the
		/// old format, when ZLOGPARAMS.LOGATIVO is "S". A missing table means disabled.
		/// </summary>
		private Boolean DoGetAuditLogEnabledFromDB()
		{
			if(NewLogImplementation())
			{
				if (!TableExists("ZAUDITCONFIG"))
					return false;

				return QueryFind("SELECT 1 FROM ZAUDITCONFIG WHERE STATUS = :P1", 1);
			}
			else
			{
				if (!TableExists("ZLOGPARAMS"))
					return false;

				return SOLRITRAConvert.ToString(QueryValue("N", "SELECT LOGATIVO FROM ZLOGPARAMS (NOLOCK)")) == "S";
			}
		}

		/// <summary>
		/// Opens a new connection with the same provider, connection string, server name, user and
		/// read-only intent, without sharing the transaction. Only a ReadUncommitted level on SQL
		/// Server is carried over, and client info is set when the audit log is on. The copy is
		/// returned open.
		/// </summary>
		public virtual IDbServices Clone()
		{
			var newDbServices = new DbServicesBuilder().GetInstance(this.ProviderType, Connection.ConnectionString, DataServerName, _userName,  ApplicationIntentReadOnly);
			newDbServices.OpenConnection();
			
			if (IsSqlServer && TransactionIsolationLevel == RMSDBIsolationLevel.ReadUncommitted)			
				newDbServices.ChangeIsolationLevel(TransactionIsolationLevel);
			
			if (newDbServices.LogAuditoriaAtivo())
				newDbServices.SetClientInfo(DataServerName);

			return newDbServices;
		}

		private void EnableSqlConnectionStatistics()
		{
			if (IsSqlServer && SOLRITRABroker.Params.EnableSqlServerStats)
			{
				var sqlConnection = _connection as SqlConnection;

				if (sqlConnection != null)
					sqlConnection.StatisticsEnabled = true;
			}
		}

		/// <summary>
		/// Returns SqlClient's counters when statistics are enabled, otherwise null.
		/// </summary>
		public virtual IDictionary GetDatabaseStatistics()
		{
			if (IsSqlServer && SOLRITRABroker.Params.EnableSqlServerStats)
			{
				var sqlConnection = _connection as SqlConnection;

				return sqlConnection?.RetrieveStatistics();
			}

			return null;
		}

        /// <summary>
        /// Counted open: only the first call touches the connection, closing a broken one and
        /// opening a closed one, and records the open under StackID. When opening fails with a pool
        /// message, the call site with the most opens is reported and the list cleared. The SQL
        /// pool is then cleared and opening retried once. The count rises even if the connection
        /// was already open.
        /// </summary>
        public virtual void OpenConnection()
		{
			if (_openCount == 0)
			{
				if (_connection.State == ConnectionState.Broken)
					_connection.Close();

				if (_connection.State == ConnectionState.Closed)
				{
					try
					{
						_connection.Open();
						EnableSqlConnectionStatistics();

						ConnectionStacks connectionStack = default(ConnectionStacks);
						connectionStack.Count = 1;
						connectionStack.Stack = Stack;

						ConnectionControlList.AddOrUpdate(StackID, connectionStack, (key, update) =>
						{
							update.Count++;

							return update;
						});
					}
					catch (InvalidOperationException ioex)
					{
						if (ioex.Message.ToUpper().Contains("POOL"))
						{
							if (ConnectionControlList.Count > 0)
							{
								string stackid = string.Empty;
								int maxStack = 0;

								foreach (var key in ConnectionControlList.Keys)
								{
									var connectionStack = ConnectionControlList[key];

									if (connectionStack.Count > maxStack)
									{
										stackid = key;
										maxStack = connectionStack.Count;
									}
								}

								if (!string.IsNullOrEmpty(stackid))
								{
									SOLRITRASnowden.Write(Resources.SLibInvalidOperationException, BuildDataSnowden(stackid), ConnectionControlList[stackid].Stack);
									ConnectionControlList.Clear();
								}
							}
						}

						ClearConnectionPool(_connection);

						if (_connection.State != ConnectionState.Open)
						{
							_connection.Open();
							EnableSqlConnectionStatistics();
						}
					}

					if (_connection.State != ConnectionState.Open && _connection is SqlConnection)
					{
						ClearConnectionPool(_connection);

						_connection.Open();
						EnableSqlConnectionStatistics();
					}
				}
			}
			_openCount++;
		}

		/// <summary>
		/// Builds the pool report and writes each line to Trace; Password and Pwd are stripped from
		/// the connection string, matching keys without regard to case.
		/// </summary>
		public string BuildDataSnowden(string stackid)
		{
			var result = "";
			var ControlText = string.Format(Data1, ConnectionControlList[stackid].Count) + Environment.NewLine;
			Trace.WriteLine(ControlText);
			result += ControlText;

			ControlText = string.Format(Data2, ConnectionControlList.Count.ToString()) + Environment.NewLine;
			Trace.WriteLine(ControlText);
			result += ControlText;

			ControlText = string.Format(Data3, Environment.NewLine + "Não recuperado");
			Trace.WriteLine(ControlText);
			result += ControlText;

			ControlText = string.Format(Data4, Environment.NewLine + "Não recuperado") + Environment.NewLine;
			Trace.WriteLine(ControlText);
			result += ControlText;

			var safeConnectionString = new DbConnectionStringBuilder { ConnectionString = _connection.ConnectionString };
			safeConnectionString.Remove("Password");
			safeConnectionString.Remove("Pwd");
			ControlText = string.Format(Data5, Environment.NewLine + safeConnectionString.ConnectionString) + Environment.NewLine;
			Trace.WriteLine(ControlText);
			result += ControlText;

			return result.ToString();
		}

		/// <summary>
		/// The count never goes below zero, so an extra call at zero still closes the connection;
		/// the StackID entry is removed whole, not decremented.
		/// </summary>
		public virtual void CloseConnection()
		{
			if (_openCount > 0) _openCount--;

			if (_openCount == 0)
			{
				if (_connection.State != ConnectionState.Closed)
					_connection.Close();

				ConnectionStacks connectionStack;

				ConnectionControlList.TryRemove(StackID, out connectionStack);
			}
		}

		#region Transaction
		/// <summary>
		/// Based only on the transaction object, so a transaction given through SetTransaction
		/// counts.
		/// </summary>
		public virtual bool InTransaction
		{
			get
			{
				return (_transaction != null);
			}
		}

		/// <summary>
		/// Only the outermost call begins a transaction, opening the connection first if no one
		/// has. A pool error recreates the connection and retries once; an Oracle error reconnects
		/// on code 3135 and retries once. Pending AcceptChanges from an earlier transaction are
		/// dropped.
		/// </summary>
		public virtual void BeginTransaction()
		{
			if (_transactionCount == 0)
			{
				if (_openCount == 0)
				{
					OpenConnection();
					_transactionOpenedConnection = true;
				}
				try
				{
					_transaction = _connection.BeginTransaction();
				}
				catch (InvalidOperationException ioex)
				{
					HandleInvalidOperationException(ioex, null);
					_transaction = _connection.BeginTransaction();
				}
				catch (OracleException oex)
				{
					HandleDevartException(oex);
					_transaction = _connection.BeginTransaction();
				}
				catch (Exception)
				{
					throw;
				}
				
				_pendingAcceptChanges.Clear();
			}
			_transactionCount++;
		}

		/// <summary>
		/// Only the call that brings the count to zero commits, and it throws when there is no
		/// transaction. A transaction whose Connection is already null is only cleared. Tables
		/// saved in the transaction accept their changes afterwards, and the connection is closed
		/// if BeginTransaction opened it.
		/// </summary>
		public virtual void Commit()
		{
			if (_transactionCount > 0)
				_transactionCount--;

			if (_transactionCount == 0)
			{
				if (_transaction == null)
					throw new ApplicationException(Resources.SLbValidNenhumaTransacaoAbertaCommit);

				if (_transaction.Connection != null) _transaction.Commit();

				_transaction = null;

				foreach (DataTable table in _pendingAcceptChanges)
					table.AcceptChanges();
				if (_transactionOpenedConnection)
				{
					CloseConnection();
					_transactionOpenedConnection = false;
				}
			}
		}

		/// <summary>
		/// Ends the whole transaction at any nesting level and resets the count to zero; with a
		/// count of zero it does nothing. If the provider's rollback throws, the error is traced
		/// and rethrown with the transaction still set.
		/// </summary>
		public virtual void Rollback()
		{
			if (_transactionCount > 0)
			{
				if (_transaction != null)
				{
					if (_transaction.Connection != null)
					{
						try
						{
							_transaction.Rollback();
						}
						catch (Exception ex)
						{

							Trace.WriteLine("Rollback Exception: Houve um problema ao realizar o rollback, tente aumentar o TIMEOUT da conexão ou procure o produto responsável pela execução da query.");
							Trace.WriteLine(string.Format("Rollback Exception Type: {0} || Message: {1}", ex.GetType(), ex.Message));
							throw;
						}
					}

					_transaction = null;
				}

				_pendingAcceptChanges.Clear();

				_transactionCount = 0;

				if (_transactionOpenedConnection)
				{
					CloseConnection();
					_transactionOpenedConnection = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// Returns whether the query yields a row; on a hit the command is cancelled, so the rest
		/// of the result set is not read before the reader closes.
		/// </summary>
		public virtual bool QueryFind(string sqlText, params object[] parameters)
		{
			CountQueryFind++;
			bool skipParser = SkipParser;

			SkipParser = true;
			try
			{
				using (DbCommand cmd = CreateCommand(sqlText, parameters))
				{
					using (DbDataReader reader = cmd.ExecuteReader())
					{
						bool result = reader.Read();
						if (result)
							cmd.Cancel();
						return result;
					}
				}
			}
			catch (Exception ex)
			{
				AddExceptionInfo(ex, "QueryFind", sqlText, parameters);
				throw;
			}
			finally
			{
				SkipParser = skipParser;
			}
		}

		/// <summary>
		/// Fills a throwaway DataSet capped at one record, which InternalFill applies through
		/// TruncateQueryToMaxRecords, and checks for a row.
		/// </summary>
		public virtual bool QueryFindUnSec(string sqlText, params object[] parameters)
		{
			bool skipParser = SkipParser;
			SkipParser = true;
			try
			{
				using (System.Data.DataSet dsRowFind = new System.Data.DataSet())
				{
					SOLRITRADataSetUtils.SetMaxAllowedRecords(dsRowFind, 1);
					SOLRITRADataSetUtils.SetDataServerDataSet(dsRowFind, true);
					QueryFillUnSec(dsRowFind, "QUERYFINDUNSEC", sqlText, parameters);

					return (dsRowFind.Tables[0].Rows.Count > 0);
				}
			}
			finally
			{
				SkipParser = skipParser;
			}
		}

		/// <summary>
		/// Cached for a day per column, table and DatabaseId. Oracle compares the names exactly as
		/// given, MySQL ignores case within the current schema, and other databases check through
		/// sys.columns and OBJECT_ID.
		/// </summary>
		public virtual bool HasColumnInTable(string columnName, string tableName)
		{ 
			string key = columnName + "." + tableName + "|" + DatabaseId;
			bool? result = _isColumnOnTableCache.Get<bool?>(key);
			if (!result.HasValue)
			{
				int count = 0;
				if (IsOracle)
					count = SOLRITRAConvert.ToInt32(QueryValue(0, @"
                    SELECT  COUNT(1)
                    FROM    user_tab_cols
                    WHERE   column_name = :COLUMNNAME
                    AND     table_name = :TABLENAME", columnName, tableName));
				else if (IsMySql)
					count = SOLRITRAConvert.ToInt32(QueryValue(0, @"
                    SELECT  COUNT(1)
                    FROM    INFORMATION_SCHEMA.COLUMNS
                    WHERE   TABLE_SCHEMA = DATABASE()
                    AND     UPPER(COLUMN_NAME) = UPPER(:COLUMNNAME)
                    AND     UPPER(TABLE_NAME) = UPPER(:TABLENAME)", columnName, tableName));
				else
					count = SOLRITRAConvert.ToInt32(QueryValue(0, @"
                    SELECT  COUNT(1)
                    FROM    sys.columns 
                    WHERE   [name] = :COLUMNNAME
                    AND     [object_id] = OBJECT_ID(:TABLENAME)", columnName, tableName));

				result = count > 0;
				_isColumnOnTableCache.Put(key, result);
			}
			return result.GetValueOrDefault();
		}

		public virtual object QueryValueUnSec(object nullValue, string sqlText, params object[] parameters)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;

				return QueryValue(nullValue, sqlText, parameters);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		/// <summary>
		/// A null or DBNull result becomes nullValue.
		/// </summary>
		public virtual object QueryValue(object nullValue, string sqlText, params object[] parameters)
		{
			object result = null;

			try
			{
				result = QueryValueWithoutDefault(sqlText, parameters);

				if (result == null || result == DBNull.Value)
					result = nullValue;
			}
			catch (Exception ex)
			{
				AddExceptionInfo(ex, "QueryValue", sqlText, parameters);
				throw;
			}

			return result;
		}


		/// <summary>
		/// ExecuteScalar returns the first column of the first row, or null when there is no row.
		/// </summary>
		public virtual object QueryValueWithoutDefault(string sqlText, params object[] parameters)
		{
			CountQueryValue++;
			DateTime startDate = DateTime.Now;
			object result = null;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QuerySelect);
			bool skipParser = SkipParser;

			SkipParser = true;

			bool skipSchemaFromProvider = SkipSchemaFromProvider;

			try
			{
				using (DbCommand cmd = CreateCommand(sqlText, parameters))
				{
					result = cmd.ExecuteScalar();
				}
			}
			catch (Exception ex)
			{
				AddExceptionInfo(ex, "QueryValue", sqlText, parameters);
				throw;
			}
			finally
			{
				EndLog(sqlText, ref dataLog, startDate, DateTime.Now, 0, 1);
				SkipParser = skipParser;
				SkipSchemaFromProvider = skipSchemaFromProvider;
			}

			return result;
		}

		/// <summary>
		/// A direct cast unboxes, so T must be exactly the provider's type: an int result cast to
		/// long throws InvalidCastException. QueryValueChangeType converts instead.
		/// </summary>
		public virtual T QueryValueGen<T>(T nullValue, string sqlText, params SOLRITRAParameter[] parameters)
		{
			return (T)QueryValue(nullValue, sqlText, parameters);
		}

		public virtual T QueryValueChangeType<T>(T nullValue, string sqlText, params SOLRITRAParameter[] parameters)
		{
			object value = QueryValue(nullValue, sqlText, parameters);
			T convertedValue = SOLRITRAConvert.ChangeType<T>(value, false);
			return convertedValue;
		}

		/// <summary>
		/// Requires the audit columns in data-changing text and replaces $DATE before running;
		/// lastUpdateCommand is set so errors show the statement with its values.
		/// </summary>
		public virtual int QueryExec(string sqlText, params object[] parameters)
		{
			CountQueryExec++;
			DateTime startDate = DateTime.Now;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QueryExec);
			using (DbCommand cmd = CreateCommand(sqlText, parameters))
			{
				CheckControlColumns(cmd);

				if (_transaction != null)
				cmd.Transaction = _transaction;
				lastUpdateCommand = cmd;
				try
				{				
					int result = doQueryExec(cmd);
					EndLog(sqlText, ref dataLog, startDate, DateTime.Now, result, 0);
					return result;
				}
				catch (Exception ex)
				{
					EndLog(sqlText, ref dataLog, startDate, DateTime.Now, 0, 0);
					AddExceptionInfo(ex, "QueryExec", (cmd != null) ? cmd.CommandText : string.Empty, parameters);
					throw HandledException(ex);
				}
			}			
		}

		/// <summary>
		/// Runs the command as given, with no control-column check and no $DATE replacement.
		/// </summary>
		public virtual int QueryExec(DbCommand command)
		{
			CountQueryExec++;
			DateTime startDate = DateTime.Now;
			string sqlText = command.CommandText;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QueryExec);

			if (_transaction != null)
				command.Transaction = _transaction;

			try
			{
				int result = doQueryExec(command);
				EndLog(sqlText, ref dataLog, startDate, DateTime.Now, result, 0);
				return result;
			}
			catch (Exception ex)
			{
				EndLog(sqlText, ref dataLog, startDate, DateTime.Now, 0, 0);
				AddExceptionInfo(ex, "QueryExec", sqlText, null);
				throw HandledException(ex);
			}
		}

		/// <summary>
		/// With security on, the filter is inserted at the SQL's marker through
		/// InsertFilterCondition before the unsecured run.
		/// </summary>
		public virtual ObjectList<T> QueryDataObject<T>(string sqlText, params object[] parameters) where T : ObjectItem, new()
		{
			var sec = new SOLRITRAExtSecurity(this);
			if(sec.IsSecurityOn())
			{
				var sqlFilter = sec.GetSQLFilter(sqlText, parameters, false);
				sqlText = DbServices.InsertFilterCondition(sqlText, sqlFilter);
			}
			
			return QueryDataObjectUnSec<T>(sqlText, parameters);
		}

		public virtual ObjectList<T> QueryDataObjectUnSec<T>(string sqlText, params object[] parameters) where T : ObjectItem, new()
		{
			using (var cmd = CreateCommand(sqlText, parameters))
			{
				using (var reader = cmd.ExecuteReader())
				{
					using (var dtObj = new DataObjects())
					{
						return dtObj.GetFromReader<T>(reader);
					}
				}
			}
		}

		public virtual DataTable QuerySelect(string tableName, string sqlText, params object[] parameters)
		{
			DateTime startDate = DateTime.Now;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QuerySelect);
			DataTable result = InternalSelect(tableName, sqlText, false, parameters);
			EndLog(sqlText, ref dataLog, startDate, DateTime.Now, result.Rows.Count, result.Columns.Count);
			return result;
		}

		public virtual DataTable QuerySelectUnSec(string tableName, string sqlText, params object[] parameters)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QuerySelect(tableName, sqlText, parameters);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual DataTable QuerySelectWithKey(string tableName, string sqlText, params object[] parameters)
		{
			DateTime startDate = DateTime.Now;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QuerySelect);
			DataTable result = InternalSelect(tableName, sqlText, true, parameters);
			EndLog(sqlText, ref dataLog, startDate, DateTime.Now, result.Rows.Count, result.Columns.Count);
			return result;
		}

		public virtual DataTable QuerySelectWithKeyUnSec(string tableName, string sqlText, params object[] parameters)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				return QuerySelectWithKey(tableName, sqlText, parameters);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		/// <summary>
		/// Creates the table's columns from the schema, resolves origins, and lets extended
		/// security rewrite the SQL, rebinding the command only when the text changed (ignoring
		/// case). It then fills. A pool error reconnects and retries once; any Oracle error
		/// reconnects on 3135 and retries once. The final SQL and fetch time are stored on the
		/// table, and origins are parsed again if the fill added columns.
		/// </summary>
		private DataTable InternalSelect(string tableName, string sqlText, bool includeKey, params object[] parameters)
		{
			CountQuerySelect++;
			using (DbCommand command = CreateCommand(sqlText, parameters))
			{
				DataTable table = CreateTable(tableName, command, false, null);
				DateTime startFetch = DateTime.Now;
				if (IsOracle)
					table.CaseSensitive = true;
				int columnCount = table.Columns.Count;
				if (!SkipParser)
					ParseSQLFields(table, sqlText);

				using (SOLRITRAExtSecurity extSec = new SOLRITRAExtSecurity(this))
				{
					if (extSec.IsSecurityOn())
					{
						string originalSql = sqlText;
						sqlText = ValidateExtendedSecurity(sqlText, parameters, command, table, extSec);
						if (!originalSql.Equals(sqlText, StringComparison.InvariantCultureIgnoreCase))
							UpdateCommand(command, sqlText, parameters);
					}

					using (DbDataAdapter adapter = CreateAdapter(command, false))
					{
						// AddWithKey lets the fill bring the primary key.
						if (includeKey)
							adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
						OpenConnection();
						try
						{
							try
							{
								adapter.Fill(table);
							}
							catch (InvalidOperationException ioex)
							{
								HandleInvalidOperationException(ioex, adapter.SelectCommand);
								adapter.Fill(table);
							}
							catch (SqlException sqlEx)
							{
								try
								{
									if (sqlEx.Number == -2)
										WriteCriticalLog(sqlText);
								}
								catch
								{
								}
								AddExceptionInfo(sqlEx, "InternalSelect", command != null ? command.CommandText : string.Empty, parameters);
								throw sqlEx;
							}
							catch (OracleException oex)
							{
								try
								{
									HandleDevartException(oex);
									adapter.Fill(table);
								}
								catch (OracleException retryEx)
								{
									try
									{
										if (retryEx.Code == 12170)
											WriteCriticalLog(sqlText);
									}
									catch
									{
									}
									AddExceptionInfo(retryEx, "InternalSelect", command != null ? command.CommandText : string.Empty, parameters);
									throw retryEx;
								}
							}
						}
						finally
						{
							CloseConnection();
							UnplugDataAdapterEvents(adapter);
						}
					}

					if (extSec.IsSecurityOn() && extSec.ValidateAfterFill)
						extSec.ValidateTable(ref table);
				}

				table.ExtendedProperties[_SQL] = sqlText;
				DataProps.AddExtendedProperty(table.ExtendedProperties, "##SQLFetch", DateTime.Now - startFetch);
				if (!SkipParser && columnCount != table.Columns.Count)
					ParseSQLFields(table, sqlText);
				return table;
			}
		}

		/// <summary>
		/// Without a command, the connection object is recreated from the same string with Oracle
		/// number mappings reapplied; with one, only the SQL pool is cleared. The connection is
		/// then reopened.
		/// </summary>
		private void HandleInvalidOperationException(InvalidOperationException ioex, DbCommand command)
		{
			CloseConnection();
			if (command == null)
			{
				string connectionString = _connection.ConnectionString;
				_connection.Dispose();
				_connection = _factory.CreateConnection();
				_connection.ConnectionString = connectionString;
				ConfigNumberMappingForOracle();
			}
			else
				ClearConnectionPool(command.Connection);
			OpenConnection();
		}

		private void ClearConnectionPool(DbConnection connection)
		{
			if (connection is SqlConnection)
				SqlConnection.ClearPool((SqlConnection)connection);
		}

		private bool IsOracleInconsistentDatatypes(OracleException oex)
		{
			return oex.Code == 932;
		}

		/// <summary>
		/// Only code 3135 reconnects; callers retry once whatever the code.
		/// </summary>
		private void HandleDevartException(OracleException oex)
		{
			if (oex.Code == 3135)
			{
				CloseConnection();
				OpenConnection();
			}
		}

		/// <summary>
		/// Reuses the table already in the data set; an Oracle table with no columns or only key
		/// columns gets columns from the schema. When the table existed, security works on a
		/// separate schema table so the table is not altered, and copies origins back afterwards.
		/// Explicit start and max values, or those set through SetPagination, bypass the pagination
		/// query; otherwise that query may replace the command. DbDataAdapter.Fill reads all rows
		/// when maxRecords is 0.
		/// </summary>
		private void InternalFill(DataSet dataSet, string tableName, string sqlText, int startRecord, int maxRecords, params object[] parameters)
		{
			CountQueryFill++;
			using (DbCommand command = CreateCommand(sqlText, parameters))
			{
				bool tableCreated = false;
				DataTable table = dataSet.Tables[tableName];
				DateTime startFetch = DateTime.Now;
				if (table == null)
				{
					table = CreateTable(tableName, command, false, null);
					tableCreated = true;
					dataSet.Tables.Add(table);
				}
				else if (IsOracle)
				{
					if (table.Columns.Count == 0 || HasOnlyPkColumns(table))
					{
						CreateColumns(table, command, true);
						tableCreated = true;
					}
				}

				int columnCount = table.Columns.Count;
				if (!SkipParser)
					ParseSQLFields(table, sqlText);

				using (SOLRITRAExtSecurity extSec = new SOLRITRAExtSecurity(this))
				{
					DataTable schemaTable = null;
					if (extSec.IsSecurityOn())
					{
						if (tableCreated)
							schemaTable = table;
						else
						{
							string schemaSQL = null;
							if (table != null && table.ExtendedProperties.ContainsKey(_schemaSql))
								schemaSQL = (string)table.ExtendedProperties[_schemaSql];
							schemaTable = CreateTable(tableName, command, false, schemaSQL);
						}

						string originalSql = sqlText;
						sqlText = ValidateExtendedSecurity(sqlText, parameters, command, schemaTable, extSec);
						if (!originalSql.Equals(sqlText, StringComparison.InvariantCultureIgnoreCase))
							UpdateCommand(command, sqlText, parameters);
					}

					if (IsOracle)
						dataSet.CaseSensitive = true;

					if (UsePagination)
					{
						startRecord = StartRecord;
						maxRecords = MaxRecords;
					}

					SOLRITRAPaginationQuery pagination = new SOLRITRAPaginationQuery(this, dataSet, tableName, sqlText, parameters);
					if (startRecord == 0 && maxRecords == 0)
						if (pagination.Execute())
							UpdateCommand(command, pagination.SQL, pagination.Parameters);

					using (DbDataAdapter adapter = CreateAdapter(command, false))
					{
						if (SOLRITRADataSetUtils.IsDataServerDataSet(dataSet))
							TruncateQueryToMaxRecords(dataSet, command);

						OpenConnection();
						try
						{
							try
							{
								adapter.Fill(dataSet, startRecord, maxRecords, tableName);
							}
							catch (InvalidOperationException ioex)
							{
								HandleInvalidOperationException(ioex, adapter.SelectCommand);
								adapter.Fill(dataSet, startRecord, maxRecords, tableName);
							}
							catch (SqlException sqlEx)
							{
								try
								{
									if (sqlEx.Number == -2)
										WriteCriticalLog(sqlText);
								}
								catch
								{
								}
								AddExceptionInfo(sqlEx, "InternalFill", command != null ? command.CommandText : string.Empty, parameters);
								throw sqlEx;
							}
							catch (OracleException oex)
							{
								try
								{
									// Code 932 becomes an application exception that leaves
									// through this catch without a retry.
									if (IsOracleInconsistentDatatypes(oex))
										throw new SOLRITRAApplicationException(Resources.SLibDataOracleInconsistentDatatypes, oex, SOLRITRAExceptionLevel.Error);

									HandleDevartException(oex);
									adapter.Fill(dataSet, startRecord, maxRecords, tableName);
								}
								catch (OracleException retryEx)
								{
									try
									{
										if (retryEx.Code == 12170)
											WriteCriticalLog(sqlText);
									}
									catch
									{
									}
									AddExceptionInfo(retryEx, "InternalFill", command != null ? command.CommandText : string.Empty, parameters);
									throw retryEx;
								}
							}
						}
						finally
						{
							UnplugDataAdapterEvents(adapter);
							CloseConnection();
						}
					}

					if (pagination.Active)
						pagination.SavePaginationData();

					if (extSec.IsSecurityOn())
					{
						if (!tableCreated)
							extSec.UpdateOriginFromShema(schemaTable, table);
						if (extSec.ValidateAfterFill)
							extSec.ValidateTable(ref table);
					}
				}

				table.ExtendedProperties[_SQL] = sqlText;
				DataProps.AddExtendedProperty(table.ExtendedProperties, "##SQLFetch", DateTime.Now - startFetch);
				if (!SkipParser && columnCount != table.Columns.Count)
					ParseSQLFields(table, sqlText);
			}
		}

		public virtual void QueryFillUnSec(DataSet dataSet, string tableName, string sqlText, int startRecord, int maxRecords, object[] filter)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				QueryFill(dataSet, tableName, sqlText, startRecord, maxRecords, filter);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		/// <summary>
		/// The filter's condition goes into the SQL at its marker, and the remaining elements
		/// become the parameter values.
		/// </summary>
		public virtual void QueryFill(DataSet dataSet, string tableName, string sqlText, int startRecord, int maxRecords, object[] filter)
		{
			sqlText = InsertFilterCondition(sqlText, GetFilterCondition(filter));
			object[] parameters = GetFilterValues(filter);
			DateTime startDate = DateTime.Now;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QuerySelect);
			InternalFill(dataSet, tableName, sqlText, startRecord, maxRecords, parameters);

			EndLog(sqlText, ref dataLog, startDate, DateTime.Now, dataSet.Tables[tableName].Rows.Count, dataSet.Tables[tableName].Columns.Count);
		}

		public virtual void QueryFillUnSec(DataSet dataSet, string tableName, string sqlText, params object[] parameters)
		{
			bool skipSecurity = SkipSecurity;
			try
			{
				SkipSecurity = true;
				QueryFill(dataSet, tableName, sqlText, parameters);
			}
			finally
			{
				SkipSecurity = skipSecurity;
			}
		}

		public virtual void QueryFill(DataSet dataSet, string tableName, string sqlText, params object[] parameters)
		{
			DateTime startDate = DateTime.Now;
			DataTable dataLog = StartLog(startDate, sqlText, Operation.QuerySelect);
			InternalFill(dataSet, tableName, sqlText, 0, 0, parameters);

			EndLog(sqlText, ref dataLog, startDate, DateTime.Now, dataSet.Tables[tableName].Rows.Count, dataSet.Tables[tableName].Columns.Count);
		}

		/// <summary>
		/// The text is formatted here and handed with the values to DbReader.
		/// </summary>
		public virtual DbReader QueryReader(string sqlText, params object[] parameters)
		{
			sqlText = FormatSQL(sqlText);
			DbReader reader = new DbReader(this, sqlText, parameters);
			return reader;
		}

		public virtual void SetUpdateParts(DataTable table, params string[] originNames)
		{
			table.SetUpdateParts( originNames);
		}

		public virtual void SetUpdateOrder(DataRelation relation, int order)
		{
			relation.ExtendedProperties[UpdateOrderExtendedProp] = order;
		}

		/// <summary>
		/// Without an explicit order, a relation's order is the number of child relations minus its
		/// index, so with three relations the first gets 3 and the last 1.
		/// </summary>
		public virtual int GetUpdateOrder(DataRelation relation)
		{
			if (relation.ExtendedProperties.ContainsKey(UpdateOrderExtendedProp))
				return Convert.ToInt32(relation.ExtendedProperties[UpdateOrderExtendedProp]);
			return relation.ParentTable.ChildRelations.Count - relation.ParentTable.ChildRelations.IndexOf(relation);
		}

		/// <summary>
		/// Caps the command at the data set's allowed records, plus one when pagination is enabled.
		/// With 50 and pagination, SQL Server runs "SET ROWCOUNT 51; &lt;sql&gt;; SET ROWCOUNT 0;",
		/// MySQL wraps the query with LIMIT and other databases with rownum. Zero or less leaves
		/// the command alone.
		/// </summary>
		internal void TruncateQueryToMaxRecords(DataSet dataSet, DbCommand command)
		{
			string cmdText = string.Empty;
			int maxRecords = SOLRITRADataSetUtils.GetMaxAllowedRecords(dataSet);
			if (maxRecords > 0)
			{
				if (dataSet.ExtendedProperties.ContainsKey("@PaginationData"))
				{
					var paginationData =
							SOLRITRADataSetUtils.GetPaginationData(dataSet);

					if (paginationData?.Enabled ?? false)
						maxRecords ++;
				}

				if (IsSqlServer)
					cmdText = string.Format("SET ROWCOUNT {0}; {1}; SET ROWCOUNT 0;", maxRecords, command.CommandText);
				else if (IsMySql)
					cmdText = string.Format("SELECT * FROM ({1}) TEMP LIMIT {0}", maxRecords, command.CommandText);
				else
					cmdText = string.Format("SELECT * FROM ({1}) TEMP WHERE rownum <= {0}", maxRecords, command.CommandText);

				command.CommandText = cmdText;
			}
		}

		#region Create Tables and Columns
		private DataTable CreateTable(string tableName, DbCommand command, bool includeKey, string schemaSQL)
		{
			return CreateTableFromSchema(tableName, command, includeKey, schemaSQL);
		}

        /// <summary>
        /// Takes the schema from the table's schema SQL when set, otherwise from the command.
        /// Hidden key columns are skipped unless includeKey, and unnamed columns become Column1,
        /// Column2 and so on. A name already in the table before this call is reused once instead
        /// of added; a name repeated within the schema gets a suffix from RenameColumn. Base table
        /// names are stored on the table.
        /// </summary>
        private void CreateColumns(DataTable table, DbCommand command, bool includeKey)
		{
			if(SkipSchemaFromProvider)
				return;

			List<String> parsedTables = new List<string>();
			SOLRITRASchemaSet schema;
			if (table.ExtendedProperties.ContainsKey(_schemaSql))
				schema = GetSchema((string)table.ExtendedProperties[_schemaSql]);
			else
				schema = GetSchema(command);

			// used to check dup columns.
			ArrayList addedColumns = new ArrayList();
			int unnamedColsCount = 0;

			foreach (SOLRITRASchemaItem row in schema)
			{
				if (!includeKey && row.IsHidden)
					continue;

				string columnName = row.ColumnName;

				if (String.IsNullOrEmpty(columnName))
					columnName = string.Format("Column{0}", ++unnamedColsCount);

				int colIdx = table.Columns.IndexOf(columnName);

				// We have to test all added columns because duplicate names may have different positions.
				addedColumns.Add(table.Columns.Count);

				bool tryRename = false;
				if (colIdx >= 0)
				{
					if (!addedColumns.Contains(colIdx))
					{
						addedColumns.Add(colIdx);
						continue;
					}
					// It will be necessary to rename the existing column
					// to match the new column.
					columnName = RenameColumn(table, columnName);
					tryRename = true;
				}

				DataColumn column = new DataColumn();
				column.ColumnName = columnName;
				column.DataType = row.DataType;

				DataProps.SetProps(column, ColProps.OriginName, Convert.ToString(row.BaseTableName),
						ColProps.OriginalColumnName, Convert.ToString(row.BaseColumnName));

				if (OmitColumn(columnName, tryRename))
					SetOmitColumn(column);

				ImplementsEnableIntegers(row, column);

				table.Columns.Add(column);

				var _origin = Convert.ToString(row.BaseTableName);
				if (!String.IsNullOrEmpty(_origin))
					if (!parsedTables.Contains(_origin))
						parsedTables.Add(_origin);
			}

			if (parsedTables.Count > 0)
				DataProps.SetProps(table, TabProps.BaseTableNames, parsedTables.ToArray());
		}

		/// <summary>
		/// Oracle NUMBER comes back as decimal. With NumericPrecision (held in scale) of 1 to 5 and
		/// NumericScale (held in precision) of 0 the column becomes short, and up to 10 it becomes
		/// int. So NUMBER(8,0) is int and NUMBER(12,0) stays decimal.
		/// </summary>
		private void ImplementsEnableIntegers(SOLRITRASchemaItem row, DataColumn column)
		{
			if (IsOracle)
				//Essa lógica é para resolver o problema do oracle onde não existe int/short
				if (column.DataType == typeof(decimal))
				{
					int scale = row.NumericPrecision;
					int precision = row.NumericScale;

					if (scale > 0)
						if (precision == 0)
							if (scale <= 5)
								column.DataType = typeof(short);
							else if (scale <= 10)
								column.DataType = typeof(int);
				}
		}

		private void SetOmitColumn(DataColumn column)
		{
			DataProps.SetProps(column,
					ColProps.Updatable, false,
					ColProps.AllowColumnSelection, false,
					ColProps.AllowInFilter, false,
					ColProps.AllowInSQL, false);
		}

		/// <summary>
		/// True only for a renamed schema column named CODFILIAL or CODCCUSTO.
		/// </summary>
		private bool OmitColumn(string colName, bool schemaCol)
		{
			return schemaCol && (colName == "CODFILIAL" || colName == "CODCCUSTO");
		}

		/// <summary>
		/// Takes the first free numeric suffix from 1: with A1 present, A becomes A2.
		/// </summary>
		private string RenameColumn(DataTable table, string colName)
		{
			int suffix = 1;
			while (table.Columns.Contains(String.Format("{0}{1}", colName, suffix)))
				suffix++;
			colName += suffix.ToString();
			return colName;
		}
		#endregion

		#region Update Commands
		/// <summary>
		/// True when keys are not wanted and the schema row marks the column hidden; a negative
		/// index means the schema has no IsHidden column.
		/// </summary>
		private bool IgnoreColumn(bool includeKey, int idxIsHidden, DataRow row)
		{
			return !includeKey && idxIsHidden >= 0 && SOLRITRAConvert.ToBoolean(row[idxIsHidden], false);
		}

		/// <summary>
		/// Lists the schema columns coming from originName, aliasing where the result name differs
		/// ("NOME AS NOME1"), or * when none match; the select only gives the command builder its
		/// metadata.
		/// </summary>
		private string GetUpdateSql(SOLRITRASchemaSet schema, string originName)
		{
			StringBuilder fields = new StringBuilder();
			foreach (SOLRITRASchemaItem row in schema)
			{
				if (!String.IsNullOrEmpty(row.BaseTableName))
				{
					if (String.Compare(row.BaseTableName, originName, true) == 0)
					{
						if (fields.Length > 0)
							fields.Append(", ");
						if (String.Compare(row.BaseColumnName, row.ColumnName, true) == 0)
							fields.Append(row.BaseColumnName);
						else
							fields.Append(String.Format("{0} AS {1}", row.BaseColumnName, row.ColumnName));
					}
				}
			}
			string sfields = fields.ToString().Trim();
			string SQL = String.Format("SELECT {0} FROM {1}", String.IsNullOrEmpty(sfields) ? "*" : sfields, originName);
			return SQL;
		}

		private void SetUpdatePartsInTree(DataTable table)
		{
			SetUpdateParts(table, table.TableName);
			foreach (DataRelation childRelation in table.ChildRelations)
				if (childRelation.ChildTable != table)
					SetUpdatePartsInTree(childRelation.ChildTable);
		}

		/// <summary>
		/// Order matters: FormatSQL rewrites the text, then RecoverConnection makes the connection
		/// usable for SQLParser. SQLParser converts named parameters to provider placeholders and
		/// returns their names in order for BindParameters.
		/// </summary>
		private void UpdateCommand(DbCommand command, string sqlText, object[] parameters)
		{
			sqlText = FormatSQL(sqlText);
			RecoverConnection();
			String newSQL;
			ArrayList paramNames;
			SQLParser.Parse(sqlText, out newSQL, out paramNames, this.ProviderType, _connection);

			command.Connection = _connection;
			command.CommandText = newSQL;
			command.CommandTimeout = Timeout;

			BindParameters(command, paramNames, parameters);

			if (InTransaction)
				command.Transaction = Transaction;
		}


		#region Manipulação de conexões

		/// <summary>
		/// A closed connection is opened directly without changing the open count; a broken one
		/// goes through CloseConnection and OpenConnection.
		/// </summary>
		private void RecoverConnection()
		{
			switch (_connection.State)
			{
				case ConnectionState.Closed:
					_connection.Open();
					EnableSqlConnectionStatistics();
					break;
				case ConnectionState.Broken:
					CloseConnection();
					OpenConnection();
					break;
			}
		}
		#endregion
		private DbDataAdapter CreateAdapter(DbCommand command, bool withCommandBuilder)
		{
			return CreateAdapter(command, withCommandBuilder, ConflictOption.CompareAllSearchableValues);
		}

		/// <summary>
		/// The command builder attached to the adapter generates INSERT, UPDATE and DELETE from the
		/// select, and DB2 quotes names with double quotes. OnDataAdapterCreated hooks RowUpdating;
		/// UpdateChanges, InternalSelect and InternalFill unhook it in finally.
		/// </summary>
		private DbDataAdapter CreateAdapter(DbCommand command, bool withCommandBuilder, ConflictOption conflictOption)
		{
			DbDataAdapter adapter = _factory.CreateDataAdapter();
			adapter.SelectCommand = command;

			if (withCommandBuilder)
			{
				DbCommandBuilder builder = _factory.CreateCommandBuilder();
				if (this.DatabaseType == DatabaseType.DB2)
				{
					builder.QuotePrefix = "\"";
					builder.QuoteSuffix = "\"";
				}
				builder.ConflictOption = conflictOption;
				builder.DataAdapter = adapter;
			}
             OnDataAdapterCreated(adapter);
			return adapter;
		}

		public DbParameter CreateParameter()
		{
			return _factory.CreateParameter();
		}

		/// <summary>
		/// With values given, their count must equal the parsed names, so two names and one value
		/// throw ApplicationException; with null, every parameter is DBNull. A parameter whose name
		/// contains CODCOLIGADA is converted to short when possible, keeping the value if
		/// conversion fails. Enums are bound as their underlying number.
		/// </summary>
		private void BindParameters(DbCommand command, ArrayList paramNames, object[] paramValues)
		{
			if (paramValues != null)
				if (paramNames.Count != paramValues.Length)
					throw new ApplicationException(string.Format(Resources.SLibValidQuantidadeParametrosNaoEsperada, command.CommandText, paramValues.Length, paramNames.Count));

			command.Parameters.Clear();
			for (int i = 0; i < paramNames.Count; i++)
			{
				DbParameter parameter = _factory.CreateParameter();
				parameter.ParameterName = (string)paramNames[i];
				if (paramValues == null)
					parameter.Value = DBNull.Value;
				else
				{
					var paramValue = paramValues[i];

					if (parameter.ParameterName.ToUpper().Contains("CODCOLIGADA"))
					{
						if (paramValue != null && paramValue != DBNull.Value && paramValue.GetType() != typeof(short))
						{
							try
							{
								paramValue = Convert.ChangeType(paramValue, typeof(short));
							}
							catch
							{
							}
						}

					}

					if (paramValue != null && paramValue.GetType().BaseType == typeof(Enum))
					{
						parameter.Value = System.Convert.ChangeType(paramValue, Enum.GetUnderlyingType(paramValue.GetType()));
					}
					else
					{
						parameter.Value = paramValue;
					}
					SetParamType(parameter, paramValue);
				}
				command.Parameters.Add(parameter);
			}
		}
		/// <summary>
		/// Strings bind as AnsiString sized by length; on OracleClient the size is the UTF-8 byte
		/// count, so "ação" is 6, not 4, and on Devart a size over 4000 becomes Long. Devart Oracle
		/// binds DateTime as Date and byte arrays over 2000 as LongRaw. Enums with an Int16 or
		/// Int32 underlying type get that type, and unknown types throw ApplicationException.
		/// </summary>
		private void SetParamType(DbParameter param, object paramValue)
		{
            if (paramValue == DBNull.Value || paramValue == null)
                param.Value = DBNull.Value;
            else if (paramValue is String || paramValue is Char)
            {
                param.DbType = DbType.AnsiString;

                //Para o Oracle com Devart, a conversão de caracteres em disco e a serialização da string divergem nas contagens. Então precisamos de calcular o tamanho pelo UTF8.
                if (this.ProviderType == ProviderType.OracleClient && paramValue is string)
                    param.Size = Encoding.UTF8.GetBytes(paramValue as string).Length;
                else
                    param.Size = SOLRITRAConvert.ToString(paramValue, string.Empty).Length;

                if (UseDevart && this.ProviderType == ProviderType.OracleClient && param.Size > 4000)
                    ((OracleParameter)param).OracleDbType = OracleDbType.Long;
            }
            else if (paramValue is Int16)
                param.DbType = DbType.Int16;
            else if (paramValue is Int32)
                param.DbType = DbType.Int32;
            else if (paramValue is Double)
                param.DbType = DbType.Double;
            else if (paramValue is Int64)
                param.DbType = DbType.Int64;
            else if (paramValue is Single)
                param.DbType = DbType.Single;
            else if (paramValue is Boolean)
                param.DbType = DbType.Boolean;
            else if (paramValue is DateTime)
            {
				param.DbType = DbType.DateTime;

                if (this.IsOracle && UseDevart)
                {
                    OracleParameter p = (OracleParameter)param;
                    p.OracleDbType = OracleDbType.Date;
                }
            }
            else if (paramValue is Decimal)
                param.DbType = DbType.Decimal;
			else if (paramValue is byte)
                param.DbType = DbType.Byte;
            else if (paramValue is byte[])
            {
                param.DbType = DbType.Binary;
                if (UseDevart && this.ProviderType == ProviderType.OracleClient && ((byte[])param.Value).Length > 2000)
					((OracleParameter)param).OracleDbType = OracleDbType.LongRaw;
            }
            else if (paramValue is SOLRITRAFormulaDateTime)
                param.DbType = DbType.DateTime;
			else if (paramValue.GetType().BaseType == typeof(Enum))
			{
				Type enumBaseType = Enum.GetUnderlyingType(paramValue.GetType());
				if (enumBaseType == typeof(Int16))
					param.DbType = DbType.Int16;
				if(enumBaseType == typeof(Int32))
					param.DbType = DbType.Int32;
			}
			else
				throw new ApplicationException("DBServices - " + string.Format(Resources.SLibValidTipoParametroDesconhecido, paramValue.GetType().Name));
		}

		private string GetSchemaCacheKey(string SQL)
		{
			return SQL;       
		}

		/// <summary>
		/// The open and close bracket the execution, so the connection closes afterwards unless it
		/// was already open. A pool error reconnects and retries once, and any Oracle error
		/// reconnects on 3135 and retries once.
		/// </summary>
		private int doQueryExec(DbCommand command)
		{
			int AffectedRows = 0;

			OpenConnection();
			try
			{
				try
				{
					AffectedRows = command.ExecuteNonQuery();
				}
				catch (InvalidOperationException ioex)
				{
					HandleInvalidOperationException(ioex, command);
					AffectedRows = command.ExecuteNonQuery();
				}
				catch (OracleException oex)
				{
					HandleDevartException(oex);
					AffectedRows = command.ExecuteNonQuery();
				}
			}
			finally
			{
				CloseConnection();
			}

			return AffectedRows;
		}

		/// <summary>
		/// FillSchema with SchemaType.Source returns the source's column and key metadata without
		/// rows.
		/// </summary>
		internal virtual DataTable GetSchemaExt(DbCommand command)
		{
			// Create a new table
			using (DbDataAdapter adapter = CreateAdapter(command, true))
			using (DataTable schemaTable = new DataTable())
			{
				return adapter.FillSchema(schemaTable, SchemaType.Source);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual DataTable CreateTableFromSchema(string tableName, DbCommand command, bool includeKey)
		{
			return CreateTableFromSchema(tableName, command, includeKey, null);
		}

		/// <summary>
		/// The schema SQL is stored before CreateColumns, which reads it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual DataTable CreateTableFromSchema(string tableName, DbCommand command, bool includeKey, string schemaSQL)
		{
			DataTable table = new DataTable(tableName);

			if (!string.IsNullOrEmpty(schemaSQL))
				SetSchemaSql(table, schemaSQL);
			CreateColumns(table, command, includeKey);
			return table;
		}

		internal virtual SOLRITRASchemaSet GetSchema(DbCommand command)
		{
			return GetSchema(command, false);
		}

		internal virtual SOLRITRASchemaSet GetSchema(DbCommand command, bool ignoreSchemaCache)
		{
			string SQL = command.CommandText;

			SQL = SQL.Replace("/*WHERE*/", "");

			SOLRITRASchemaSet result = null;
			DataTable schemaData = null;

			String cacheKey = string.Empty;

			bool useCache = UseDbSchemaCache && !ignoreSchemaCache && IsOracle;

			if (useCache && SQL.Contains("/*NOCACHE*/"))
			{
				SQL = SQL.Replace("/*NOCACHE*/", "");
				useCache = false;
			}

			command.CommandText = SQL;

			if (useCache)
			{
				//Cache de Schema de Consulta só é utilizado para o Oracle
				if (DbSchemaCache == null)
				{
					int cacheCount = ConfigOptions.Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.TamanhoCacheSchema);
					if (cacheCount <= 0)
						cacheCount = IsOracle ? 3000 : 100;

					DbSchemaCache = CacheService.CreateLimitedSizeCache(typeof(SOLRITRASchemaSet), "DbSchemaCache", cacheCount, CacheIsolation.NoIsolation, true);
				}

				cacheKey = GetSchemaCacheKey(command.CommandText);
				result = DbSchemaCache.Get<SOLRITRASchemaSet>(cacheKey);

				if (result != null)
				{
					return result;
				}
			}
			try
			{
				using (var recordReader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				{
					command.Cancel();
					schemaData = recordReader?.GetSchemaTable();
					if (recordReader != null)
						recordReader.Close();
				}
			}
			catch (Exception e)
			{
				if (this.IsOracle && command.CommandText.ToUpper().Contains("XMLTABLE") && command.CommandText.ToUpper().Contains("XMLTYPE"))
				{
					using (var recordReader = command.ExecuteReader(CommandBehavior.SchemaOnly))
					{
						command.Cancel();
						schemaData = recordReader.GetSchemaTable();
						recordReader.Close();
					}
				}
				else
				{
					AddExceptionInfo(e, "GetSchema", command != null ? command.CommandText : string.Empty, null);
					throw;
				}
			}
			if (schemaData == null)
			{
				String mensagem = "Não foi possível recuperar o schema pelo reader.GetSchemaTable(): {@consulta}";
				SOLRITRATracklog.Warning(LogOption.Default, TargetLog.RmLib.Lib.Host, mensagem, null, new { evento = "GetSchema.SchemaTableIsNull", consulta = command.CommandText });
				SOLRITRASnowden.Write(mensagem, command.CommandText);
				return SOLRITRASchemaSet.Empty;
			}
			if (!schemaData.Columns.Contains(_columnNameDb))
			{
				schemaData.Columns.Add(_columnNameDb);
				foreach (DataRow dr in schemaData.Rows)
					dr[_columnNameDb] = dr["ColumnName"];
			}

			FixColumnNames(schemaData);

			result = new SOLRITRASchemaSet(schemaData);
			if (useCache)
			{
				DbSchemaCache.Put(cacheKey, result);
			}

			return result;
		}

		#endregion

		#region Connection
		[Obsolete("Utilize o método ReloadConnection, pois ele fará a configuração correta em relação ao driver utilizado.")]
		public virtual void SetFactory(DbProviderFactory customFactory)
		{
			_factory = customFactory;
		}

		/// <summary>
		/// The new connection has no connection string until one is assigned.
		/// </summary>
		public virtual void ReloadConnection()
		{
			_factory = CreateFactory(this.ProviderType);
			SetConnection(_factory.CreateConnection());
			_connectionCreated = true;
		}

		/// <summary>
		/// Disposes the previous connection only if this instance owned it and it is a different
		/// object; the new one is treated as borrowed.
		/// </summary>
		public virtual void SetConnection(DbConnection customConnection)
		{
			if (_connection != null && _connectionCreated && _connection != customConnection)
				_connection.Dispose();
			_connection = customConnection;
			_connectionCreated = false;
		}

		/// <summary>
		/// The transaction count is not changed, so a Commit at count zero commits this transaction
		/// at once.
		/// </summary>
		public virtual void SetTransaction(DbTransaction customTransaction)
		{
			_transaction = customTransaction;
		}

		/// <summary>
		/// Changes dialect decisions without changing the factory or connection.
		/// </summary>
		public virtual void SetProviderType(ProviderType providerType)
		{
			_providerType = providerType;
		}

		#endregion

		/// <summary>
		/// UpdateChanges reads it from the change set's extended properties.
		/// </summary>
		public virtual void SetConflictOption(DataTable table, ConflictOption conflictOption)
		{
			table.ExtendedProperties[_conflictOption] = conflictOption;
		}

		public virtual void SetSchemaSql(DataTable table, string sql)
		{
			table.ExtendedProperties[_schemaSql] = sql;
		}

		public void SetSchemaSql(DataTable table, int sqlId)
		{
			var sql = SqlCaching.Instance.GetSQLByID(sqlId);
			table.ExtendedProperties[_schemaSql] = sql;
		}

		public List<String> GetParamNames(int sqlId)
		{
			return GetParamNames(SqlCaching.Instance.GetSQLByID(sqlId));
		}

		public SOLRITRASchemaSet GetSchema(int sqlId)
		{
			var sql = SqlCaching.Instance.GetSQLByID(sqlId);
			return GetSchema(sql);
		}

		public SOLRITRASchemaSet GetSchema(int sqlId, bool ignoreSchemaCache)
		{
			var sql = SqlCaching.Instance.GetSQLByID(sqlId);
			return GetSchema(sql, ignoreSchemaCache);
		}

		public string GetSqlFromId(int sqlId)
		{
			return SqlCaching.Instance.GetSQLByID(sqlId);
		}

		public string GetSqlFileVersion()
		{
			return SqlCaching.Instance.GetSQLVersion();
		}

		[DebuggerHidden]
		[DebuggerNonUserCode]
		public DataTable GetSchemaExt(int sqlId)
		{
			var sql = SqlCaching.Instance.GetSQLByID(sqlId);
			return GetSchemaExt(CreateCommand(sql, null));
		}

		#region Properties

		/// <summary>
		/// MD5 of the creation stack, and the stack itself, both set by PreencheStackTrace.
		/// </summary>
		public string StackID { get; protected set; }
		public string Stack { get; protected set; }

		/// <summary>
		/// The level this instance believes is set; ChangeIsolationLevel updates it after running
		/// SET, and it is not read back from the server.
		/// </summary>
		public RMSDBIsolationLevel TransactionIsolationLevel { get; set; }
		#endregion

		#region New
		public bool ApplicationIntentReadOnly { get; protected set; }

		public virtual Double CountQueryExec { get; protected set; }
		public virtual Double CountQueryValue { get; protected set; }
		public virtual Double CountQueryFind { get; protected set; }
		public virtual Double CountQueryFill { get; protected set; }
		public virtual Double CountQuerySelect { get; protected set; }
		public virtual Double CountQueryUpdate { get; protected set; }

		/// <summary>
		/// Saves counted by CountQueryUpdate are not included.
		/// </summary>
		public virtual double CountDbOperations
		{
			get { return CountQueryExec + CountQueryFill + CountQueryFind + CountQuerySelect + CountQueryValue; }
		}

		public virtual string UserName
		{
			get { return _userName; }
		}
		#endregion

		public virtual string DataServerName
		{
			get { return _dataServerName; }
		}

		public virtual string UpdatePartsExtendedProp
		{
			get { return "@updateParts"; }
		}

		public virtual DbConnection Connection
		{
			get { return _connection; }
		}

		public virtual ProviderType ProviderType
		{
			get { return _providerType; }
		}

		/// <summary>
		/// Decided on every access: SqlClient is SQL Server, OracleClient is Oracle, a connection
		/// string containing "SQLOLEDB" is SQL Server, then DB2 and MySQL. Any other provider, such
		/// as OleDb, Odbc or OracleDataAccess, counts as Oracle.
		/// </summary>
		public virtual DatabaseType DatabaseType
		{
			get
			{
				DatabaseType _databaseType;
				if (this.ProviderType == ProviderType.SqlClient)
					_databaseType = DatabaseType.SqlServer;
				else if (this.ProviderType == ProviderType.OracleClient)
					_databaseType = DatabaseType.Oracle;
				else if (Connection.ConnectionString.Contains("SQLOLEDB"))
					_databaseType = DatabaseType.SqlServer;
				else if (this.ProviderType == ProviderType.DB2)
					_databaseType = DatabaseType.DB2;
				else if (this.ProviderType == ProviderType.MysqlClient)
					_databaseType = DatabaseType.MySql;
				else
					_databaseType = DatabaseType.Oracle;

				return _databaseType;
			}
		}

		public virtual bool IsSqlServer
		{
			get
			{
				return (this.DatabaseType == DatabaseType.SqlServer);
			}
		}

		public virtual bool IsOracle
		{
			get
			{
				return (this.DatabaseType == DatabaseType.Oracle);
			}
		}

        public virtual bool IsOracleNative
        {
            get
            {
                return (this.DatabaseType == DatabaseType.Oracle) && (this.ProviderType == ProviderType.OracleDataAccess);
            }
        }

        public virtual bool IsMySql
		{
			get
			{
				return (this.DatabaseType == DatabaseType.MySql);
			}
		}

        public virtual bool IsDB2
		{
			get
			{
				return (this.DatabaseType == DatabaseType.DB2);
			}
		}

		public virtual DbTransaction Transaction
		{
			get { return _transaction; }
		}
		#region Control Columns

		/// <summary>
		/// Null until configuration is read; the setter overrides configuration.
		/// </summary>
		private bool? _skipControlColumns;

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public bool SkipControlColumns
		{
			get
			{
				if (!_skipControlColumns.HasValue)
				{
					_skipControlColumns = ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.SkipControlColumns);
				}
				return SOLRITRAConvert.ToBoolean(_skipControlColumns, false);
			}
			set
			{
				_skipControlColumns = value;
			}
		}

		#endregion

		#region Auditoria
		/// <summary>
		/// Returns the first AUDITSCHEMANAME of ZAUDITCONFIG, or a fixed default name when there is
		/// none.
		/// </summary>
		public string AuditSchemaName
		{
			get
			{
				string sqlCommand = IsSqlServer ?
						@"SELECT TOP 1 AUDITSCHEMANAME FROM ZAUDITCONFIG (NOLOCK) WHERE 1 = 1"
						: IsMySql ? @"SELECT AUDITSCHEMANAME FROM ZAUDITCONFIG LIMIT 1"
						: @"SELECT AUDITSCHEMANAME FROM ZAUDITCONFIG WHERE ROWNUM = 1";

				string schemaName = (string)QueryValue("TOTVSAUDIT", sqlCommand);

				return schemaName;
			}
		}
		#endregion

		private void WriteCriticalLog(string exMessage)
		{
			SOLRITRASnowden.Write(string.Format("Ocorreu um timeout ao executar o comando abaixo. Provavelmente alguma tabela do comando foi bloqueada por outra operação. {0}", Environment.NewLine + exMessage));
		}

		#region Events

		public event RowUpdatingEventHandler RowUpdating;
        public event DataAdapterCreatedEventHandler DataAdapterCreated;

        /// <summary>
        /// RowUpdating lives on the provider adapter types, not on DbDataAdapter, so the handler is
        /// hooked per provider; MySQL and DB2 adapters get no handler. DataAdapterCreated then lets
        /// subscribers adjust the adapter.
        /// </summary>
        private void OnDataAdapterCreated(DbDataAdapter adapter) {
            switch (ProviderType) {
                case ProviderType.OleDb:
                    ((OleDbDataAdapter)adapter).RowUpdating += OnDbRowUpdating;
                    break;
                case ProviderType.SqlClient:
                    ((SqlDataAdapter)adapter).RowUpdating += OnDbRowUpdating;
                    break;
				case ProviderType.OracleClient:
					if (adapter.GetType() == typeof(OracleDataAdapter))
						((OracleDataAdapter)adapter).RowUpdating += OnDbRowUpdating;
					else
						((System.Data.OracleClient.OracleDataAdapter)adapter).RowUpdating += OnDbRowUpdating;
					break;
            }
            if (DataAdapterCreated != null)
                DataAdapterCreated(this, new DataAdapterCreatedEventArgs(adapter));
        }

        private void UnplugDataAdapterEvents(DbDataAdapter adapter) {
            switch (ProviderType) {
                case ProviderType.OleDb:
                    ((OleDbDataAdapter)adapter).RowUpdating -= OnDbRowUpdating;
                    break;
                case ProviderType.SqlClient:
                    ((SqlDataAdapter)adapter).RowUpdating -= OnDbRowUpdating;
                    break;
				case ProviderType.OracleClient:
					if (adapter.GetType() == typeof(OracleDataAdapter))
						((OracleDataAdapter)adapter).RowUpdating -= OnDbRowUpdating;
					else
						((System.Data.OracleClient.OracleDataAdapter)adapter).RowUpdating -= OnDbRowUpdating;
					break;
            }
        }

		/// <summary>
		/// Runs before each row's generated command. It adds control columns unless they are
		/// skipped (a blank user name throws) and remembers the command for error messages. It then
		/// writes a trace when TraceRowUpdating is on and raises RowUpdating.
		/// </summary>
		private void OnDbRowUpdating(object sender, RowUpdatingEventArgs args)
		{
			if (!SkipControlColumns)
			{
				if (string.IsNullOrEmpty(_userName))
					SOLRITRAException.Throw(Resources.SLibMsgErrorBlankUserNameControlColumns);
				AddControlColumns(args.Command as DbCommand);
			}

			lastUpdateCommand = args.Command as DbCommand;

			traceUpdating = string.Empty;

			if (TraceRowUpdating)
			{
				traceUpdating = DoTraceRowUpdating(sender, args);
				try
				{
					Trace.WriteLine(traceUpdating);
				}
				catch
				{
					// Nunca deve causar a parada de execução do programa
				}
			}

			if (RowUpdating != null)
				RowUpdating(sender, args);
		}

		/// <summary>
		/// SQL Server's style 120 conversion drops milliseconds from GETDATE; Oracle uses SYSDATE
		/// and MySQL NOW(). Returns the expression used.
		/// </summary>
		private string FixDate(DbCommand command)
		{
			string newDate = "CONVERT ( DATETIME, CONVERT ( VARCHAR, GETDATE(), 120) )";

			if (IsOracle)
				newDate = "SYSDATE";
			else if (IsMySql)
				newDate = "NOW()";

			command.CommandText = command.CommandText.Replace(sDate, newDate);

			return newDate;
		}

		private void ThrowControlColumnException(string controlColumn)
		{
			SOLRITRAException.Throw(string.Format(Resources.SLibMsgErrorControlColumn, controlColumn), DbServices.sErrorCodeControlColumn);
		}
		/// <summary>
		/// Statements containing BEGIN, EXEC, DELETE, ALTER, DROP, CALL or TRUNCATE, or both CREATE
		/// and INDEX, anywhere in the text and ignoring case, are exempt. Others need a user name
		/// and the modifier columns, and INSERTs also the creator columns, all checked as
		/// substrings. $DATE is replaced even when the checks are skipped.
		/// </summary>
		private void CheckControlColumns(DbCommand command)
		{
			if(!SkipControlColumns)
			{
				string commandText = command.CommandText;

				if (commandText.IndexOf("BEGIN", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("EXEC", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("DELETE", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("ALTER", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("DROP", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("CALL", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& commandText.IndexOf("TRUNCATE", StringComparison.InvariantCultureIgnoreCase) <= -1
						&& !(commandText.IndexOf("CREATE", StringComparison.InvariantCultureIgnoreCase) > -1 && commandText.IndexOf("INDEX", StringComparison.InvariantCultureIgnoreCase) > -1))
				{
					if (string.IsNullOrEmpty(_userName))
						SOLRITRAException.Throw(Resources.SLibMsgErrorBlankUserNameControlColumns);

					if (IsInsert(commandText))
					{
						if (commandText.IndexOf(sColDateCreate, StringComparison.InvariantCultureIgnoreCase) == -1)
							ThrowControlColumnException(sColDateCreate);
						if (commandText.IndexOf(sColUserCreator, StringComparison.InvariantCultureIgnoreCase) == -1)
							ThrowControlColumnException(sColUserCreator);
					}
					if (commandText.IndexOf(sColDateModify, StringComparison.InvariantCultureIgnoreCase) == -1)
						ThrowControlColumnException(sColDateModify);
					if (commandText.IndexOf(sColUserModify, StringComparison.InvariantCultureIgnoreCase) == -1)
						ThrowControlColumnException(sColUserModify);
				}
			}
			
			FixDate(command);
		}

		/// <summary>
		/// True when the trimmed text starts with INSERT followed by whitespace, or when INSERT
		/// appears anywhere with whitespace on both sides, as in "UPDATE T SET A=1;\nINSERT INTO U
		/// ...".
		/// </summary>
		private bool IsInsert(string text)
		{
			var validStarts = new List<string> { " ", "\n", "\t", "\r" };

			foreach (var start in validStarts)
			{
				if (text.TrimStart().IndexOf("INSERT" + start, StringComparison.InvariantCultureIgnoreCase) == 0)
					return true;

				foreach (var finish in validStarts)
				{
					if (text.IndexOf(finish + "INSERT" + start, StringComparison.InvariantCultureIgnoreCase) > -1)
						return true;
				}
			}

			return false;
		}

		private void AddControlColumns(DbCommand command)
		{
			if (command != null)
			{
				bool addColumn = false;
				string newText = command.CommandText;
				string shiftName = "@";
				string prefixName = "[";
				string suffixName = "]";
				string newDate = FixDate(command);
				string addedColumns = string.Empty;

				if (IsOracle)
				{
					shiftName = ":";
					prefixName = string.Empty;
					suffixName = string.Empty;
				}

				if (command.CommandText.StartsWith("INSERT", StringComparison.InvariantCultureIgnoreCase))
				{
					foreach (string column in controlColumns)
					{
						if (newText.IndexOf(column, StringComparison.InvariantCultureIgnoreCase) == -1)
						{
							addColumn = true;
							newText = newText.Insert(newText.IndexOf(')'), String.Format(", {0}{1}{2}", prefixName, column, suffixName));
							addedColumns += column;
							if (column == sColDateCreate || column == sColDateModify)
								newText = newText.Insert(newText.LastIndexOf(')'), String.Format(", {0}", newDate));
							else
								newText = newText.Insert(newText.LastIndexOf(')'), String.Format(", {1}{0}", column, shiftName));
						}
					}

					if (addColumn)
					{
						command.CommandText = newText;
						AddParameters(command, true, addedColumns);
					}
				}
				else if (command.CommandText.StartsWith("UPDATE", StringComparison.InvariantCultureIgnoreCase))
				{
					string[] parts = newText.Split(new string[] { " WHERE " }, System.StringSplitOptions.None);
					foreach (string column in controlColumns)
					{
						if (parts[0].IndexOf(column) == -1 && column != sColDateCreate && column != sColUserCreator)
						{
							addColumn = true;
							addedColumns += column;
							if (column == sColDateCreate || column == sColDateModify)
								parts[0] += String.Format(", {0}{1}{2} =  {3}", prefixName, column, suffixName, newDate);
							else
								parts[0] += String.Format(", {0}{1}{2} =  {3}{1}", prefixName, column, suffixName, shiftName);
						}
					}
					if (addColumn)
					{
						command.CommandText = String.Join(" WHERE ", parts);
						AddParameters(command, false, addedColumns);
					}
				}
			}
		}

		/// <summary>
		/// Gives user parameters the current user: existing ones named after the modifier column,
		/// or after the creator column on inserts. It then adds parameters for the user columns
		/// AddControlColumns appended. On Oracle the parameter names carry no prefix.
		/// </summary>
		private void AddParameters(DbCommand command, bool insertParameters, string addedColumns)
		{
			string shiftName = "@";
			if (IsOracle)
				shiftName = string.Empty;

			foreach (DbParameter param in command.Parameters)
			{
				if (param.ParameterName == String.Format("{0}{1}", shiftName, sColUserModify) ||
						(param.ParameterName == String.Format("{0}{1}", shiftName, sColUserCreator) & insertParameters))
					param.Value = _userName;
			}

			foreach (string column in controlUserColumns)
			{
				if (addedColumns.Contains(column))
				{
					if (insertParameters || column != sColUserCreator)
					{
						DbParameter param;

						if (!command.Parameters.Contains(string.Format("{0}{1}", shiftName, column)))
						{
							param = _factory.CreateParameter();
							param.ParameterName = string.Format("{0}{1}", shiftName, column);
						}
						else
							param = command.Parameters[string.Format("{0}{1}", shiftName, column)];

						param.Value = _userName;
						command.Parameters.Add(param);
					}
				}
			}
		}

		/// <summary>
		/// Skips deleted rows. Fills creator user and date only when empty, always overwrites
		/// modifier user and date, and uses one server timestamp for all rows. The creator user
		/// comes from _userName, the modifier from userName when given.
		/// </summary>
		private void AddControlColumnsValues(DataTable table, string userName)
		{
            if (string.IsNullOrEmpty(userName))
				userName = _userName;
			DateTime dateTimeNow = ServerNow();
			foreach (DataRow row in table.Rows)
			{
				if (row.RowState != DataRowState.Deleted)
				{
					if (table.Columns.Contains(DbServices.sColUserCreator))
					{
						if (row[DbServices.sColUserCreator] == DBNull.Value)
							row[DbServices.sColUserCreator] = _userName;
					}

					if (table.Columns.Contains(DbServices.sColDateCreate))
					{
						if (row[DbServices.sColDateCreate] == DBNull.Value)
							row[DbServices.sColDateCreate] = dateTimeNow;
					}

					if (table.Columns.Contains(DbServices.sColUserModify))
						row[DbServices.sColUserModify] = userName;
					if (table.Columns.Contains(DbServices.sColDateModify))
						row[DbServices.sColDateModify] = dateTimeNow;
				}
			}
		}

		/// <summary>
		/// Lists only parameters whose value text is not empty.
		/// </summary>
		private string DoTraceRowUpdating(object sender, RowUpdatingEventArgs args)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("RowUpdating:\n");
			string parameters = "";
			if (args.Command != null)
			{
				foreach (DbParameter param in args.Command.Parameters)
				{
					if (param.Value.ToString() != "")
						parameters += param.SourceColumn + ": " + param.ParameterName + " = " + param.Value.ToString() + ", ";
				}
				sb.Append("\n" + args.Command.CommandText + "\n");
			}
			sb.Append("Parameters: " + parameters + "\n");
			sb.Append("UpdateStatus: " + args.Status.ToString() + "\n");
			sb.Append("StatementType: " + args.StatementType.ToString() + "\n");
			if (args.Errors != null)
				sb.Append(Resources.SLibValidErro + String.Format(": {0}\n{1}\n{2}", args.Errors.Message, args.Errors.Source, args.Errors.StackTrace));
			sb.Append("\n");
			return sb.ToString();
		}

		/// <summary>
		/// On by default, so unless turned off each row update writes a trace line.
		/// </summary>
		public bool TraceRowUpdating { get; set; } = true;
		#endregion

		#region IRMSEligibleTransaction Members
		public virtual SOLRITRAElectionStatuses CurrentElectionStatus
		{
			get;
			set;
		}

		/// <summary>
		/// Each participant raises the needed count; when commit plus rollback votes equal it, the
		/// election runs. The counters are not reset afterwards.
		/// </summary>
		public virtual int NumberOfNeededVotes
		{
			get;
			private set;
		}

		public virtual int NumberOfVotesToCommit
		{
			get;
			private set;
		}

		public virtual int NumberOfVotesToRollback
		{
			get;
			private set;
		}

		/// <summary>
		/// A writer lock with an effectively unlimited wait serializes vote changes.
		/// </summary>
		readonly ReaderWriterLock locker = new ReaderWriterLock();
		public virtual void IncreaseNumberOfNeededVotes()
		{
			try
			{
				locker.AcquireWriterLock(Int32.MaxValue);
				NumberOfNeededVotes = NumberOfNeededVotes + 1;
			}
			finally
			{
				locker.ReleaseWriterLock();
			}
		}

		public virtual void VoteCommit()
		{
			Vote(SOLRITRAVoteOptions.Commit);
		}

		public virtual void VoteRollback()
		{
			Vote(SOLRITRAVoteOptions.Rollback);
		}

		private void Vote(SOLRITRAVoteOptions voteContent)
		{
			try
			{
				locker.AcquireWriterLock(Int32.MaxValue);

				IncreaseVotesSummary(voteContent);

				if (ReachedNumberOfNeededVotes)
					InquiryElection();
				else
					CurrentElectionStatus = SOLRITRAElectionStatuses.WaitingForPendingVotes;
			}
			finally
			{
				locker.ReleaseWriterLock();
			}
		}

		private void IncreaseVotesSummary(SOLRITRAVoteOptions voteContent)
		{
			if (voteContent == SOLRITRAVoteOptions.Commit)
				NumberOfVotesToCommit = NumberOfVotesToCommit + 1;
			else
				NumberOfVotesToRollback = NumberOfVotesToRollback + 1;
		}

		private bool ReachedNumberOfNeededVotes
		{
			get
			{
				return NumberOfNeededVotes == NumberOfVotesToCommit + NumberOfVotesToRollback;
			}
		}

		/// <summary>
		/// A single rollback vote rolls back; otherwise the transaction commits.
		/// </summary>
		private void InquiryElection()
		{
			bool hasPoundingVotes = NumberOfVotesToRollback > 0;

			if (hasPoundingVotes)
			{
				Rollback();
				CurrentElectionStatus = SOLRITRAElectionStatuses.Rollbacked;
			}
			else
			{
				Commit();
				CurrentElectionStatus = SOLRITRAElectionStatuses.Commited;
			}
		}
		#endregion


		#region paginar query
		/// <summary>
		/// Set by SetPagination; when on, InternalFill takes StartRecord and MaxRecords from here
		/// instead of from its arguments.
		/// </summary>
		public virtual bool UsePagination { get; private set; }
		public virtual int StartRecord { get; private set; }

		public virtual int MaxRecords { get; private set; }

		/// <summary>
		/// Esse método foi criado para resolver o problema de paginação do FrameHTML. Será removido em breve.
		/// </summary>
		[Obsolete("Esse método foi criado para resolver o problema de paginação do FrameHTML. Será removido em breve.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetPagination(bool active, int startRecord, int maxRecords)
		{
			UsePagination = active;
			StartRecord = startRecord;
			MaxRecords = maxRecords;
		}


		/// <summary>
		/// Esse método foi criado para resolver o problema de paginação do FrameHTML. Será removido em breve.
		/// </summary>
		[Obsolete("Esse método foi criado para resolver o problema de paginação do FrameHTML. Será removido em breve.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ResetPagination()
		{
			UsePagination = false;
			StartRecord = 0;
			MaxRecords = 0;
		}
		#endregion
	}
}
