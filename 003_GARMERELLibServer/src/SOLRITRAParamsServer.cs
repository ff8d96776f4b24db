/*
 * Loads and saves an application-parameters object whose concrete type comes from
 * GetApplicationParamsType, with a two-level cache on the read path. Every ReadParams overload
 * funnels into ReadInternalParams. When automatic caching is on, it first tries the in-memory
 * cache and checks the LASTMODIFIED stamp in GCACHEPARAMS; after that it uses the central
 * key-value cache when enabled, or the database through DoReadData, and stores what it gets back
 * in memory. UpdateParams re-reads the rows, validates, saves the object into the table and writes
 * it in a transaction, raising Pre/Post events around each virtual hook. Each update clears the
 * memory entry and rewrites the GCACHEPARAMS row that HasModified compares against.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Cache.KVSCache;
using static GARMEREL.Lib.TargetLog.ApplicationParams;
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.Server
{
    [DoNotRegisterEntityInBrokerFile]
    [SOLRITRAServerInfoAttribute("", "")]
    public class SOLRITRAParamsServer : SOLRITRAServer, IRMSParamsServer, IRMSCustomParamsServer, IRMSCustom, IRMSParamsServerWithDbs, IRMSParamsServerClearCache
    {
        #region F i e l d s
        /// <summary>
        /// Set by UpdateParams to the object being saved and reset to null by
        /// ReadParamsFromDataTable; ValidateParams and the ApplicationsParams property read it, so
        /// it holds nothing useful before the first update.
        /// </summary>
        private SOLRITRAApplicationParamsBase _applicationsParamsBase;
        /// <summary>
        /// Null means the configuration option has not been read yet; UseForcedAutomaticCache fills
        /// it on first access and reuses it afterwards.
        /// </summary>
        private Boolean? _useForcedAutomaticCache = null;
        /// <summary>
        /// Per-instance switch behind UseAutomaticCache; the constructor sets it to false.
        /// </summary>
        private Boolean _useAutomaticaCache = false;
        #endregion

        #region E v e n t s / D e l e g a t e s
        /// <summary>
        /// Each Pre/Post pair fires just before and just after its matching step, and only when a
        /// handler is subscribed; the DoLoadParams pair is raised in ReadParamsFromDB, the rest in
        /// UpdateParams.
        /// </summary>
        public event DoLoadParamsEventHandle DoLoadParamsPre;
        public event DoLoadParamsEventHandle DoLoadParamsPost;
        public event DoReadDataEventHandle DoReadDataPre;
        public event DoReadDataEventHandle DoReadDataPost;
        public event DoBeforeUpdateEventHandle DoBeforeUpdatePre;
        public event DoBeforeUpdateEventHandle DoBeforeUpdatePost;
        public event DoUpdateDataEventHandle DoUpdateDataPre;
        public event DoUpdateDataEventHandle DoUpdateDataPost;
        public event DoAfterUpdateEventHandle DoAfterUpdatePre;
        public event DoAfterUpdateEventHandle DoAfterUpdatePost;
        #endregion

        public SOLRITRAParamsServer()
        {
            // In-memory cache lookups are off by default; a subclass can turn them on, and the
            // forced configuration option overrides this value.
            this.UseAutomaticCache = false;
        }

        #region P R O T E C T E D   M E T H O D S
        /// <summary>
        /// Efetua a leitura do dataset na classe filha.
        /// </summary>
        /// <param name="dataSet">Dataset a ser preenchido no formato GARMEREL.</param>
        protected virtual void DoReadData(DataSet dataSet, params object[] parameters)
        {
        }

        /// <summary>
        /// Efetua o update de dados.
        /// </summary>
        /// <param name="dataSet">Dataset a ser atualizado.</param>
        /// <returns>Retorna o número de registros atualizados.</returns>
        protected virtual int DoUpdateData(DataSet dataSet)
        {
            // Writes only the first table of the dataset, using that table's own name as the
            // target; tables added after it are not written by this default.
            return this.DBS.QueryUpdate(dataSet, dataSet.Tables[0].TableName);
        }

        /// <summary>
        /// Usado para o sistema recuperar automaticamente a classe de parâmetros do sistema.
        /// </summary>
        /// <returns></returns>
        protected virtual Type GetApplicationParamsType()
        {
            // The base type fails the IsSubclassOf check in ReadInternalParams and
            // ReadParamsFromDataTable, because a type is not a subclass of itself, so those reads
            // throw unless a subclass returns a derived type here.
            return typeof(SOLRITRAApplicationParamsBase);
        }

        /// <summary>
        /// Lets subclass validation hooks reach the object currently being updated; it stays null
        /// until UpdateParams assigns it.
        /// </summary>
        protected SOLRITRAApplicationParamsBase ApplicationsParams
        {
            get
            {
                return _applicationsParamsBase;
            }
        }

        #endregion

        #region Read
        /// <summary>
        /// Passing -1 and an empty codUsuario makes ReadParamsFromDB skip ReadSecurityData.
        /// </summary>
        public SOLRITRAApplicationParamsBase ReadParams(bool throwOnLoadError, object[] parameters)
        {
            return this.ReadInternalParams(-1, "", parameters);
        }

        public SOLRITRAApplicationParamsBase ReadParams(bool throwOnLoadError, object dbs, object[] parameters)
        {
            // Fix on Simulador que esta passando a dbs sem o contexto estar devidamente inicializado
            var iDbServices = dbs as IDbServices;
            // DBS is replaced only when the argument implements IDbServices; null or any other
            // object leaves the current DBS in place.
            if (dbs != null && iDbServices != null)
                DBS = iDbServices;

            return this.ReadInternalParams(-1, "", parameters);
        }

        /// <summary>
        /// With a codColigada other than -1 and a non-empty codUsuario, ReadSecurityData runs on
        /// the first table before the parameters object is loaded.
        /// </summary>
        public SOLRITRAApplicationParamsBase ReadParams(int codColigada, string codUsuario, bool throwOnLoadError, object dbs, params object[] parameters)
        {
            // Fix on Simulador que esta passando a dbs sem o contexto estar devidamente inicializado
            var iDbServices = dbs as IDbServices;
            if (dbs != null && iDbServices != null)
                DBS = iDbServices;

            return this.ReadInternalParams(codColigada, codUsuario, parameters);
        }

        public SOLRITRAApplicationParamsBase ReadParams(int codColigada, string codUsuario, bool throwOnLoadError, object[] parameters)
        {
            return this.ReadInternalParams(codColigada, codUsuario, parameters);
        }


        /// <summary>
        /// Faz a leitura da(s) tabela(s) de banco de dados.
        /// </summary>
        /// <returns>Retorna o tipo específico que herda de ApplicationParams.</returns>
        private SOLRITRAApplicationParamsBase ReadInternalParams(Int32 codColigada, String codUsuario, object[] parameters)
        {
            // Removes a trailing CheckCacheInterval marker first, so it never becomes part of the
            // cache key used below.
            this.FixParameters(ref parameters);
            Type typeApParams = this.GetApplicationParamsType();
            // Same type check as ReadParamsFromDataTable; a null or non-derived type stops the
            // read before any cache or database access.
            if (typeApParams == null || !typeApParams.IsSubclassOf(typeof(SOLRITRAApplicationParamsBase)))
                throw new ApplicationException(Resources.SLibValidPSClasseParametrosInvalida);

            // The memory cache is consulted only with automatic caching on. A hit is returned only
            // when HasModified finds no newer stamp; otherwise control falls through and the
            // object is reloaded.
            if (this.UseAutomaticCache && parameters != null)
            {
                SOLRITRAParamsCacheServerItem cachedItem = SOLRITRAParamsCacheServer.Get(typeApParams.FullName, parameters);
                if (cachedItem != null)
                {
                    SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Classe de parâmetro: {typeApParams.FullName} recuperada do cache de memória!");

                    // Every memory hit costs one GCACHEPARAMS query, so a change written by
                    // another process is noticed on the next read.
                    if (!HasModified(cachedItem))
                    {
                        SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Classe de parãmetro: {typeApParams.FullName} NÃO foi modificado na tabela GCachedParams!");
                        return cachedItem.ApplicationParams;
                    }

                    SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Classe de parãmetro: {typeApParams.FullName} foi modificado na tabela GCachedParams!");
                }
            }

            // Without the central cache the object comes from the database, and it is stored in
            // memory even when automatic caching is off; with automatic caching off, that entry is
            // simply never looked up here.
            if (!KVSCacheProvider.KVSCacheEnabled)
            {
                SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Não usa cache centralizado. Classe de parâmetro: {typeApParams.FullName} será recuperado do DB!");

                // The cache key is built from parameters as they stand after the read, since the
                // array is passed by reference.
                SOLRITRAApplicationParamsBase appParams = this.ReadParamsFromDB(codColigada, codUsuario, ref parameters, typeApParams);
                SOLRITRAParamsCacheServer.Put(typeApParams.FullName, parameters, appParams);
                return appParams;
            }

            SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Usa cache centralizado. Classe de parâmetro: {typeApParams.FullName} será recuperado do cache centralilzado!");

            // Central cache path. On a miss the database result is written to the central cache
            // first and then to memory. On a hit the central copy is put into memory and returned
            // without touching the database.
            var kvsCachedItem = SOLRITRAParamsCacheServer.GetKVS(typeApParams.FullName, parameters);
            if (kvsCachedItem == null)
            {
                SOLRITRAApplicationParamsBase appParams = this.ReadParamsFromDB(codColigada, codUsuario, ref parameters, typeApParams);
                SOLRITRAParamsCacheServer.PutKVS(typeApParams.FullName, parameters, appParams);
                SOLRITRAParamsCacheServer.Put(typeApParams.FullName, parameters, appParams);

                return appParams;
            }

            // Warms this process's memory cache so later reads can be served locally when
            // automatic caching is on.
            SOLRITRAParamsCacheServer.Put(typeApParams.FullName, parameters, kvsCachedItem.ApplicationParams);
            SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Classe de parâmetro: {typeApParams.FullName} do cache em memória foi esquentado através do cache centralizado!");

            return kvsCachedItem.ApplicationParams;
        }

        /// <summary>
        /// Usado para verificar se alguém alterou o parâmetro da classe diferente do processo atual da aplicação.
        /// Caso seja diferente quer dizer que foi alterado por outro processo então é necessário fazer novamente a 
        /// busca dos parametros no banco de dados.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private Boolean HasModified(SOLRITRAParamsCacheServerItem item)
        {
            // A memory hit can arrive before anything has initialized the server, so DBS is set up
            // here on demand.
            if (this.DBS == null)
            {
                this.InitServer();
            }

            // Looks up the row by the class full name and the cached item's key, the same pair
            // UpdateGCacheParams writes.
            Object obj = this.DBS.QueryValue(null, @" SELECT LASTMODIFIED FROM GCACHEPARAMS (NOLOCK) WHERE CLASSNAME = :CLASSNAME AND UNIQUEID = :UNIQUEID ", new Object[] { item.FullNameType, item.CacheKey });
            // No row means no change was ever recorded for this class and key, so the cached copy
            // is kept.
            if (obj == null)
                return false;

            DateTime lastModified;
            // A stamp equal to or later than the item's LastModified counts as modified. For
            // example, an item cached at 10:00:00 with a row stamped 10:00:05 is reloaded, and
            // equal stamps also trigger a reload. A value that does not parse as a date keeps the
            // cached copy.
            if (DateTime.TryParse(obj.ToString(), out lastModified))
                return (item.LastModified <= lastModified);

            return false;
        }

        /// <summary>
        /// Usado para remover o useAutomac para não ser confundido com o filtro no cache.
        /// </summary>
        /// <param name="parameters"></param>
        private void FixParameters(ref object[] parameters)
        {
            // Only the last element is examined, matched by its ToString containing the marker
            // text; for example, {5, "CheckCacheInterval"} becomes {5}.
            if (parameters.Length != 0 &&
               parameters[parameters.Length - 1] != null &&
               parameters[parameters.Length - 1].ToString().Contains("CheckCacheInterval"))
            {
                // This write goes into the array the caller passed in; Array.Resize then gives
                // this method a new array one element shorter.
                parameters[parameters.Length - 1] = null;
                Array.Resize(ref parameters, parameters.Length - 1);
            }
        }

        /// <summary>
        /// Faz a leitura do parametro no banco de dados
        /// </summary>
        /// <param name="codColigada"></param>
        /// <param name="codUsuario"></param>
        /// <param name="parameters"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private SOLRITRAApplicationParamsBase ReadParamsFromDB(int codColigada, string codUsuario, ref object[] parameters, Type type)
        {
            // Always initializes the server here, because this is the path that queries the
            // database.
            this.InitServer();

            SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Início da busca da Classe de parãmetro: {type.FullName} no banco de dados!");

            DataSet ds = new DataSet("DS");
            // DoReadData has to add at least one table: the first table is the one secured, passed
            // to the load events and loaded, and indexing an empty table collection throws.
            this.DoReadData(ds, parameters);

            if ((codColigada != -1) && (!string.IsNullOrEmpty(codUsuario)))
            {
                this.ReadSecurityData(ds.Tables[0], codColigada, codUsuario);
            }

            // Instantiated by name from the type's own assembly through its parameterless
            // constructor.
            SOLRITRAApplicationParamsBase editorParams = (SOLRITRAApplicationParamsBase)type.Assembly.CreateInstance(type.FullName);
            editorParams.CodUsuario = codUsuario;
            // AfterCreateClass runs before ReadParameters is assigned, so an override sees the
            // parameters only through its argument.
            this.AfterCreateClass(editorParams, parameters);
            // Kept on the object so UpdateParams can re-read with the same filter and rebuild the
            // same cache key.
            editorParams.ReadParameters = parameters;

            if (this.DoLoadParamsPre != null)
            {
                DoLoadParamsArgs args = new DoLoadParamsArgs(editorParams, ds.Tables[0]);
                this.DoLoadParamsPre(this, args);
            }

            // Load sits between the two events, so Pre handlers can change the table before Load
            // consumes it.
            editorParams.Load(ds.Tables[0]);

            if (this.DoLoadParamsPost != null)
            {
                DoLoadParamsArgs args = new DoLoadParamsArgs(editorParams, ds.Tables[0]);
                this.DoLoadParamsPost(this, args);
            }

            SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.ReadParams, $"Fim da busca da Classe de parãmetro: {type.FullName} no banco de dados!");
            return editorParams;
        }

        /// <summary>
        /// Definido nas classes filhas para criar classes que estendem a ApplicationParams
        /// </summary>
        /// <param name="applicationParamsBase"></param>
        /// <param name="parameters"></param>
        protected virtual void AfterCreateClass(SOLRITRAApplicationParamsBase applicationParamsBase, object[] parameters)
        {
            // The default forwards to the one-argument overload, so a subclass can override either
            // one.
            this.AfterCreateClass(applicationParamsBase);
        }
        #endregion

        #region Update
        /// <summary>
        /// Método usado para atualizar parametros da aplicação.
        /// </summary>
        /// <param name="applicationsParamsBase"></param>
        public void UpdateParams(SOLRITRAApplicationParamsBase applicationsParamsBase)
        {
            // Unlike the read path, an update always initializes the server before touching DBS.
            this.InitServer();
            SOLRITRATracklog.Debug(LogOption.NONE, ParamsServer.UpdateParams, $"Classe de parâmetro: {applicationsParamsBase?.GetType()?.FullName} será atualizado no banco de dados!");

            // Stored so ValidateParams and the ApplicationsParams property work on the object
            // being saved.
            _applicationsParamsBase = applicationsParamsBase;
            Int32 affectedRows = 0;

            using (DataSet ds = new DataSet())
            {
                if (this.DoReadDataPre != null)
                {
                    DoReadDataArgs args = new DoReadDataArgs(_applicationsParamsBase, ds);
                    this.DoReadDataPre(this, args);
                }

                // Re-reads the current rows with the parameters saved at read time, so Save writes
                // into fresh rows for the same filter.
                this.DoReadData(ds, applicationsParamsBase.ReadParameters);
                // MergeCurrentTable copies the object's own rows only when the fresh read returned
                // none for that table.
                if (_applicationsParamsBase.MergeCurrentTable)
                    this.MergeCurrentTable(applicationsParamsBase.Table, ds);

                if (this.DoReadDataPost != null)
                {
                    DoReadDataArgs args = new DoReadDataArgs(_applicationsParamsBase, ds);
                    this.DoReadDataPost(this, args);
                }

                // Validation throws before the connection is opened, so a rejected update writes
                // nothing.
                this.ValidateParams();

                // Save fills the first table from the object; BeforeUpdate and its events then see
                // the filled rows.
                applicationsParamsBase.Save(ds.Tables[0]);

                if (this.DoBeforeUpdatePre != null)
                {
                    DoBeforeUpdateArgs args = new DoBeforeUpdateArgs(ds);
                    this.DoBeforeUpdatePre(this, args);
                }

                this.BeforeUpdate(ds);

                if (this.DoBeforeUpdatePost != null)
                {
                    DoBeforeUpdateArgs args = new DoBeforeUpdateArgs(ds);
                    this.DoBeforeUpdatePost(this, args);
                }

                // The connection is opened before the transaction, and the finally block closes it
                // even when the update or an after-update hook throws.
                DBS.OpenConnection();
                try
                {
                    DBS.BeginTransaction();
                    try
                    {
                        if (this.DoUpdateDataPre != null)
                        {
                            DoUpdateDataArgs args = new DoUpdateDataArgs(ds);
                            this.DoUpdateDataPre(this, args);
                        }

                        // The cache stamp is written through the same DBS inside the transaction,
                        // so it commits or rolls back together with the data. The memory entry
                        // removed by UpdateCache is not restored on rollback; the next read
                        // reloads it.
                        affectedRows = this.DoUpdateData(ds);
                        this.UpdateCache(applicationsParamsBase.GetType().FullName, applicationsParamsBase.ReadParameters);

                        DBS.Commit();

                        if (this.DoUpdateDataPost != null)
                        {
                            DoUpdateDataArgs args = new DoUpdateDataArgs(ds);
                            this.DoUpdateDataPost(this, args);
                        }
                    }
                    catch
                    {
                        DBS.Rollback();
                        throw;
                    }

                    // The after-update hooks run after the commit and outside the rollback block,
                    // so an exception there does not undo the saved data but still reaches the
                    // caller.
                    if (this.DoAfterUpdatePre != null)
                    {
                        DoAfterUpdateArgs args = new DoAfterUpdateArgs(applicationsParamsBase, ds);
                        this.DoAfterUpdatePre(this, args);
                    }

                    this.AfterUpdate(ds, affectedRows);

                    if (this.DoAfterUpdatePost != null)
                    {
                        DoAfterUpdateArgs args = new DoAfterUpdateArgs(applicationsParamsBase, ds);
                        this.DoAfterUpdatePost(this, args);
                    }

                }
                finally { DBS.CloseConnection(); }
            }
        }

        /// <summary>
        /// Usado para limpar o cache em memória e registrar na tabela GCACHEPARAMS que o cache da classe (className e cacheId) foi atualizado.
        /// </summary>
        /// <param name="classParamFullName"></param>
        /// <param name="parameters"></param>
        private void UpdateCache(string classParamFullName, object[] parameters)
        {
            // Clears this process's memory entry, then stamps GCACHEPARAMS under the key
            // HasModified queries, so a process still holding that entry reloads on its next hit.
            SOLRITRAParamsCacheServer.ClearCacheByClassName(classParamFullName, parameters);
            string cacheKey = SOLRITRAParamsCacheServer.GetCacheKey(classParamFullName, parameters);
            this.UpdateGCacheParams(classParamFullName, cacheKey);
        }

        /// <summary>
        /// Usado para retornar a identificação do cache
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public string GetCacheKey(object[] parameters)
        {
            // Builds "TypeFullName;p1;p2;" and renders null as empty text; for example, parameters
            // {1, null, "A"} on type X.Y give "X.Y;1;;A;".
            StringBuilder sb = new StringBuilder(this.GetType().FullName + ";");
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                    sb.Append(Convert.ToString(parameters[i]) + ";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Método virtual para ser implementado pelos desenvolvedores que herdam desta classe.
        /// 
        /// </summary>
        /// <param name="applicationParamsBase"></param>
        protected virtual void AfterCreateClass(SOLRITRAApplicationParamsBase applicationParamsBase)
        {
        }

        /// <summary>
        /// Runs after Save has filled the dataset and before the connection and transaction are
        /// opened.
        /// </summary>
        protected virtual void BeforeUpdate(DataSet dataSet)
        {
        }

        /// <summary>
        /// Receives the count returned by DoUpdateData, called after the commit.
        /// </summary>
        protected virtual void AfterUpdate(DataSet dataSet, Int32 rowsAffected)
        {
        }

        private void MergeCurrentTable(DataTable dt, DataSet ds)
        {
            // Needs a non-empty source table and a same-named table in the dataset; otherwise
            // nothing is copied.
            Boolean ok = ((dt != null) && (dt.Rows.Count > 0) && (ds != null) && (ds.Tables.Count > 0) && ds.Tables.Contains(dt.TableName));
            if (ok)
            {
                // Rows already read from the database win; the object's rows are copied only into
                // an empty table, and they are added as new rows.
                if (ds.Tables[dt.TableName].Rows.Count == 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        ds.Tables[dt.TableName].Rows.Add(row.ItemArray);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Método virtual para ser implementado pelos desenvolvedores que herdam desta classe.
        /// </summary>
        /// <param name="propertyInfo"></param>
        protected virtual void ValidateProperty(PropertyInfo propertyInfo, object oldValue)
        {
        }


        /// <summary>
        /// Método usado para validar os parâmetros do sistema na atualização.
        /// </summary>
        protected virtual void ValidateParams()
        {
            // Each changed property is passed to ValidateProperty together with its logged value
            // as oldValue; the negative-value check then covers every marked property, changed or
            // not.
            Dictionary<PropertyInfo, object> changedPropsDict = _applicationsParamsBase.ChangedLog();

            foreach (var changedProp in changedPropsDict)
            {
                this.ValidateProperty(changedProp.Key, changedProp.Value);
            }

            this.ValidateNegative(this.ApplicationsParams);
        }

        public void ValidateNegative(Object objToValidate)
        {
            // The message starts with the resource header, and the final length check compares
            // against that header to tell whether any field was added.
            StringBuilder message = new StringBuilder(Resources.SLibOsSeguintesCamposNaoPodemSerNegativos);

            Type type = objToValidate.GetType();
            PropertyInfo[] props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);

            foreach (PropertyInfo prop in props)
            {
                // Properties without the attribute, inherited included, are skipped; when there
                // are several, only the first attribute's DisplayName is used.
                Object[] attributes = prop.GetCustomAttributes(typeof(SOLRITRAValidateNegativeAttribute), true);

                if (attributes.Length == 0)
                {
                    continue;
                }

                SOLRITRAValidateNegativeAttribute billingValidationAttribute = (SOLRITRAValidateNegativeAttribute)attributes[0];

                Object value = null;
                value = prop.GetValue(objToValidate, null);

                decimal valueDecimal = new decimal();

                try
                {
                    // A value that cannot be converted skips the property instead of failing
                    // validation.
                    valueDecimal = SOLRITRAConvert.ToDecimal(value, 0M);
                }
                catch
                {
                    continue;
                }

                if (valueDecimal < 0M)
                    message.AppendLine(billingValidationAttribute.DisplayName);
            }

            // For example, marked properties holding -3 and 5 add one DisplayName line for the
            // first property, so the exception is thrown listing only that field.
            if (message.Length > Resources.SLibOsSeguintesCamposNaoPodemSerNegativos.Length)
                throw new SOLRITRAValidateException(message.ToString());
        }

        /// <summary>
        /// Le os parametros estaticos do tipo definido por GetApplicationParamsType sem acesso ao banco de dados.
        /// 
        /// CUIDADO: Para funcionar e optimo que a classe herde do SOLRITRAParamsGenericEditor
        /// </summary>
        /// <param name="throwOnLoadError"></param>
        /// <returns></returns>
        public SOLRITRAApplicationParamsBase ReadParamsFromDataTable(bool throwOnLoadError, object[] parameters)
        {
            // Builds an instance without reading the database; the object gets only what
            // AfterCreateClass puts into it.
            this.InitServer();
            _applicationsParamsBase = null;

            Type typeApParams = this.GetApplicationParamsType();
            if (typeApParams == null || !typeApParams.IsSubclassOf(typeof(SOLRITRAApplicationParamsBase)))
                throw new ApplicationException(Resources.SLibValidPSClasseParametrosInvalida);

            SOLRITRAApplicationParamsBase editorParams = (SOLRITRAApplicationParamsBase)typeApParams.Assembly.CreateInstance(typeApParams.FullName);

            editorParams.ReadParameters = parameters;
            // Here ReadParameters is set before AfterCreateClass runs, the reverse of the order in
            // ReadParamsFromDB.
            AfterCreateClass(editorParams, parameters);
            return editorParams;
        }

        /// <summary>
        /// Marca o cache da classe de parâmetros como modificado.
        /// </summary>
        /// <param name="cacheId"></param>
        protected void SetCacheModified(String cacheId)
        {
            // Uses the parameters type's full name as the class name for both the memory clear and
            // the stamp.
            this.SetCacheModified(this.GetApplicationParamsType().FullName, cacheId);
        }

        /// <summary>
        /// Marca o cache da classe informada como modificado.
        /// </summary>
        /// <param name="className"></param>
        /// <param name="cacheId"></param>
        protected void SetCacheModified(String className, String cacheId)
        {
            // Clears the memory entry for the class and id before recording the new stamp; the key
            // is built from a one-element array holding cacheId.
            SOLRITRAParamsCacheServer.ClearCacheByClassName(className, cacheId);
            // GCACHEPARAMS guarda a chave do cache ("classe-id"), a que o HasModified procura
            this.UpdateGCacheParams(className, SOLRITRAParamsCacheServer.GetCacheKey(className, new object[] { cacheId }));
        }

        /// <summary>
        /// Registra na tabela GCACHEPARAMS a data de modificação do cache.
        /// </summary>
        /// <param name="className"></param>
        /// <param name="cacheKey"></param>
        private void UpdateGCacheParams(String className, String cacheKey)
        {
            if (this.DBS == null)
                this.InitServer();

            // Deleting first replaces any earlier row for this class and key; LASTMODIFIED takes
            // this process's local time, which HasModified compares with cached items.
            this.DBS.QueryExec("DELETE FROM GCACHEPARAMS WHERE CLASSNAME = :CLASSNAME AND UNIQUEID = :UNIQUEID", new Object[] { className, cacheKey });
            this.DBS.QueryExec(@"INSERT INTO GCACHEPARAMS (CLASSNAME, UNIQUEID, LASTMODIFIED, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) 
                           VALUES (:CLASSNAME, :UNIQUEID, :LASTMODIFIED, 'SYSTEM', $DATE, 'SYSTEM', $DATE)", new Object[] { className, cacheKey, DateTime.Now });
        }

        protected Boolean UseAutomaticCache
        {
            get
            {
                // The forced configuration option wins, so the setter cannot turn caching off
                // while it is enabled.
                if (this.UseForcedAutomaticCache)
                    return true;
                return _useAutomaticaCache;
            }
            set
            {
                _useAutomaticaCache = value;
            }
        }

        private Boolean UseForcedAutomaticCache
        {
            get
            {
                // Read from configuration once per instance, defaulting to false, then reused.
                if (!_useForcedAutomaticCache.HasValue)
                    _useForcedAutomaticCache = GARMEREL.Lib.ConfigOptions.Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.UseForcedAutomaticCache, false);
                return _useForcedAutomaticCache.Value;
            }
        }

        #region C A C H E
        /// <summary>
        /// The Obsolete attribute has its error flag set, so compiling a call to this member or the
        /// ones below fails.
        /// </summary>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public void ClearAllCache()
        {
            if (!KVSCacheProvider.KVSCacheEnabled)
                SOLRITRAParamsCacheServer.ClearAllCache();
        }

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public void ClearCache()
        {
            if (!KVSCacheProvider.KVSCacheEnabled)
            {
                Type type = this.GetApplicationParamsType();
                if (type == null || !type.IsSubclassOf(typeof(SOLRITRAApplicationParamsBase)))
                    throw new ApplicationException(Resources.SLibValidPSClasseParametrosInvalida);

                SOLRITRAParamsCacheServer.ClearCache(type.FullName);
            }
        }

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]

        public KeyValuePair<SOLRITRAApplicationParamsBase, DateTime> ReadCachedParams(int codColigada, string codUsuario, bool throwOnLoadError, DateTime cacheTime, object[] parameters)
        {
            // Always yields a null parameters object paired with the current time.
            return new System.Collections.Generic.KeyValuePair<SOLRITRAApplicationParamsBase, System.DateTime>(null, DateTime.Now);
        }

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public KeyValuePair<SOLRITRAApplicationParamsBase, DateTime> ReadCachedParams(int codColigada, string codUsuario, bool throwOnLoadError, DateTime cacheTime, object dbs, object[] parameters)
        {
            return new System.Collections.Generic.KeyValuePair<SOLRITRAApplicationParamsBase, System.DateTime>(null, DateTime.Now);
        }
        #endregion

        #region Obsoletos
        /// <summary>
        /// Permite ler as coligadas permitidas para o modulo e usuario.
        /// 
        /// !ATENCAO Nao deve ser usado internamente no banco de dados, use o proprio banco de dados
        /// para isto (select de KPERMIS) para melhor controle de transacao.
        /// </summary>
        /// <param name="module"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public short[] GetAllowedColigadas(string module, string user)
        {
            // Always yields null.
            return null;
        }
        #endregion

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        protected void AddToCache(String cacheId, DataSet dataSet)
        {
        }

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        protected Boolean ReadFromCache(String cacheId, DataSet dataSet)
        {
            return false;
        }

        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        public short[] GetAllowedColigadas(int securityId, string user)
        {
            this.InitServer();
            List<Int16> coligadas = new List<Int16>();

            // Union of companies reachable through the user's profiles for the given menu tag and
            // companies where the user holds supervisor permission; DISTINCT and UNION both drop
            // duplicates.
            String sql = @"SELECT DISTINCT U.CODCOLIGADA  
                       FROM GAUTZMENU A (NOLOCK)
                       INNER JOIN GUSRPERFIL U (NOLOCK) ON U.CODPERFIL = A.CODPERFIL AND U.CODSISTEMA = A.CODSISTEMA 
                       INNER JOIN GPERFIL P (NOLOCK) ON P.CODPERFIL = U.CODPERFIL AND P.CODSISTEMA = U.CODSISTEMA 
                       WHERE U.CODUSUARIO = :CODUSUARIO AND A.TAGMENU = :TAGMENU
                       UNION
                       SELECT CODCOLIGADA FROM GPERMIS (NOLOCK)
                       WHERE CODUSUARIO = :CODUSUARIO2 AND CODSISTEMA = 'G' and SUPERVISOR = 1";

            // The user is supplied twice because the query uses two separate placeholders, and
            // securityId is passed as text to match TAGMENU.
            using (DataTable dt = DBS.QuerySelect("PERMIS", sql, new Object[] { user, Convert.ToString(securityId), user }))
            {
                foreach (DataRow dr in dt.Rows)
                    coligadas.Add(Convert.ToInt16(dr["CODCOLIGADA"]));
            }
            return coligadas.ToArray();
        }

        [Obsolete("Esse método deve ser utilizado somente ate a versão 2602!", true)]
        public void ClearCache(string fullClassName, params object[] parameters)
        {
            // Performs the same memory clear and GCACHEPARAMS stamp that UpdateParams does after
            // writing.
            this.UpdateCache(fullClassName, parameters);
        }
    }
}
