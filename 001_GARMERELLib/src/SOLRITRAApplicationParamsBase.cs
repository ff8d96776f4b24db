/*
 * Holds a set of parameters as properties marked with AppParamsAttr, and maps those properties by
 * reflection onto rows and columns of a DataTable. The static ReadParams overloads choose a path
 * by side. On the server side they call a params server directly, with or without a dbs object,
 * and then stamp ServerId and Aplicacao on the result. On the client side they go through a shared
 * two-minute cache keyed by server id and parameters, and read from the server only on a miss.
 * Load copies table values into properties and then snapshots them, so ChangedLog and GetOldValue
 * work only after Load or SaveOldValues. Save writes properties back into the table, and the
 * BindingSource helpers map a property name to its column.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Client;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Properties;
using static GARMEREL.Lib.TargetLog.ApplicationParams;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Modelo de classe que mantém os parâmetros instalados no sistema.
    /// </summary>
    [Serializable]
    public class SOLRITRAApplicationParamsBase
    {
        [ApiPropertyVisibility(true, false)]
        public string CodUsuario { get; set; }

        #region IApplicationParams Members

        private DataTable _table;

        private bool _modified;
        private object[] _readParameters;
        private string[] _defaultFields;
        private object[] _defaultValues;
        private string _serverId;
        private string _aplicacao;
        /// <summary>
        /// One cache is shared by every instance and subclass. Entries expire after two minutes and
        /// use the IsolatedByDataBaseColigada isolation setting. ReadParamsInternalClient fills it
        /// and ClearClientCache empties it.
        /// </summary>
        private static readonly IRMSCacheService _cacheClient =
            CacheService.CreateTimedCache(typeof(SOLRITRAApplicationParamsBase), nameof(CacheIdClient), new TimeSpan(0, 2, 0), false, CacheIsolation.IsolatedByDataBaseColigada, isEviction: true);

        [EditorBrowsable(EditorBrowsableState.Never)] // Testes (13/03/2020) é importante ocultar a propriedade "Table" do BindSource="ParamBindingSource"
        [ApiPropertyVisibility(true, false)]
        public DataTable Table
        {
            get => _table;
            set => _table = value;
        }
        private static string CacheIdClient = "__ParamsCacheIdClient";

        [ApiPropertyVisibility(true, false)]
        public StringCollection LoadErrorList
        {
            get => errorList;
            set => errorList = value;
        }
        /// <summary>
        /// Collects one "PropertyName-message" entry for each property whose value failed to
        /// convert during Load. LoadPropertyValues appends to it without clearing it, so repeated
        /// loads add more entries.
        /// </summary>
        private StringCollection errorList = new StringCollection();
        private bool _mergeCurrentTable = false;

        /// <summary>
        /// Baseline values keyed by PropertyInfo, rebuilt by SaveOldValues. ChangedLog and
        /// GetOldValue index it directly, so they throw KeyNotFoundException if no snapshot was
        /// ever taken.
        /// </summary>
        private Dictionary<PropertyInfo, object> _oldValues = new Dictionary<PropertyInfo, object>();
        #endregion IApplicationParams Members
        public SOLRITRAApplicationParamsBase()
        {
        }

        #region IApplicationParams Members

        [ApiPropertyVisibility(true, false)]
        public bool Modified
        {
            get => _modified;
            set => _modified = value;
        }

        [ApiPropertyVisibility(true, false)]
        public object[] ReadParameters
        {
            get => _readParameters;
            set => _readParameters = value;
        }

        /// <summary>
        ///	Fields no DataTable que não são contemplados pela tabela física são marcadas como ReadOnly = true.
        /// Esta propriedade faz com que estes registros sejam desconsiderados.
        /// </summary>
        [ApiPropertyVisibility(true, false)]
        public string[] DefaultFields
        {
            get => _defaultFields;
            set => _defaultFields = value;
        }

        [ApiPropertyVisibility(true, false)]
        public object[] DefaultValues
        {
            get => _defaultValues;
            set => _defaultValues = value;
        }

        /// <summary>
        /// Identifica que é o parametro do Server. O info igual ao SOLRITRAApplicationParams Table não
        /// pode ir pra RMSMO. Coluna utilizada para Publicar e comparar se houve alteração das
        /// propridades.
        /// </summary>
        [ApiPropertyVisibility(true, false)]
        public string ServerId
        {
            get => _serverId;
            set => _serverId = value;
        }
        /// <summary>
        /// Identifica o carro chefe do sistema RM
        /// </summary>
        [ApiPropertyVisibility(true, false)]
        public string Aplicacao
        {
            get => _aplicacao;
            set => _aplicacao = value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [ApiPropertyVisibility(true, false)]
        public bool MergeCurrentTable
        {
            get => _mergeCurrentTable;
            set => _mergeCurrentTable = value;
        }

        #endregion IApplicationParams Members

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public static void ClearCache()
        {
            ClearClientCache();
        }

        /// <summary>
        /// Limpa o cache de ApplicationParams CLIENT/MO
        /// </summary>
        /// <remarks>Esse método deve ser usado sempre para limpar o cache de ApplicationParams no MO</remarks>
        public static void ClearClientCache()
        {
            // On the server side this does nothing, because only the client-side cache exists
            // here.
            if (!SOLRITRABroker.InServerSide())
                _cacheClient.Clear<SOLRITRAApplicationParamsBase>();
        }

        /// <summary>
        /// Somente para o modelo client/server. Limpa o cache das classes de paramentro no client
        /// e no server.
        /// </summary>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public static void ClearAllCache(string serverId)
        {
            ClearClientCache();
            
            // Limpa todo o cache
            using (var server = SOLRITRABroker.CreateServer<IRMSParamsServerClearCache>(serverId))
            {
                server.ClearAllCache();
            }

            SOLRITRATracklog.Debug(LogOption.NoFormatStackTrace, AppParams.OperationCache,
                "Limpeza de todo o cacheServer executada!");
        }

        /// <summary>
        /// Somente para o modelo client/server. Limpa o cache das classes de paramentro no client
        /// e no server.
        /// </summary>
        [Obsolete("Esse método deve ser utilizado somente ate a versão 2510. Ele será removido na premissa de release da versão 2602!", true)]
        public static void ClearCache(string serverId, Type paramsType, object[] parameters)
        {
            ClearClientCache();
            
            // Limpa o cache do parametro referente
            using (var server = SOLRITRABroker.CreateServer<IRMSParamsServerClearCache>(serverId))
            {
                server.ClearCache(paramsType.FullName, parameters);
            }

            SOLRITRATracklog.Debug(LogOption.NoFormatStackTrace, AppParams.OperationCache, "Limpeza do cacheServer executada!");
        }

        /// <summary>
        /// Recupera os parametros direto do client, verifica se pode usar o cache.
        /// </summary>
        public static SOLRITRAApplicationParamsBase ReadParamsByClient(bool useCache, string serverId,
            params object[] parameters)
        {
            // Returns null instead of reading on the server side, so callers must handle a null
            // result there.
            if (SOLRITRABroker.InServerSide())
                return null;

            return ReadParamsInternalClient(useCache, serverId, parameters);
        }

        public static SOLRITRAApplicationParamsBase ReadParams(string serverId, params object[] parameters)
        {
            // Reads with throwOnLoadError set to true.
            return ReadParams(serverId, true, parameters);
        }

        /// <summary>
        /// Permite antecipar o erro causado por tabelas envolvidas no "Join" que ainda não existam
        /// no ambiente. Utilizar quando classes de parametros usam consultas "Join" com mais de uma
        /// tabela.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SOLRITRAApplicationParamsBase ReadParams(string serverId, bool throwOnLoadError, object[] parameters)
        {
            return ReadParamsInternal(serverId, throwOnLoadError, null, parameters);
        }

        /// <param name="CheckCacheInterval">
        /// Nas aplicações desktop não utilizar <see langword="true"/>,
        /// Por que esse parametro não é utilizado. Isso é pra WEB que tem cache do .net.
        /// </param>
        public static SOLRITRAApplicationParamsBase ReadParams(bool CheckCacheInterval, string serverId, bool throwOnLoadError, object[] parameters)
        {
            // CheckCacheInterval is ignored, so this behaves exactly like the three-argument
            // overload.
            return ReadParamsInternal(serverId, throwOnLoadError, null, parameters);
        }

        /// <summary>
        /// Permite antecipar o erro causado por tabelas envolvidas no "Join" que ainda não existam
        /// no ambiente. Utilizar quando classes de parametros usam consultas "Join" com mais de uma
        /// tabela.
        /// </summary>
        /// <param name="dbs">
        /// Recebe os parametros da função IApplicationServerContextExtended.OpenDBSConnection do AS.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SOLRITRAApplicationParamsBase ReadParams(string serverId, bool throwOnLoadError, object dbs,object[] parameters)
        {
            return ReadParamsInternal(serverId, throwOnLoadError, dbs, parameters);
        }

        private static SOLRITRAApplicationParamsBase ReadParamsInternal(string serverId, bool throwOnLoadError, object dbs,object[] parameters)
        {
            // The server side reads with no cache and honours throwOnLoadError and dbs. The client
            // side always uses the cache and drops both arguments.
            if (SOLRITRABroker.InServerSide())
                return ReadParamsInternalServer(serverId, throwOnLoadError, dbs, parameters);

            return ReadParamsInternalClient(true, serverId, parameters);
        }

        private static SOLRITRAApplicationParamsBase ReadParamsInternalServer(string serverId, bool throwOnLoadError, object dbs,object[] parameters)
        {
            // A missing dbs is only logged. The read still goes ahead through the plain
            // IRMSParamsServer in the else branch.
            if (dbs == null)
                SOLRITRATracklog.Warning(LogOption.NoFormatStackTrace, AppParams.ReadParams, "Leitura de parâmetros chamada na camada server sem compartilhamento do dbs! ServerName: " + serverId + "!");
            
            if (dbs != null)
            {
                using (var serverParams = SOLRITRABroker.CreateServer<IRMSParamsServerWithDbs>(serverId))
                {
                    // The current session's coligada and user code travel with every server read.
                    SOLRITRAApplicationParamsBase result = serverParams.ReadParams(SOLRITRASession.Context.CodColigada, SOLRITRASession.Context.CodUsuario, throwOnLoadError, dbs, parameters);
                    // Recording the server id here lets UpdateParams send the object back to the
                    // same server later.
                    result.ServerId = serverId;
                    result.Aplicacao = GetCodSistemaFromParamsServer(serverParams);
                    return result;
                }
            }
            else
            {
                using (var serverParams = SOLRITRABroker.CreateServer<IRMSParamsServer>(serverId))
                {
                    SOLRITRAApplicationParamsBase result = serverParams.ReadParams(SOLRITRASession.Context.CodColigada, SOLRITRASession.Context.CodUsuario, throwOnLoadError, parameters);
                    result.ServerId = serverId;
                    result.Aplicacao = GetCodSistemaFromParamsServer(serverParams);
                    return result;
                }
            }
        }

        private static SOLRITRAApplicationParamsBase ReadParamsInternalClient(bool useCache, string serverId,
            object[] parameters)
        {
            // The same key serves both the lookup and the Put below.
            var cacheKey = GetCacheClientKey(serverId, parameters);
            SOLRITRAApplicationParamsBase applicationParams;

            // When useCache is false, only the lookup is skipped. The fresh result is still stored
            // at the Put below and replaces any cached entry.
            if (useCache)
            {
                applicationParams = _cacheClient.Get<SOLRITRAApplicationParamsBase>(cacheKey);
                if (applicationParams != null)
                {
                    SOLRITRATracklog.Debug(LogOption.NoFormatStackTrace, AppParams.OperationCache,
                        "Classe de parâmetros: " + applicationParams.GetType().FullName + " foi recuperada do cache através da chave: " + cacheKey + "!");
                    return applicationParams;
                }
            }

            SOLRITRATracklog.Debug(LogOption.NoFormatStackTrace, AppParams.OperationCache, "Classe de parâmeetro não recuperada do cache pela chave: " + cacheKey + ". Uma busca será feita no server!");

            using (var serverParams = SOLRITRABroker.CreateServer<IRMSParamsServer>(serverId))
            {
                // Client reads always pass false for throwOnLoadError. Unlike the server path,
                // Aplicacao is not filled in here.
                applicationParams = serverParams.ReadParams(SOLRITRASession.Context.CodColigada, SOLRITRASession.Context.CodUsuario, false, parameters);
                applicationParams.ServerId = serverId;

                _cacheClient.Put(cacheKey, applicationParams);
                SOLRITRATracklog.Debug(LogOption.NoFormatStackTrace, AppParams.OperationCache,
                    "Classe de parâmetro: " + applicationParams.GetType().FullName + " incluída no cache através da chave: " + cacheKey + "!");

                return applicationParams;
            }
        }

        private static string GetCacheClientKey(string serverId, object[] parameters)
        {
            // Joins the server id and each parameter's text with "-". For example, serverId "S"
            // with parameters {1, "A"} gives "S-1-A", and null parameters give "S-". Parameter
            // sets that join to the same text, such as {"1-2"} and {1, 2}, share one cache entry.
            var cacheKey = serverId + "-" + string.Join("-", parameters ?? new string[0]);
            return cacheKey;
        }

        /// <summary>
        /// Reads Module from the SOLRITRAServerInfoAttribute on the runtime type of the server
        /// object. It returns an empty string when there is no server, no attribute or a blank
        /// module, and when any exception is swallowed by the empty catch.
        /// </summary>
        private static string GetCodSistemaFromParamsServer(IRMSParamsServer serverParams)
        {
            string codSistema = string.Empty;
            try
            {
                if (serverParams != null)
                {
                    var solritraModuleAttr = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRAServerInfoAttribute>(serverParams.GetType());
                    // The module is trimmed only to test for blanks. The untrimmed value is what
                    // gets returned.
                    if (solritraModuleAttr != null && !string.IsNullOrEmpty(solritraModuleAttr.Module?.Trim()))
                        codSistema = solritraModuleAttr.Module;
                }
            }
            catch { }
            return codSistema;
        }

        public static SOLRITRAApplicationParamsBase ReadParamsFromDataTable(string serverId, bool throwOnLoadError,
            DataTable table, object[] parameters)
        {
            using (var serverParams = SOLRITRABroker.CreateServer<IRMSParamsServer>(serverId))
            {
                // The server builds the instance and then the caller's table is loaded into it, so
                // the properties come from that table. Aplicacao is not set on this path.
                SOLRITRAApplicationParamsBase result = serverParams.ReadParamsFromDataTable(throwOnLoadError, parameters);
                result.Load(table);
                result.ServerId = serverId;
                return result;
            }
        }

        public void UpdateParams()
        {
            // ServerId must already be set. Each ReadParams path sets it.
            using (var serverParams = SOLRITRABroker.CreateServer<IRMSParamsServer>(ServerId))
            {
                serverParams.UpdateParams(this);
            }
        }

        public void Load(DataTable sourceTable)
        {
            // The order matters. Properties are read from the new table first and the snapshot is
            // taken second, so ChangedLog reports nothing right after Load.
            _table = sourceTable;
            LoadPropertyValues();
            SaveOldValues();
        }

        public void Save(DataTable sourceTable)
        {
            // Save does not refresh the snapshot. ChangedLog keeps comparing against the values
            // from the last Load or SaveOldValues.
            _table = sourceTable;
            SavePropertyValues();
        }

        public Dictionary<PropertyInfo, object> ChangedLog()
        {
            Dictionary<PropertyInfo, object> log = new Dictionary<PropertyInfo, object>();
            // A null filter returns every instance property visible on the runtime type. Only
            // those carrying AppParamsAttr are compared.
            MemberInfo[] objProperties = GetType().FindMembers(MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, "");

            foreach (MemberInfo objMember in objProperties)
            {
                //pega atributo
                object[] attrs = objMember.GetCustomAttributes(typeof(AppParamsAttr), false);
                if (attrs.Length > 0)
                {
                    PropertyInfo objPropertyInfo = (PropertyInfo)objMember;
                    //pega valor da propriedade atual
                    object currentValue = objPropertyInfo.GetValue(this, null);
                    //pega ultimo valor da propriedade
                    object oldValue = _oldValues[objPropertyInfo];
                    //se houve mudança...

                    bool changed = ((currentValue == null && oldValue != null) ||
                                    (currentValue != null &&
                                     !(currentValue.Equals(oldValue))));

                    if (changed)
                        log.Add(objPropertyInfo, oldValue);
                }
            }

            return log;
        }

        public virtual object GetOldValue(string propertyName)
        {
            MemberInfo[] members = GetType().FindMembers(MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, Type.FilterName, propertyName);

            // Type.FilterName matches by name, case-sensitively. Anything other than exactly one
            // match, including an unknown name, raises ApplicationException.
            if (members.Length != 1)
                throw new ApplicationException(Resources.SLibValidPropriedadeInexistente);

            PropertyInfo propInfo = (PropertyInfo)members[0];
            return _oldValues[propInfo];
        }

        private void LoadPropertyValues()
        {
            MemberInfo[] objProperties = GetType().FindMembers(MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, "");

            foreach (MemberInfo objMember in objProperties)
            {
                //pega o valor do atributo
                object[] attrs = objMember.GetCustomAttributes(typeof(AppParamsAttr), false);
                if (attrs.Length > 0)
                {
                    AppParamsAttr attribute = (AppParamsAttr)attrs[0];
                    PropertyInfo objPropertyInfo = (PropertyInfo)objMember;

                    // Returns null when there is no table and DBNull when no row matches. GetRow
                    // can throw here, outside the try, so duplicate rows stop the whole load.
                    object obj = GetParamValue(attribute.KeyColumnName, attribute.rowId, attribute.ValueColumnName);
                    try
                    {
                        // Conversion failures are recorded in errorList instead of thrown, so one
                        // bad value does not stop the remaining properties from loading.
                        DoLoadPropertyValue(objPropertyInfo, obj);
                    }
                    catch (Exception ex)
                    {
                        errorList.Add(String.Format("{0}-{1}", objPropertyInfo.Name, ex.Message));
                    }
                }
            }
        }

        private void DoLoadPropertyValue(PropertyInfo pi, object v)
        {
            Type dataType = pi.PropertyType;
            // For generic types such as Nullable<T>, the first type argument becomes the
            // conversion target, so an int? property converts to int.
            if (pi.PropertyType.IsGenericType)
            {
                if (pi.PropertyType.GetGenericArguments().Length > 0)
                    dataType = pi.PropertyType.GetGenericArguments()[0];
            }

            // A DBNull value leaves the property at whatever value it already had.
            if (v != DBNull.Value)
            {
                // Text headed for a bool, DateTime or decimal property goes through the
                // overridable parsers below. Everything else goes through Convert.ChangeType.
                if ((v.GetType() == typeof(String)) && (dataType == typeof(bool)))
                {
                    bool value = SetValueForBool(pi.Name, v.ToString());
                    pi.SetValue(this, value, null);
                }
                else if ((v.GetType() == typeof(String)) && (dataType == typeof(DateTime)))
                {
                    DateTime value = SetValueForDateTime(pi.Name, v.ToString());
                    pi.SetValue(this, value, null);
                }
                else if ((v.GetType() == typeof(String)) && (dataType == typeof(decimal)))
                {
                    decimal value = SetValueForDecimal(pi.Name, v.ToString());
                    pi.SetValue(this, value, null);
                }
                else
                    pi.SetValue(this, Convert.ChangeType(v, dataType), null);
            }
        }

        protected virtual string GetValueForBool(string propertyName, bool value)
        {
            // Produces the "1" form that SetValueForBool reads back as true.
            return value ? "1" : "0";
        }

        protected virtual string GetValueForDateTime(DateTime value)
        {
            // A value at exactly midnight is written as a date only, in the current culture's
            // short date pattern. Any other time appends a 24-hour "HH:mm:ss" to that pattern.
            if (value.TimeOfDay.TotalSeconds == 0)
                return value.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern,
                    Thread.CurrentThread.CurrentCulture.DateTimeFormat);
            else
                return value.ToString(
                    String.Format("{0} {1}", CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, "HH:mm:ss"),
                    Thread.CurrentThread.CurrentCulture.DateTimeFormat);
        }

        protected virtual string GetValueForDecimal(string propertyName, decimal value)
        {
            // Uses the current culture's number format. SetValueForDecimal parses with the same
            // culture, so the round trip needs the culture to match between save and load.
            return value.ToString(Thread.CurrentThread.CurrentCulture.NumberFormat);
        }


        protected virtual bool SetValueForBool(string propertyName, string value)
        {
            // Only the exact, case-sensitive strings "1", "T" and "S" are true. Values such as
            // "t", "true", "0" and "" all read as false.
            return (value == "1" || value == "T" || value == "S");
        }

        protected virtual DateTime SetValueForDateTime(string propertyName, string value)
        {
            // The patterns are tried in order and the first match wins, day-first before
            // month-first, so text whose first two fields are both 12 or less is read day-first.
            // In these patterns "/" stands for the current culture's date separator.
            string brazilianFormat = "dd/MM/yyyy";

            DateTime result;
            if (DateTime.TryParseExact(value, $"{brazilianFormat} {"HH:mm:ss"}",
                    Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None, out result)) return result;
            if (DateTime.TryParseExact(value, brazilianFormat, Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None,
                    out result)) return result;

            if (DateTime.TryParseExact(value, $"dd/MM/yyyy HH:mm:ss", Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None, out result)) return result;
            if (DateTime.TryParseExact(value, $"dd/MM/yyyy", Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None, out result)) return result;

            if (DateTime.TryParseExact(value, $"{"MM/dd/yyyy"} {"HH:mm:ss"}",
                    Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None, out result)) return result;
            if (DateTime.TryParseExact(value, $"{"MM/dd/yyyy"}", Thread.CurrentThread.CurrentCulture.DateTimeFormat,
                    DateTimeStyles.None,
                    out result)) return result;

            // When no pattern matches, the exception is caught by LoadPropertyValues and recorded
            // in errorList.
            throw new SOLRITRAApplicationException(string.Format(Resources.SLibValidPropriedadeClasseNaoPodeSerCarregada, propertyName, GetType().Name));
        }

        protected virtual decimal SetValueForDecimal(string propertyName, string value)
        {
            // Parsing uses the current culture, so under pt-BR the text "1.234,5" becomes 1234.5.
            // A FormatException on bad text is caught by LoadPropertyValues.
            return decimal.Parse(value, Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        private void SavePropertyValues()
        {
            MemberInfo[] objProperties = GetType().FindMembers(MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, "");

            foreach (MemberInfo objMember in objProperties)
            {
                //pega o valor do atributo
                object[] attrs = objMember.GetCustomAttributes(typeof(AppParamsAttr), false);
                if (attrs.Length > 0)
                {
                    AppParamsAttr attribute = (AppParamsAttr)attrs[0];
                    PropertyInfo objPropertyInfo = (PropertyInfo)objMember;
                    //pega valor da propriedade atual
                    object v = objPropertyInfo.GetValue(this, null);
                    Type dataType = objPropertyInfo.PropertyType;
                    if (objPropertyInfo.PropertyType.IsGenericType)
                    {
                        if (objPropertyInfo.PropertyType.GetGenericArguments().Length > 0)
                            dataType = objPropertyInfo.PropertyType.GetGenericArguments()[0];
                    }

                    // Bool properties are always written as the string from GetValueForBool, which
                    // is "1" or "0" by default.
                    if (dataType == typeof(bool))
                        v = GetValueForBool(objPropertyInfo.Name, (bool)Convert.ChangeType(v, dataType));
                    else if (dataType == typeof(DateTime) && v != null)
                    {
                        // A DateTime is turned into text only when the attribute has a key column.
                        // With an empty KeyColumnName the DateTime is stored as is.
                        if (attribute.KeyColumnName != String.Empty)
                            v = GetValueForDateTime((DateTime)Convert.ChangeType(v, typeof(DateTime)));
                    }
                    else if (dataType == typeof(decimal) && v != null)
                        v = GetValueForDecimal(objPropertyInfo.Name, (decimal)Convert.ChangeType(v, typeof(decimal)));

                    // Null values are stored as DBNull so the DataRow accepts them.
                    if (v == null)
                        v = DBNull.Value;

                    SetParamValue(attribute.KeyColumnName, attribute.rowId, attribute.ValueColumnName, v);
                }
            }
        }

        private object GetParamValue(string keyColumnName, string rowId, string valueColumnName)
        {
            // Returns null rather than DBNull when there is no table at all.
            if (_table == null)
                return null;
            DataRow dataRow = null;

            // GetRow may append a new row built from the default fields, so even a read can add
            // rows to the table.
            GetRow(keyColumnName, rowId, ref dataRow);

            // When no row exists and there are no default fields, DBNull is returned and the
            // property keeps its value.
            if (dataRow != null)
                return dataRow[valueColumnName];
            else
                return DBNull.Value;
        }

        private void SetParamValue(string keyColumnName, string rowId, string valueColumnName, object value)
        {
            if (_table == null)
                return;

            try
            {
                DataRow dataRow = null;
                GetRow(keyColumnName, rowId, ref dataRow);
                if (dataRow != null)
                    if (!dataRow[valueColumnName].Equals(value))
                        dataRow[valueColumnName] = value;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing column, a rejected value or duplicate rows, is
                // rethrown with the key column, row id and value column in the message.
                throw new ApplicationException(String.Format(Resources.SLibValidErroSalvarPropriedade, keyColumnName, rowId, valueColumnName), ex);
            }
        }

        private void GetRow(string keyColumnName, string rowId, ref DataRow row)
        {
            // The row id is trimmed, and each key cell is trimmed and compared case-insensitively
            // in the current culture, so " abc " matches a cell holding "ABC".
            rowId = rowId?.Trim();

            DataRow[] dataRows;
            if (!string.IsNullOrEmpty(keyColumnName))
                dataRows = _table.AsEnumerable()
                    .Where(
                        rowItem => string.Compare(rowItem[keyColumnName]?.ToString().Trim(), rowId, StringComparison.CurrentCultureIgnoreCase) == 0)
                    .Take(2).ToArray();
            else
                dataRows = _table.AsEnumerable().Take(2).ToArray();

            if ((dataRows.Length == 0))
            {
                // A missing row is created only when DefaultFields is set. Otherwise row stays
                // null.
                if (_defaultFields != null && _defaultFields.Length > 0)
                {
                    row = _table.NewRow();
                    if (keyColumnName != "")
                        row[keyColumnName] = rowId;
                    OnNewRow(row);
                    _table.Rows.Add(row);
                }
            }
            else
            {
                // Two or more matches raise ApplicationException. In a keyless table, that means
                // any table with more than one row.
                if (dataRows.Length > 1)
                    throw new ApplicationException(Resources.SLibValidUnicoRegistroParametroEsperado);

                row = dataRows[0];
            }
        }

        private void OnNewRow(DataRow row)
        {
            int i = 0;
            // DefaultValues is paired with DefaultFields by position, so it needs at least as many
            // entries. For example, fields {"A", "B"} with values {1, "x"} set A=1 and B="x".
            foreach (string fieldName in _defaultFields)
                row[fieldName] = _defaultValues[i++];
        }

        public void SaveOldValues()
        {
            // Rebuilds the baseline from the current property values, so ChangedLog afterwards
            // reports only changes made after this call.
            _oldValues = new Dictionary<PropertyInfo, object>();
            MemberInfo[] objProperties = GetType().FindMembers(MemberTypes.Property,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, "");

            foreach (MemberInfo objMember in objProperties)
            {
                //pega atributo
                object[] attrs = objMember.GetCustomAttributes(typeof(AppParamsAttr), false);
                if (attrs.Length > 0)
                {
                    PropertyInfo objPropertyInfo = (PropertyInfo)objMember;
                    //pega valor da propriedade atual
                    object v = objPropertyInfo.GetValue(this, null);
                    _oldValues.Add(objPropertyInfo, v);
                }
            }
        }

        

        #region helpers

        public static bool IsBingParamClass(BindingSource bindingSource)
        {
            // Returns true for this type or any subclass held as the DataSource.
            if (bindingSource != null)
                return bindingSource.DataSource != null && bindingSource.DataSource is SOLRITRAApplicationParamsBase;
            return false;
        }

        public static DataColumn GetDataColumnParamClass(BindingSource bindingSource, string fieldName)
        {
            if (bindingSource != null && bindingSource.DataSource != null)
            {
                // A direct cast, so a DataSource of any other type throws InvalidCastException.
                // IsBingParamClass tells the two cases apart beforehand.
                SOLRITRAApplicationParamsBase parms = (SOLRITRAApplicationParamsBase)bindingSource.DataSource;
                // GetMember finds public members only. A public property with AppParamsAttr is
                // replaced by its ValueColumnName; otherwise fieldName is used as a column name as
                // it stands.
                MemberInfo[] members = parms.GetType().GetMember(fieldName);
                if (members.Length > 0)
                {
                    //pega o nome da coluna nos atributo
                    object[] attrs = members[0].GetCustomAttributes(typeof(AppParamsAttr), false);
                    if (attrs.Length > 0)
                    {
                        //pega o valor do atributo
                        AppParamsAttr attribute = (AppParamsAttr)attrs[0];
                        fieldName = attribute.ValueColumnName;
                    }
                }
                // Returns null when there is no table or the table lacks the resolved column.
                if (parms.Table != null)
                    if (parms.Table.Columns.Contains(fieldName))
                        return parms.Table.Columns[fieldName];
            }
            return null;
        }

        #endregion
    }
}
