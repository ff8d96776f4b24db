/*
 * Runs the DbServices entity operations through Dapper on the DbServices connection. The SQL is
 * either built from a class map by an SqlBuilder or passed in by the caller. The dialect is read
 * from the DbServices provider on every access, and each dialect type gets one SqlBuilder, cached
 * in a static dictionary shared by all adapter instances. Every command goes through Run, which
 * opens the DbServices connection before the command and closes it afterwards. The command uses
 * the DbServices transaction only when useDbsTransaction is set, and the DbServices timeout only
 * when it is positive. Insert fills in generated keys in one of two ways, chosen by dialect flags:
 * from a sequence read before the INSERT, or from the scalar the INSERT itself returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Dapper;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// ORM do DbServices sobre o Dapper: executa na conexão (e, se pedido, na transação) do DbServices as
    /// sentenças geradas pelo <see cref="SqlBuilder"/> a partir dos mapeamentos, ou as informadas pelo chamador.
    /// O dialeto segue o provider do DbServices.
    /// </summary>
    public class SOLRITRADapperORMAdapter : IRMSBaseORMAdapter
    {
        /// <summary>
        /// Keyed by the runtime type of the dialect, and each builder holds a DapperConfiguration
        /// for that dialect. Because every dialect below is a single static instance, one key
        /// always matches one dialect object.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ISqlBuilder> Builders = new ConcurrentDictionary<Type, ISqlBuilder>();
        /// <summary>
        /// One dialect object per database, shared by every adapter and handed out by Dialect.
        /// </summary>
        private static readonly ISqlDialect SqlServer = new SqlServerDialect();
        private static readonly ISqlDialect Oracle = new OracleDialect();
        private static readonly ISqlDialect MySql = new MySqlDialect();

        private readonly IDbServices _dbs;
        private readonly bool _useDbsTransaction;

        /// <param name="dbs">DbServices dono da conexão.</param>
        /// <param name="useDbsTransaction">Executa os comandos na transação aberta no DbServices.</param>
        public SOLRITRADapperORMAdapter(IDbServices dbs, bool useDbsTransaction)
        {
            _dbs = dbs ?? throw new ArgumentNullException("dbs");
            // Stored once; Transaction reads it on each command to decide whether the DbServices
            // transaction is passed along.
            _useDbsTransaction = useDbsTransaction;
        }

        #region Dialeto e SQL

        /// <summary>
        /// Dialeto do banco do DbServices (o provider pode ser trocado depois da criação).
        /// </summary>
        public ISqlDialect Dialect
        {
            get
            {
                // Evaluated on every read rather than cached, so a provider change on the
                // DbServices takes effect on the next command.
                switch (_dbs.ProviderType)
                {
                    case ProviderType.MysqlClient:
                        return MySql;
                    case ProviderType.SqlClient:
                        return SqlServer;
                    case ProviderType.OracleClient:
                    case ProviderType.OracleDataAccess:
                        return Oracle;
                }
                // Any other provider falls back on IsSqlServer, and anything that is not SQL
                // Server ends up with the Oracle dialect, for example ':' as parameter prefix and
                // sequence-based keys.
                return _dbs.IsSqlServer ? SqlServer : Oracle;
            }
        }

        public ISqlBuilder SqlBuilder
        {
            get
            {
                ISqlDialect dialect = Dialect;
                // The factory captures the dialect read just above. ConcurrentDictionary may run
                // the factory more than once under contention but keeps a single builder per
                // dialect type.
                return Builders.GetOrAdd(dialect.GetType(), t => new SqlBuilder(new DapperConfiguration(dialect)));
            }
        }

        /// <summary>
        /// Explicit implementation keeps this property apart from object.GetType().
        /// </summary>
        SOLRITRAOrmAdapterType IRMSBaseORMAdapter.GetType
        {
            get { return SOLRITRAOrmAdapterType.Dapper; }
        }

        private IClassMapper GetMap<T>() where T : IRMSORMDataModel
        {
            // The map is resolved through the builder's DapperConfiguration, whose cache is keyed
            // by entity type, so the first call per entity does the assembly scan and later calls
            // reuse it.
            return SqlBuilder.Configuration.GetMap<T>();
        }

        #endregion

        #region Execução

        private IDbTransaction Transaction
        {
            // With useDbsTransaction false, null is passed, so commands do not enlist in a
            // transaction the DbServices may have open.
            get { return _useDbsTransaction ? _dbs.Transaction : null; }
        }

        private int? CommandTimeout
        {
            // A timeout of zero or less becomes null, which leaves Dapper's command timeout at the
            // provider default.
            get { return _dbs.Timeout > 0 ? (int?)_dbs.Timeout : null; }
        }

        /// <summary>
        /// Abre a conexão do DbServices (contagem de aberturas dele) durante a ação.
        /// </summary>
        private TResult Run<TResult>(Func<IDbConnection, TResult> action)
        {
            // Each command opens and then closes the connection, with the close in finally so that
            // it also runs when the command throws.
            _dbs.OpenConnection();
            try
            {
                // The action has to finish all reading here, because the connection is closed as
                // soon as it returns.
                return action(_dbs.Connection);
            }
            finally
            {
                _dbs.CloseConnection();
            }
        }

        private static DynamicParameters ToParameters(object entity, IDictionary<string, object> extra)
        {
            // The entity serves as the Dapper parameter template, so its properties become
            // parameters. The extra values are added after it, for keys read from a sequence and
            // for CURRENTUSER.
            DynamicParameters parameters = new DynamicParameters(entity);
            if (extra != null)
                foreach (KeyValuePair<string, object> parameter in extra)
                    parameters.Add(parameter.Key, parameter.Value);
            return parameters;
        }

        private static DynamicParameters ToParameters(IDictionary<string, object> parameters)
        {
            // A null dictionary stays null, so Dapper runs the command with no parameters.
            return parameters == null ? null : parameters.ToDynamicParameters();
        }

        private IEnumerable<T> Query<T>(string sql, object parameters)
        {
            // ToList materializes the rows while the connection is still open, before Run closes
            // it.
            return Run(c => c.Query<T>(sql, parameters, Transaction, true, CommandTimeout).ToList());
        }

        private int Execute(string sql, object parameters)
        {
            return Run(c => c.Execute(sql, parameters, Transaction, CommandTimeout));
        }

        private static string CurrentUser
        {
            get
            {
                var principal = SOLRITRAContextManager.Principal;
                // The context principal's name is used, with DbServices.sSystemUser used instead
                // when there is no principal or no identity.
                return principal == null || principal.Identity == null ? DbServices.sSystemUser : principal.Identity.Name;
            }
        }

        #endregion

        #region Consulta

        public T Get<T>(object id) where T : IRMSORMDataModel
        {
            IClassMapper map = GetMap<T>();
            // Only mapped keys that are not ignored take part. A map with no such key is rejected
            // below.
            List<IPropertyMap> keys = map.Properties.Where(p => p.KeyType != KeyType.NotAKey && !p.Ignored).ToList();
            if (keys.Count == 0)
                throw new SOLRITRAApplicationException("Não foi mapeado nenhum campo chave.", false);

            IDictionary<string, object> parameters = new Dictionary<string, object>();
            // With exactly one key and a scalar id, the id is bound to that key. For example,
            // Get<T>(42) with key "Id" gives {Id: 42}. Otherwise the id is used as a name/value
            // dictionary, or its property values are read through ReflectionHelper.
            IDictionary<string, object> idValues = keys.Count == 1 && !(id is IDictionary<string, object>) && IsScalar(id)
                ? new Dictionary<string, object> { { keys[0].Name, id } }
                : (id as IDictionary<string, object> ?? ReflectionHelper.GetObjectValues(id));

            List<string> where = new List<string>();
            foreach (IPropertyMap key in keys)
            {
                object value;
                // Every key has to be present in idValues, and entries that do not name a key are
                // ignored.
                if (!idValues.TryGetValue(key.Name, out value))
                    throw new ArgumentException(string.Format("Valor da chave '{0}' não informado.", key.Name), "id");
                where.Add(key.GetFormattedcolumnName(Dialect, false) + " = " + parameters.AddNewParameterAndNameIt(key.Name, value, Dialect));
            }

            // The WHERE clause is one "column = parameter" per key, joined with AND.
            string sql = SqlBuilder.Select(map) + " WHERE " + string.Join(" AND ", where);
            // SingleOrDefault throws when more than one row matches and returns default(T) when
            // none does.
            return Query<T>(sql, ToParameters(parameters)).SingleOrDefault();
        }

        private static bool IsScalar(object value)
        {
            // Null counts as scalar, so with a single key a null id becomes {key: null} instead of
            // going through reflection.
            return value == null || value is string || value is Guid || value is DateTime || value.GetType().IsPrimitive || value is decimal;
        }

        public T Get<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            // The whole result is read by Query, and only the first row is kept.
            return Query<T>(sql, ToParameters(parameters)).FirstOrDefault();
        }

        public T GetValue<T>(string sql, IDictionary<string, object> parameters) where T : struct, IConvertible
        {
            object value = Run(c => c.ExecuteScalar(sql, ToParameters(parameters), Transaction, CommandTimeout));
            // A null or DBNull result gives default(T), for example 0 for int. Any other value is
            // converted by SOLRITRAConvert.ChangeType.
            return value == null || value == DBNull.Value ? default(T) : SOLRITRAConvert.ChangeType<T>(value, false);
        }

        /// <summary>
        /// Todas as linhas da entidade; <paramref name="parameters"/> filtra por igualdade (propriedade = valor).
        /// </summary>
        public IEnumerable<T> GetAll<T>(IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            IDictionary<string, object> queryParameters;
            string sql = SelectWhere(GetMap<T>(), parameters, out queryParameters);
            return Query<T>(sql, ToParameters(queryParameters));
        }

        public IEnumerable<T> GetAll<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            return Query<T>(sql, ToParameters(parameters));
        }

        public IEnumerable<T> GetPage<T>(int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            IDictionary<string, object> queryParameters;
            string sql = SelectWhere(GetMap<T>(), parameters, out queryParameters);
            // queryParameters is handed to SelectPaged before it is converted, so anything
            // SelectPaged adds to it is sent with the query.
            sql = SqlBuilder.SelectPaged(sql, page, resultsPerPage, queryParameters);
            return Query<T>(sql, ToParameters(queryParameters));
        }

        public IEnumerable<T> GetPage<T>(string sql, int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            // A copy of the caller's dictionary, with null treated as empty, so that additions
            // made by SelectPaged do not reach the caller's instance.
            IDictionary<string, object> queryParameters = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            sql = SqlBuilder.SelectPaged(sql, page, resultsPerPage, queryParameters);
            return Query<T>(sql, ToParameters(queryParameters));
        }

        public IEnumerable<T> GetList<T>(string[] fieldsToShow, string[] fieldsOrder, NameValueCollection filterValues, int firstResult, int maxResults, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            IDictionary<string, object> queryParameters;
            string sql = SqlBuilder.SqlSelectFieldsAndOrdered(GetMap<T>(), fieldsToShow, fieldsOrder, filterValues, out queryParameters);
            // Caller parameters are written after the generated filter parameters, so a name used
            // by both takes the caller's value.
            if (parameters != null)
                foreach (KeyValuePair<string, object> parameter in parameters)
                    queryParameters[parameter.Key] = parameter.Value;
            sql = SqlBuilder.SelectList(sql, firstResult, maxResults, queryParameters);
            return Query<T>(sql, ToParameters(queryParameters));
        }

        public IEnumerable<T> GetList<T>(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            IDictionary<string, object> queryParameters = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            sql = SqlBuilder.SelectList(sql, firstResult, maxResults, queryParameters);
            return Query<T>(sql, ToParameters(queryParameters));
        }

        public int Count<T>() where T : IRMSORMDataModel
        {
            string sql = SqlBuilder.Count(GetMap<T>());
            // Convert.ToInt32 turns whatever numeric type the provider returns for the scalar into
            // int.
            return Convert.ToInt32(Run(c => c.ExecuteScalar(sql, null, Transaction, CommandTimeout)));
        }

        public int Count<T>(string sql, IDictionary<string, object> parameters) where T : IRMSORMDataModel
        {
            return Convert.ToInt32(Run(c => c.ExecuteScalar(sql, ToParameters(parameters), Transaction, CommandTimeout)));
        }

        private string SelectWhere(IClassMapper map, IDictionary<string, object> filter, out IDictionary<string, object> queryParameters)
        {
            // Always assigned, even when there is no filter, so callers can convert it
            // unconditionally.
            queryParameters = new Dictionary<string, object>();
            string sql = SqlBuilder.Select(map);
            if (filter == null || filter.Count == 0)
                return sql;

            List<string> where = new List<string>();
            foreach (KeyValuePair<string, object> item in filter)
            {
                // A key with no property map is used as a column name as it stands, quoted by the
                // dialect. For example, {"Code": 5} with no mapping filters on the quoted Code
                // column.
                IPropertyMap property = map.GetPropertyMap(item.Key);
                string column = property != null ? property.GetFormattedcolumnName(Dialect, false) : Dialect.QuoteString(item.Key);
                where.Add(column + " = " + queryParameters.AddNewParameterAndNameIt(item.Key, item.Value, Dialect));
            }
            // Equality only, with every condition joined by AND.
            return sql + " WHERE " + string.Join(" AND ", where);
        }

        #endregion

        #region Inclusão

        public void Insert<T>(IEnumerable<T> entities) where T : IRMSORMDataModel
        {
            Insert(entities, GetMap<T>(), true);
        }

        public void Insert<T>(IEnumerable<T> entities, IClassMapper classMap) where T : IRMSORMDataModel
        {
            Insert(entities, classMap, true);
        }

        public void Insert<T>(IEnumerable<T> entities, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel
        {
            // One INSERT per entity, each through its own Run. An exception stops the loop, and
            // the entities before it remain inserted unless the DbServices transaction is rolled
            // back.
            foreach (T entity in entities)
                Insert(entity, classMap, insertControlColumns);
        }

        public void Insert<T>(IEnumerable<T> entities, string sql) where T : IRMSORMDataModel
        {
            // The entity itself is the parameter object, so the caller's SQL binds to its property
            // names.
            foreach (T entity in entities)
                Execute(sql, entity);
        }

        public object Insert<T>(T entity) where T : IRMSORMDataModel
        {
            return Insert(entity, GetMap<T>(), true);
        }

        public object Insert<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel
        {
            return Insert(entity, classMap, true);
        }

        /// <summary>
        /// Inclui a entidade e retorna a chave: a gerada pelo banco (identity ou sequence), gravada também na
        /// propriedade da entidade, ou os valores das chaves informadas.
        /// </summary>
        public object Insert<T>(T entity, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel
        {
            // Read once so that the sequence query, the INSERT text and the key handling all use
            // the same dialect.
            ISqlDialect dialect = Dialect;
            // Only the first property marked Identity is treated as generated.
            IPropertyMap identity = classMap.Properties.FirstOrDefault(p => p.KeyType == KeyType.Identity);
            Dictionary<string, object> extra = new Dictionary<string, object>();

            // Oracle: a chave vem da sequence antes do INSERT
            if (identity != null && dialect.UseObjectoToControlIdentity && !string.IsNullOrEmpty(identity.SequenceName))
            {
                // The sequence is queried in its own command before the INSERT. The value is
                // converted to the property's type, stored on the entity and also passed as a
                // parameter named after the column.
                object next = Run(c => c.ExecuteScalar(dialect.GetNextValueFromSequenceSql(identity.SequenceName), null, Transaction, CommandTimeout));
                object key = SOLRITRAConvert.ToType(identity.PropertyInfo.PropertyType, next);
                identity.PropertyInfo.SetValue(entity, key, null);
                extra[identity.ColumnName] = key;
            }

            string sql = SqlBuilder.Insert(classMap, insertControlColumns);

            // When the database generates the key and takes several statements per command, the
            // INSERT runs as ExecuteScalar, and the first value it returns becomes the key. That
            // value is also written to the entity.
            if (identity != null && !dialect.UseObjectoToControlIdentity && dialect.SupportsMultipleStatements)
            {
                object generated = Run(c => c.ExecuteScalar(sql, ToParameters(entity, extra), Transaction, CommandTimeout));
                object key = SOLRITRAConvert.ToType(identity.PropertyInfo.PropertyType, generated);
                identity.PropertyInfo.SetValue(entity, key, null);
                return key;
            }

            // Covers entities with no identity, sequence-keyed inserts, and dialects that accept
            // one statement per command.
            Execute(sql, ToParameters(entity, extra));

            // Returns the value read from the sequence, or whatever the entity already held.
            if (identity != null)
                return identity.PropertyInfo.GetValue(entity, null);

            // Here ignored keys are counted too. A single key returns its value, several return a
            // name-to-value dictionary, and none returns an empty dictionary.
            List<IPropertyMap> keys = classMap.Properties.Where(p => p.KeyType != KeyType.NotAKey).ToList();
            if (keys.Count == 1)
                return keys[0].PropertyInfo.GetValue(entity, null);
            return keys.ToDictionary(k => k.Name, k => k.PropertyInfo.GetValue(entity, null));
        }

        public object Insert<T>(T entity, string sql) where T : IRMSORMDataModel
        {
            // Returns the affected-row count, not a key.
            return Execute(sql, entity);
        }

        #endregion

        #region Alteração

        public bool Update<T>(T entity, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
        {
            return Update(entity, GetMap<T>(), ignoreAllKeyProperties, true);
        }

        public bool Update<T>(T entity, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
        {
            // True when at least one row was changed.
            return Execute(sql, entity) > 0;
        }

        public bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel
        {
            return Update(entity, classMap, ignoreAllKeyProperties, true);
        }

        public bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel
        {
            Dictionary<string, object> extra = new Dictionary<string, object>();
            // The extra dictionary is passed to the builder before CURRENTUSER is added, so both
            // the builder's entries and the user are sent with the entity's properties.
            string sql = SqlBuilder.Update(classMap, extra, ignoreAllKeyProperties, updateControlColumns);
            if (updateControlColumns)
                extra["CURRENTUSER"] = CurrentUser;
            return Execute(sql, ToParameters(entity, extra)) > 0;
        }

        public bool Update<T>(IEnumerable<T> entities, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
        {
            return Update(entities, GetMap<T>(), ignoreAllKeyProperties, true);
        }

        public bool Update<T>(IEnumerable<T> entities, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel
        {
            bool result = true;
            // &= does not short-circuit, so every entity is updated even after one reports no
            // rows. The result is true only if all of them changed a row.
            foreach (T entity in entities)
                result &= Update(entity, sql, ignoreAllKeyProperties);
            return result;
        }

        public bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel
        {
            return Update(entities, classMap, ignoreAllKeyProperties, true);
        }

        public bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel
        {
            bool result = true;
            foreach (T entity in entities)
                result &= Update(entity, classMap, ignoreAllKeyProperties, updateControlColumns);
            return result;
        }

        #endregion

        #region Exclusão

        public bool Delete<T>(T entity) where T : IRMSORMDataModel
        {
            return Delete(entity, GetMap<T>());
        }

        public bool Delete<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel
        {
            IDictionary<string, object> parameters;
            // The builder produces both the statement and its parameters from the entity, so the
            // entity itself is not the parameter template here.
            string sql = SqlBuilder.Delete(classMap, entity, out parameters);
            return Execute(sql, ToParameters(parameters)) > 0;
        }

        public bool Delete<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel
        {
            // True when at least one row was deleted.
            return Execute(sql, ToParameters(parameters)) > 0;
        }

        #endregion
    }
}
