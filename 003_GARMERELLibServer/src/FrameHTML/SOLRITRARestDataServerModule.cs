/*
 * Serves a REST-style front end over data servers. A service catalogue is parsed from an embedded
 * semicolon-separated resource. For one service, WADL and schema documents are built by loading
 * every broker-registered data server that passes the service's row filter. Create, read, update,
 * delete and lookup requests are handled by creating a data server by name and translating between
 * JSON payloads and DataSets. The catalogue, WADL and schema caches are static, isolated per
 * database, and each has its own lock. The list of loaded data-server descriptions is held per
 * instance and disposed after each WADL or schema build. Request methods catch exceptions and
 * report them as coded messages on the returned response.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Web.Caching;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using GARMEREL.Lib.Communication;
using GARMEREL.Lib.Interfaces.FrameHTML;
using GARMEREL.Lib.Interfaces.RestService;
using GARMEREL.Lib.Monitoring.Tracklog;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Derives from SOLRITRAModule and uses its DBS. Every public method is virtual, so a subclass
    /// can replace one step, such as WADL generation or a single verb, without copying the rest.
    /// </summary>
    public class SOLRITRARestDataServerModule : SOLRITRAModule
    {
        #region Atributos

        /// <summary>
        /// One lock object per cache. Clearing one cache never blocks a reader of another cache.
        /// </summary>
        private static readonly object _lockDataServerInfoCache = new object();
        private static readonly object _lockWadlCache = new object();
        private static readonly object _lockServiceCache = new object();
        private static readonly object _lockSchemaCache = new object();
        /// <summary>
        /// Holds generated WADL documents, keyed by service name plus host plus port. It is static,
        /// so all module instances share it within a database.
        /// </summary>
        private static readonly Cache.IRMSCacheService _wadlCache = Cache.CacheService.CreateCache(typeof(SOLRITRARestDataServerModule), "_wadlCache", Cache.CacheIsolation.IsolatedByDataBase);
        /// <summary>
        /// Holds schema documents keyed by service name only. A service has one schema whatever
        /// host or port asked for it.
        /// </summary>
        private static readonly Cache.IRMSCacheService _schemaCache = Cache.CacheService.CreateCache(typeof(SOLRITRARestDataServerModule), "_schemaCache", Cache.CacheIsolation.IsolatedByDataBase);
        /// <summary>
        /// Holds the parsed service catalogue under the single key SERVICE_CACHE_KEY.
        /// </summary>
        private static readonly Cache.IRMSCacheService _serviceCache = Cache.CacheService.CreateCache(typeof(SOLRITRARestDataServerModule), "_serviceCache", Cache.CacheIsolation.IsolatedByDataBase);
        /// <summary>
        /// Filled lazily by LoadDataServersInfo for whichever service asks first. It has no service
        /// key, so it must be cleared after each WADL or schema build before another service can
        /// use it.
        /// </summary>
        private List<SOLRITRARestDataServerInfo> _dataServerInfoCache = null; //sempre que mudar o tratamento do cache por favor verificar SOLRITRADataServerModuleBase
        private const bool CACHE_ENABLED = true;

        #endregion

        #region Tipos aninhados

        /// <summary>
        /// Integer codes a client may put in the $state column of each row. GroupRowsByState reads
        /// them, and rows whose code is Unchanged or unknown are left out of the update merge.
        /// </summary>
        enum FrameHtmlRowState
        {
            Unchanged = 0,
            Inserted = 1,
            Modified = 2,
            Deleted = 3
        }

        #endregion

        #region Metodos

        #region Veiculo de informacao sobre os data server
        /// <summary>
        /// Optional per-row column in incoming JSON tables. MergeForUpdate reads it to sort rows
        /// and removes it before merging into the stored record.
        /// </summary>
        private const string STATE_COLUMN = "$state";
        /// <summary>
        /// Empties all four caches. The per-instance server list goes first so that its DataSets
        /// are disposed. Each static cache is cleared only while its own lock is held, so a
        /// concurrent Get or Put on that cache cannot interleave with the clear.
        /// </summary>
        public virtual void ClearCache()
        {
            ClearDataServerInfoCache();
            lock (_lockWadlCache)
                _wadlCache?.Clear<XDocument>();
            lock (_lockSchemaCache)
                _schemaCache?.Clear<XDocument>();
            lock (_lockServiceCache)
                _serviceCache?.Clear<List<RestServiceInfo>>();
        }
        /// <summary>
        /// Disposes every held description before dropping the list. Setting the field to null is
        /// what makes the next LoadDataServersInfo rebuild the list from broker data.
        /// </summary>
        private void ClearDataServerInfoCache()
        {
            lock (_lockDataServerInfoCache)
            {
                if (_dataServerInfoCache != null)
                {
                    foreach (var item in _dataServerInfoCache)
                        item.Dispose();
                    _dataServerInfoCache.Clear();
                    _dataServerInfoCache = null;
                }
            }
        }
        #endregion

        #region Services list
        /// <summary>
        /// Only one key is needed, because the catalogue does not vary by service or request.
        /// </summary>
        private const string SERVICE_CACHE_KEY = "SERVICECACHEKEY";
        /// <summary>
        /// Reads the cached catalogue, keeps only entries whose Name matches exactly when a name is
        /// given, and then pages the result. With 10 entries and start 8, a limit of 0 becomes
        /// 10-8=2 and a limit of 5 becomes Math.Min(5,2)=2, so items 8 and 9 are returned. A start
        /// beyond Count gives a negative count, which makes GetRange throw.
        /// </summary>
        public virtual List<SOLRITRAFrameHtmlService> GetRestServices(string name, int start, int limit, bool useSVCExtension)
        {
            var services = LoadServicesList();
            // FindAll builds a new list, so the paging below never changes the shared cached list.
            services = string.IsNullOrEmpty(name) ? services : services.FindAll(s => s.Name == name);

            limit = limit == 0 ? services.Count - start : Math.Min(limit, services.Count - start);
            services = services.GetRange(start, limit).ToList();

            // string.Format places the extension at any {0} inside each catalogue Descriptor. For
            // example, a descriptor "x{0}" becomes "x.svc" when the flag is set and "x" when it is
            // not.
            var svcExtension = useSVCExtension ? ".svc" : "";

            List<SOLRITRAFrameHtmlService> restServices = services.ConvertAll(s => new SOLRITRAFrameHtmlService()
            {
                Description = s.Description,
                Descriptor = string.Format(s.Descriptor, svcExtension),
                ID = s.ID,
                Name = s.Name,
                Type = s.Type
            });

            return restServices;
        }

        /// <summary>
        /// Carrega a lista de serviços disponíveis
        /// </summary>        
        private List<RestServiceInfo> LoadServicesList()
        {
            // Returns the cached list itself and not a copy. The callers in this class only read
            // it.
            List<RestServiceInfo> services;

            // The check and the load happen under one lock, so concurrent first calls parse the
            // resource only once and all get the same list instance.
            lock (_lockServiceCache)
            {
                services = _serviceCache.Get<List<RestServiceInfo>>(SERVICE_CACHE_KEY);
                if (services == null)
                {
                    services = LoadServicesListFromFile();
                    _serviceCache.Put(SERVICE_CACHE_KEY, services);
                }
            }

            return services;
        }

        /// <summary>
        /// Parses one catalogue entry per line. Each line must have exactly six fields, in this
        /// order: name, description, descriptor, integer ID, type and filter. For example,
        /// "A;B;C;5;T;F" gives ID 5 and filter "F". A line with any other field count, including a
        /// blank line, is skipped. A non-numeric ID throws FormatException.
        /// </summary>
        private List<RestServiceInfo> LoadServicesListFromFile()
        {
            List<RestServiceInfo> services = new List<RestServiceInfo>();

            using (StringReader sr = new StringReader(Server.Properties.Resources.rest_dataservers))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    string[] value = line.Split(';');

                    if (value.Length != 6)
                        continue;

                    services.Add(new RestServiceInfo()
                    {
                        Name = value[0],
                        Description = value[1],
                        Descriptor = value[2],
                        ID = Convert.ToInt32(value[3]),
                        Type = value[4],
                        Filter = value[5]
                    });
                }
            }

            return services;
        }
        #endregion

        #region Auth
        /// <summary>
        /// Returns the same five fixed key/value pairs as a JSON object on every call. No caller or
        /// context is consulted.
        /// </summary>
        public virtual string GetUserData()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            ret.Add("username", "Sample | HTML Framework");
            ret.Add("login", "framework");
            ret.Add("email", "framework@company.example");
            ret.Add("dialect", "pt");
            ret.Add("sample-html", "sample");

            return SOLRITRAJsonSerializer.Serialize(ret, new SOLRITRAJsonSerializerSettings());
        }
        #endregion

        #region Wadl
        /// <summary>
        /// The cache key is plain concatenation, so "Svc", "host" and ":80" give "Svchost:80". On a
        /// miss, the method builds the WADL, caches it, and also warms the schema cache for the
        /// service. The provider is therefore only used when either document is built.
        /// </summary>
        public virtual XDocument GetServiceWadl(string serviceName, string hostName, string port, IRMSSchemaProvider provider)
        {
            var cacheKey = serviceName + hostName + port;
            var entry = _wadlCache.Get<XDocument>(cacheKey);

            lock (_lockWadlCache)
            {
                if (entry == null)
                {
                    XDocument wadl = GetServiceWadlInternal(serviceName, hostName, port);

                    bool hasSchemaDependency = true;
                    if (hasSchemaDependency)
                    {
                        _wadlCache.Put(cacheKey, wadl);

                        // On a schema miss this reuses the server list still held from the WADL
                        // build, so assemblies are not loaded a second time. Clearing afterwards
                        // releases that list, because it is not keyed by service and must not
                        // serve the next service asked for.
                        GetServiceSchema(serviceName, provider);
                        ClearDataServerInfoCache();

                        return wadl;
                    }
                }
            }

            return entry;
        }

        /// <summary>
        /// Returns null when the service's filter matches no loadable data server. In that case no
        /// template is expanded.
        /// </summary>
        private XDocument GetServiceWadlInternal(string serviceName, string hostName, string port)
        {
            var listOfServerInfo = LoadDataServersInfo(serviceName);

            if (listOfServerInfo == null || listOfServerInfo.Count == 0)
                return null;

            // The parallel loader adds items in no fixed order. Sorting by name gives the
            // resources element a stable order between builds.
            listOfServerInfo.Sort((s, t) => s.Name.CompareTo(t.Name));

            var sResources = LoadResourcesElement(listOfServerInfo);
            var sWadl = LoadWadl(serviceName, sResources, hostName, port);

            return XDocument.Parse(sWadl);
        }

        /// <summary>
        /// Builds the shared list only when it is null. If it is already filled, it is returned as
        /// is, even when it was loaded for another service name.
        /// </summary>
        private List<SOLRITRARestDataServerInfo> LoadDataServersInfo(string serviceName)
        {
            lock (_lockDataServerInfoCache)
            {
                if (_dataServerInfoCache == null)
                    _dataServerInfoCache = LoadInfoFromBrokerData(serviceName);
            }
            return _dataServerInfoCache;
        }

        /// <summary>
        /// Selects broker entries with locale "BRA", type "S" and an empty subtype, ordered by Id.
        /// It copies them into a DataTable with Id, FullClassName and Assembly columns. That lets
        /// the service's catalogue Filter be applied as a DataView row-filter expression over those
        /// three columns.
        /// </summary>
        private List<SOLRITRARestDataServerInfo> LoadInfoFromBrokerData(String serviceName)
        {
            List<SOLRITRARestDataServerInfo> listOfInfo = new List<SOLRITRARestDataServerInfo>();
            List<BrokerItem> brokerItems = SOLRITRABrokerModule.AllBrokerEntries.Where(item => item.LocaleId == "BRA" && item.Type == "S" && item.SubType == "" && true)
                .Select(item => item)
                .OrderBy(item => item.LocaleId)
                .ThenBy(item => item.Id)
                .ToList();

            // Called before any work is done. An unknown service name throws the validation
            // exception before the broker rows are loaded.
            string prefixFilter = GetPrefixFilter(serviceName);

            using (System.Data.DataTable dtBroker = new System.Data.DataTable())
            {
                dtBroker.Columns.AddRange(new System.Data.DataColumn[] { new System.Data.DataColumn("Id"),
                                                                         new System.Data.DataColumn("FullClassName"),
                                                                         new System.Data.DataColumn("Assembly")
                                                                       });
                foreach (var item in brokerItems)
                {
                    dtBroker.Rows.Add(new object[] { item.Id, item.FullClassName, item.Assembly });
                }
                // Marks every added row unchanged, so the view over current rows sees them as
                // stored rows.
                dtBroker.AcceptChanges();

                // A malformed filter expression in the catalogue makes this constructor throw. The
                // null sort keeps the Id order produced by the query above.
                DataView serversView = new DataView(dtBroker, prefixFilter, null, DataViewRowState.CurrentRows);

                // Each worker fills its own thread-local list without locking. The final delegate
                // merges each local list into listOfInfo under a lock, so shared access is limited
                // to one AddRange per worker. Rows whose server cannot be loaded return null and
                // are skipped.
                Parallel.For(0, serversView.Count, () => new List<SOLRITRARestDataServerInfo>(),
                    (i, state, localList) =>
                    {
                        SOLRITRARestDataServerInfo info = GetDataServerInfo(serversView[i].Row);
                        if (info != null)
                            localList.Add(info);
                        return localList;
                    },
                    localList =>
                    {
                        if (localList != null && localList.Count > 0)
                        {
                            lock (listOfInfo)
                            {
                                listOfInfo.AddRange(localList);
                            }
                            localList.Clear();
                        }
                    }
                );
            }
            return listOfInfo;
        }

        private string GetPrefixFilter(string serviceName)
        {
            var services = LoadServicesList();
            var service = services.Find(i => i.Name == serviceName);

            if (service == null || service.Filter == null)
                throw new SOLRITRAValidateException(Server.Properties.Resources.SLibRestDataServerModuleServiceNotFound);

            return service.Filter;
        }

        /// <summary>
        /// Resolves a broker row to a description of the data server it names. The assembly path is
        /// mapped under the servers path and loaded, and the class is looked up by full name. Only
        /// a public, non-abstract class implementing IRMSDataServer is instantiated. Any missing
        /// piece, such as no assembly, no type, a failed constructor or no tables, yields null
        /// instead of an exception.
        /// </summary>
        private SOLRITRARestDataServerInfo GetDataServerInfo(DataRow row)
        {
            string dataServerName = string.Empty;
            string className = string.Empty;
            string assembly = string.Empty;

            dataServerName = row["Id"].ToString();
            className = row["FullClassName"].ToString();
            assembly = row["Assembly"].ToString();
            assembly = SOLRITRABroker.GetAssemblyDir(assembly, SOLRITRABroker.Params.ServersPath);

            Assembly ass = SOLRITRABroker.LoadAssembly(assembly);

            if (ass != null)
            {
                var type = ass.GetType(className, false);
                // The interface test compares the interface's simple name, ignoring case, and not
                // its full type identity.
                if (type != null && type.IsClass && type.IsPublic && type.IsAbstract == false && type.GetInterface(typeof(IRMSDataServer).Name, true) != null)
                {
                    IRMSDataServer server = null;
                    DataSet ds = null;

                    try
                    {
                        server = CreateDataServerInstance(type);

                        if (server == null)
                            return null;

                        // The Boolean result is not used. The null and table-count check below
                        // decides whether the server produced a usable DataSet.
                        SOLRITRAFrameHtmlUtils.TryGetDataSet(server, out ds);

                        if (ds == null || ds.Tables.Count == 0)
                            return null;

                        // The DataSet is handed to the description before the server is disposed
                        // in the finally block. The finally runs on every return path, including
                        // the null returns above.
                        return new SOLRITRARestDataServerInfo(dataServerName, className, assembly, ds);
                    }
                    finally
                    {
                        server?.Dispose();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Any exception from the constructor, including the absence of a parameterless
        /// constructor, becomes null. One faulty server is then skipped instead of failing the
        /// whole parallel load with an aggregate exception.
        /// </summary>
        private IRMSDataServer CreateDataServerInstance(Type type)
        {
            try
            {
                return (IRMSDataServer)Activator.CreateInstance(type);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the embedded WADL template by plain text replacement. The port text goes in
        /// verbatim at the {portwithcolon} placeholder, so any separator must already be part of
        /// the string passed in.
        /// </summary>
        private string LoadWadl(string serviceName, string resources, string hostName, string port)
        {
            return Server.Properties.Resources.base_wadl.Replace("{hostname}", hostName)
                                  .Replace("{portwithcolon}", port)
                                  .Replace("{serviceName}", serviceName)
                                  .Replace("{dataServerResource}", resources);
        }

        /// <summary>
        /// Expands the per-server resource template once for each description, in list order, and
        /// ends each expansion with a newline. The request type is the name of the server's first
        /// DataSet table, and the response type is always "Return".
        /// </summary>
        private string LoadResourcesElement(List<SOLRITRARestDataServerInfo> listOfServerInfo)
        {
            string resources = string.Empty;

            foreach (var serverInfo in listOfServerInfo)
            {
                resources += Server.Properties.Resources.dataserver_resource.Replace("{dataservername}", serverInfo.Name)
                                                              .Replace("{requesttype}", serverInfo.DataSet.Tables[0].TableName)
                                                              .Replace("{responsetype}", "Return");
                resources += Environment.NewLine;
            }

            return resources;
        }
        #endregion

        #region Schema

        /// <summary>
        /// The check, build and store all run under the schema lock, so one service's schema is
        /// built by one caller at a time. The server list is cleared only after a build, which
        /// leaves later cache hits untouched.
        /// </summary>
        public virtual XDocument GetServiceSchema(string serviceName, IRMSSchemaProvider provider)
        {
            XDocument ret;

            lock (_lockSchemaCache)
            {
                ret = _schemaCache.Get<XDocument>(serviceName);

                if (ret == null)
                {
                    List<SOLRITRARestDataServerInfo> listOfServerInfo = LoadDataServersInfo(serviceName);

                    ret = provider.GetSchema(listOfServerInfo);

                    bool hasSchemaDependency = true;

                    if (hasSchemaDependency)
                    {
                        _schemaCache.Put(serviceName, ret);
                        ClearDataServerInfoCache();

                        return ret;
                    }
                }
            }

            return ret;
        }
        #endregion

        #region GetRecord
        /// <summary>
        /// Reads one record by its composite id. The result is copied into a new DataSet with Clone
        /// for the structure and Merge for the rows, and is classified three ways. No master table
        /// gives MSG_0017 as an error. An empty master table gives MSG_0001 as info, with the id in
        /// the text. Otherwise the ID column is added and Length is 1. Any exception is reported as
        /// MSG_0002.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse GetRecord(SOLRITRAContext context, string dataServerName, string id, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    DataSet originalDs = GetOriginalRecord(server, context, ownerData, id);

                    DataSet ds = originalDs.Clone();
                    ds.Merge(originalDs);

                    var masterTable = DataProps.GetMasterTable(ds);

                    if (masterTable == null)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Message, "error");
                    }
                    else if (masterTable.Rows.Count == 0)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0001.Code, string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0001.Message, id), "info");
                    }
                    else
                    {
                        // Unlike the list methods, this call also passes the requested id through.
                        SOLRITRARestDataUtils.AddColumnID(masterTable, true, id);

                        response.Data = ds;
                        response.Length = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0002.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region GetAllRecords
        /// <summary>
        /// Deserializes the search text into a filter array. The total match count is queried
        /// separately from the paged read, and the read runs with filter security checking switched
        /// on.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse GetAllRecords(SOLRITRAContext context, string dataServerName, int startRecord, int maxRecords, string search, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    var filter = GARMEREL.Lib.FrameHTML.SOLRITRAFrameHtmlFilter.Deserialize(search);

                    int totalRecords = server.GetTotalRecords(context, filter, ownerData);

                    ReadViewEventArgs readArgs = new ReadViewEventArgs()
                    {
                        Context = context,
                        Filter = filter,
                        StartRecord = startRecord,
                        MaxRecords = maxRecords,
                        OwnerData = ownerData,
                        CheckFilterSecurity = true
                    };

                    DataSet ds = server.ReadView(readArgs);

                    var masterTable = DataProps.GetMasterTable(ds);

                    if (masterTable == null)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Message, "error");
                    }
                    else if (masterTable.Rows.Count == 0)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0003.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0003.Message, "info");
                    }
                    else
                    {
                        SOLRITRARestDataUtils.AddColumnID(masterTable, true);

                        response.Data = ds;
                        // Length carries the total match count, not the page size. For example,
                        // with 250 matches and maxRecords 50, Data holds 50 rows and Length is
                        // 250.
                        response.Length = totalRecords;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0004.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region CreateRecord
        /// <summary>
        /// Creates a record from JSON. An empty or null payload is rejected with MSG_0005 before
        /// any data server is created. Otherwise the payload is shaped by the server's schema and
        /// saved. A save result of 0 is reported as MSG_0006 and leaves Data unset.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse CreateRecord(SOLRITRAContext context, string dataServerName, string data, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                if (!IsInputDataValid(data))
                {
                    response.Data = null;
                    response.Length = 0;
                    AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0005.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0005.Message, "warning");
                    return response;
                }

                int result = 0;

                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    // The schema DataSet is the starting point. The JSON is deserialized into its
                    // concrete type, so the tables and column names line up with the server's
                    // DataSet.
                    DataSet schemaDs = ReadSchema(server, context, ownerData);

                    DataSet dsFromJson = (DataSet)SOLRITRAJsonSerializer.Deserialize(data, schemaDs.GetType(), new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                    // Complement tables, whose names end in COMPL, need their columns added and
                    // typed in the JSON copy before the metadata merge can match them.
                    ParseComplementaryTableFields(schemaDs, dsFromJson);

                    DataSet newDs = MetadataUtils.MergeDataSetFromSchemedDataSet(schemaDs, dsFromJson, dataServerName);

                    schemaDs.Merge(newDs);

                    // SaveRecord takes the DataSet by reference. The lines below therefore use
                    // whatever DataSet it leaves in schemaDs, and not necessarily the one passed
                    // in.
                    result = server.SaveRecord(context, ref schemaDs, ownerData);

                    if (result == 0)
                    {
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0006.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0006.Message, "warning");
                    }
                    else
                    {
                        // Uses the first table by index here, where the read paths look the master
                        // table up through DataProps.
                        SOLRITRARestDataUtils.AddColumnID(schemaDs.Tables[0], true);

                        DataSet cloneDs = schemaDs.Clone();
                        cloneDs.Merge(schemaDs);

                        response.Data = cloneDs;
                        response.Length = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0007.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region UpdateRecord
        /// <summary>
        /// Replaces a stored record with JSON data. The order of steps is: check the payload; read
        /// the stored record by id; require a master table (MSG_0017) that has rows (otherwise
        /// MSG_0012); shape the JSON with the schema; apply it to the stored DataSet; and save only
        /// if exactly one incoming master row remains valid. Every rejection is reported on the
        /// response, and nothing is saved for it.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse UpdateRecord(SOLRITRAContext context, string dataServerName, string id, string data, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                if (!IsInputDataValid(data))
                {
                    response.Data = null;
                    response.Length = 0;
                    AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0008.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0008.Message, "warning");
                    return response;
                }

                int result = 0;

                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    DataSet originalDs = GetOriginalRecord(server, context, ownerData, id);

                    var masterTable = DataProps.GetMasterTable(originalDs);

                    if (masterTable == null)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Message, "error");
                        return response;
                    }

                    if (OriginalRegisterExists(masterTable, response, id))
                    {
                        DataSet schemaDs = ReadSchema(server, context, ownerData);

                        // The JSON is deserialized into the stored record's DataSet type, not the
                        // schema's. The complement-field parsing below then compares it with the
                        // stored tables.
                        DataSet dsFromJson = (DataSet)SOLRITRAJsonSerializer.Deserialize(data, originalDs.GetType(), new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                        ParseComplementaryTableFields(originalDs, dsFromJson);

                        DataSet newDs = MetadataUtils.MergeDataSetFromSchemedDataSet(schemaDs, dsFromJson, dataServerName);

                        // This step changes originalDs in place. It also changes masterTable,
                        // which is one of its tables, and that is why the row count is tested
                        // again afterwards.
                        MergeForUpdate(originalDs, newDs, dataServerName);

                        if (masterTable.Rows.Count == 0)
                        {
                            string unexpectedErrorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0009.Message, Environment.NewLine, id);
                            AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0009.Code, unexpectedErrorMessage, "warning");
                        }
                        else if (HasMoreThanOneRegister(newDs.Tables[0]))
                        {
                            string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0010.Message, Environment.NewLine, id);
                            AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0010.Code, errorMessage, "warning");
                        }
                        else
                        {
                            result = server.SaveRecord(context, ref originalDs, ownerData);

                            if (result == 0)
                            {
                                string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0011.Message, Environment.NewLine, id);
                                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0011.Code, errorMessage, "warning");
                            }
                            else
                            {
                                SOLRITRARestDataUtils.AddColumnID(masterTable, true);

                                DataSet cloneDs = originalDs.Clone();
                                cloneDs.Merge(originalDs);

                                response.Data = cloneDs;
                                response.Length = 1;
                            }
                        }
                    }
                    else
                    {
                        string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0012.Message, Environment.NewLine, id);
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0012.Code, errorMessage, "warning");
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0013.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }

        /// <summary>
        /// A count above one means the payload tried to update more than one record through a
        /// single id.
        /// </summary>
        private bool HasMoreThanOneRegister(DataTable table)
        {
            return table.Rows.Count > 1;
        }

        /// <summary>
        /// Existence means at least one row in the master table returned for the id.
        /// </summary>
        private bool OriginalRegisterExists(DataTable table, SOLRITRAFrameHtmlResponse response, string id)
        {
            return table.Rows.Count > 0;
        }

        /// <summary>
        /// Only tables that exist by name in both DataSets are merged. Incoming tables the stored
        /// record lacks are ignored.
        /// </summary>
        private void MergeForUpdate(DataSet target, DataSet source, string dataServerName)
        {
            foreach (DataTable sourceTable in source.Tables)
            {
                if (target.Tables.Contains(sourceTable.TableName))
                    MergeForUpdate(target.Tables[sourceTable.TableName], sourceTable, dataServerName);
            }
        }

        /// <summary>
        /// Without a $state column, the source is merged as it is. With one, rows are sorted into
        /// inserted, modified and deleted copies that share the source's structure. The state
        /// column is dropped from those copies, the row states are set, and the copies are merged
        /// in that order. Both inserted and modified rows enter as Added, so Merge matches them to
        /// existing rows by primary key where the target defines one.
        /// </summary>
        private void MergeForUpdate(DataTable target, DataTable source, string dataServerName)
        {
            var insertTable = source.Clone();
            var modifiedTable = source.Clone();
            var deletedTable = source.Clone();

            if (source.Columns.Contains(STATE_COLUMN))
            {
                GroupRowsByState(source, insertTable, modifiedTable, deletedTable);

                // The column is removed first. Otherwise Merge, by default, would add a $state
                // column to the stored table.
                RemoveStateColumn(insertTable);
                RemoveStateColumn(modifiedTable);
                RemoveStateColumn(deletedTable);

                SetRowState(insertTable, DataRowState.Added);
                SetRowState(modifiedTable, DataRowState.Added);
                SetRowState(deletedTable, DataRowState.Deleted);

                target.Merge(insertTable);
                target.Merge(modifiedTable);
                target.Merge(deletedTable);
            }
            else
            {
                target.Merge(source);
            }
        }

        /// <summary>
        /// Each row is forced to the requested state. AcceptChanges runs first because SetAdded and
        /// SetModified require an Unchanged row. It also matters for deletion, because calling
        /// Delete on an Added row removes the row outright, while after AcceptChanges the row stays
        /// and is marked Deleted. Rows already in the target state are left alone.
        /// </summary>
        private void SetRowState(DataTable table, DataRowState state)
        {
            foreach (DataRow row in table.Rows)
            {
                switch (state)
                {
                    case DataRowState.Added:
                        if (row.RowState != DataRowState.Added)
                        {
                            row.AcceptChanges();
                            row.SetAdded();
                        }
                        break;
                    case DataRowState.Deleted:
                        if (row.RowState != DataRowState.Deleted)
                        {
                            row.AcceptChanges();
                            row.Delete();
                        }
                        break;
                    case DataRowState.Modified:
                        if (row.RowState != DataRowState.Modified)
                        {
                            row.AcceptChanges();
                            row.SetModified();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Copies each source row, keeping its values and row state, into the table matching its
        /// $state code. For example, a row with $state 3 goes to deleted, while codes 0 or 7 are
        /// dropped. A DBNull state value makes Convert.ToInt32 throw.
        /// </summary>
        private void GroupRowsByState(DataTable source, DataTable inserted, DataTable modified, DataTable deleted)
        {
            foreach (DataRow row in source.Rows)
            {
                FrameHtmlRowState state = (FrameHtmlRowState)Convert.ToInt32(row[STATE_COLUMN]);
                switch (state)
                {
                    case FrameHtmlRowState.Inserted:
                        inserted.ImportRow(row);
                        break;
                    case FrameHtmlRowState.Modified:
                        modified.ImportRow(row);
                        break;
                    case FrameHtmlRowState.Deleted:
                        deleted.ImportRow(row);
                        break;
                }
            }
        }

        /// <summary>
        /// Tolerates a table without the column, so it is safe to call on every group.
        /// </summary>
        private void RemoveStateColumn(DataTable table)
        {
            if (table.Columns.Contains(STATE_COLUMN))
                table.Columns.Remove(STATE_COLUMN);
        }

        #endregion

        #region UpdateRecordPartial
        /// <summary>
        /// Applies a partial JSON object to one stored record. Scalar properties overwrite
        /// same-named columns on the first master row, and array properties named after COMPL
        /// tables overwrite columns on those tables' first row. Properties matching no column are
        /// ignored. The missing-record, empty-after-merge and zero-save cases give the same
        /// messages as UpdateRecord.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse UpdateRecordPartial(SOLRITRAContext context, string dataServerName, string id, string data, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                if (!IsInputDataValid(data))
                {
                    response.Data = null;
                    response.Length = 0;
                    AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0008.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0008.Message, "warning");
                    return response;
                }

                int result = 0;

                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    DataSet originalDs = GetOriginalRecord(server, context, ownerData, id);

                    var masterTable = DataProps.GetMasterTable(originalDs);

                    if (masterTable == null)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0017.Message, "error");
                        return response;
                    }

                    if (OriginalRegisterExists(masterTable, response, id))
                    {
                        dynamic dsFromJson = SOLRITRAJsonSerializer.Deserialize(data, typeof(ExpandoObject), new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true }) as ExpandoObject;

                        if (dsFromJson.GetType().IsAssignableFrom(typeof(List<object>)))
                        {
                            string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0010.Message, Environment.NewLine, id);
                            AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0010.Code, errorMessage, "warning");
                            return response;
                        }

                        ParseComplementaryTableFieldsPartial(originalDs, (ExpandoObject)dsFromJson);

                        // Complement tables are written before the master row, but both changes
                        // sit in originalDs, which is saved once.
                        MergeForUpdatePartial(originalDs, (ExpandoObject)dsFromJson);

                        if (masterTable.Rows.Count == 0)
                        {
                            string unexpectedErrorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0009.Message, Environment.NewLine, id);
                            AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0009.Code, unexpectedErrorMessage, "warning");
                        }
                        else
                        {
                            result = server.SaveRecord(context, ref originalDs, ownerData);

                            if (result == 0)
                            {
                                string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0011.Message, Environment.NewLine, id);
                                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0011.Code, errorMessage, "warning");
                            }
                            else
                            {
                                SOLRITRARestDataUtils.AddColumnID(masterTable, true);

                                DataSet cloneDs = originalDs.Clone();
                                cloneDs.Merge(originalDs);

                                response.Data = cloneDs;
                                response.Length = 1;
                            }
                        }
                    }
                    else
                    {
                        string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0012.Message, Environment.NewLine, id);
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0012.Code, errorMessage, "warning");
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0013.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }

        /// <summary>
        /// Skips array-valued properties, which belong to complement tables, and writes every other
        /// property into row 0 of the master table. For example,
        /// {"NAME":"x","AGE":null,"ITEMCOMPL":[...]} sets NAME to "x" and AGE to DBNull and leaves
        /// ITEMCOMPL alone. A value the column type cannot take throws, and the caller reports it
        /// as MSG_0013.
        /// </summary>
        private void MergeForUpdatePartial(DataSet target, ExpandoObject source)
        {
            var seed = source.Where(kvp => kvp.Value == null || kvp.Value.GetType().IsAssignableFrom(typeof(List<object>)) == false);

            string key = DataProps.GetMasterTable(target).TableName;

            foreach (var column in seed)
            {
                if (target.Tables[key].Columns.Contains(column.Key))
                    target.Tables[key].Rows[0][column.Key] = column.Value ?? DBNull.Value;
            }
        }
        #endregion

        #region DeleteRecord
        /// <summary>
        /// Deletes the master row of the record named by id. The response carries the record as it
        /// was before deletion. A zero save result adds MSG_0014 but keeps that Data and Length 1.
        /// Any exception clears Data and Length so no record is reported alongside MSG_0016.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse DeleteRecord(SOLRITRAContext context, string dataServerName, string id, string data, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                int result = 0;

                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    DataSet originalDs = GetOriginalRecord(server, context, ownerData, id);

                    DataSet clonedDs = originalDs.Clone();
                    clonedDs.Merge(originalDs);

                    var masterTable = DataProps.GetMasterTable(clonedDs);

                    if (OriginalRegisterExists(masterTable, response, id))
                    {
                        // Copy duplicates both structure and rows, so the response keeps the row
                        // after the Delete below marks it in clonedDs.
                        response.Data = clonedDs.Copy();
                        response.Length = 1;

                        SOLRITRARestDataUtils.AddColumnID(response.Data.Tables[masterTable.TableName], true);

                        // Only the first master row is marked deleted. The save then runs on the
                        // whole cloned DataSet.
                        masterTable.Rows[0].Delete();

                        result = server.SaveRecord(context, ref clonedDs, ownerData);

                        if (result == 0)
                        {
                            string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0014.Message, Environment.NewLine, id);
                            AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0014.Code, errorMessage, "warning");
                        }
                    }
                    else
                    {
                        string errorMessage = string.Format(SOLRITRAFrameHtmlErrors.Instance.MSG_0015.Message, Environment.NewLine, id);
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0015.Code, errorMessage, "warning");
                    }
                }
            }
            catch (Exception ex)
            {
                response.Data = null;
                response.Length = 0;
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0016.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region GetRecordForZoom
        /// <summary>
        /// Returns lookup values as a name-to-value object. The result-field names come from
        /// resultFields split on ';' with empty entries dropped, so "CODE;;NAME" gives CODE and
        /// NAME. A null or empty value array is reported as MSG_0018.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse<object> GetRecordForZoom(SOLRITRAContext context, string dataServerName, string resultFields, string search, object ownerData)
        {
            SOLRITRAFrameHtmlResponse<object> response = new SOLRITRAFrameHtmlResponse<object>();

            try
            {
                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    string[] lookupFieldsList = resultFields == null ? null : resultFields.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    object[] lookFilter = GARMEREL.Lib.FrameHTML.SOLRITRAFrameHtmlFilter.Deserialize(search);

                    ReadLookupValuesEventArgs readArgs = new ReadLookupValuesEventArgs(context, lookupFieldsList, lookFilter, ownerData, false);

                    object[] lookupFields = server.ReadLookupValues(readArgs);

                    if (lookupFields == null || lookupFields.Length == 0)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0018.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0018.Message, "warning");
                    }
                    else
                    {
                        IDictionary<string, object> dicGetForZoom = new ExpandoObject();

                        // Values are paired with names by position. The first value goes under the
                        // first field name, and so on. A duplicate field name makes Add throw,
                        // which is reported as MSG_0002.
                        for (int i = 0; i < lookupFields.Length; i++)
                        {
                            dicGetForZoom.Add(lookupFieldsList[i], lookupFields[i]);
                        }

                        response.Data = dicGetForZoom;
                        response.Length = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0002.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region GetAllForZoom
        /// <summary>
        /// Reads the lookup view for the deserialized filter. An absent or empty master table is
        /// reported as MSG_0018.
        /// </summary>
        public virtual SOLRITRAFrameHtmlResponse GetAllForZoom(SOLRITRAContext context, string dataServerName, int startRecord, int maxRecords, string search, object ownerData)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();

            try
            {
                using (SOLRITRADataServer server = GetDataServer(dataServerName))
                {
                    object[] filter = GARMEREL.Lib.FrameHTML.SOLRITRAFrameHtmlFilter.Deserialize(search);

                    DataSet ds = server.ReadLookupView(context, filter, ownerData);

                    var masterTable = DataProps.GetMasterTable(ds);

                    if (masterTable == null || masterTable.Rows.Count == 0)
                    {
                        response.Data = null;
                        response.Length = 0;
                        AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0018.Code, SOLRITRAFrameHtmlErrors.Instance.MSG_0018.Message, "warning");
                    }
                    else
                    {
                        response.Data = ds;
                        // Length is the number of rows actually returned, unlike GetAllRecords,
                        // which reports a separate total.
                        response.Length = masterTable.Rows.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage(response, SOLRITRAFrameHtmlErrors.Instance.MSG_0004.Code, GetExceptionMessage(ex), "error");
            }

            return response;
        }
        #endregion

        #region Metodos privados

        /// <summary>
        /// Rejects only null and the empty string. Whitespace or malformed JSON passes here and
        /// fails later during deserialization.
        /// </summary>
        private bool IsInputDataValid(string json)
        {
            return json != null && json.Length > 0;
        }

        /// <summary>
        /// Creates the named data server through the broker and casts it to SOLRITRADataServer,
        /// which throws if the broker returns another type. It then gives the server this module's
        /// DBS. Callers own the result and dispose it with using.
        /// </summary>
        private SOLRITRADataServer GetDataServer(string dataServerName)
        {
            SOLRITRADataServer server = (SOLRITRADataServer)SOLRITRABroker.CreateLocalObject(dataServerName);
            server.DBS = base.DBS;

            return server;
        }

        /// <summary>
        /// Splits the id on the "$_$" separator into primary-key parts, passed as strings. For
        /// example, "10$_$A" gives keys "10" and "A". An id without the separator is a single key,
        /// and an empty id gives one empty key.
        /// </summary>
        private DataSet GetOriginalRecord(SOLRITRADataServer server, SOLRITRAContext context, object ownerData, string id)
        {
            object[] keys;
            var pkParts = id.Split(new string[] { "$_$" }, StringSplitOptions.None);
            keys = pkParts;
            return server.ReadRecord(context, (object[])keys, ownerData);
        }

        private DataSet ReadSchema(SOLRITRADataServer server, SOLRITRAContext context, object ownerData)
        {
            return server.ReadSchema(context, ownerData);
        }

        /// <summary>
        /// Builds the message text from the exception's message. If an inner exception has a
        /// message, it is appended after a blank line under a "Detalhes:" header. Only one level of
        /// inner exception is read.
        /// </summary>
        private string GetExceptionMessage(Exception ex)
        {
            if (ex == null && string.IsNullOrEmpty(ex.Message))
                return string.Empty;

            string message = ex.Message;

            if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                message += Environment.NewLine + Environment.NewLine + "Detalhes:" + Environment.NewLine + ex.InnerException.Message;

            return message;
        }

        /// <summary>
        /// Generic so that both the DataSet responses and the object response of GetRecordForZoom
        /// use one helper. Messages accumulate in order and are never replaced.
        /// </summary>
        private void AddErrorMessage<T>(SOLRITRAFrameHtmlResponse<T> response, string code, string detail, string type)
        {
            SOLRITRAFrameHtmlMessage m = new SOLRITRAFrameHtmlMessage()
            {
                Code = code,
                Detail = detail,
                Type = type
            };

            response.Messages.Add(m);
        }

        /// <summary>
        /// Only tables whose names end in COMPL, ignoring case, are processed, for example
        /// "ITEMCOMPL". Other tables are left to the normal merge.
        /// </summary>
        private void ParseComplementaryTableFields(DataSet dataSet, DataSet dsJson)
        {
            //Campos de tabela complementar deve ser feito manualmente no request ou response
            foreach (DataTable table in dataSet.Tables)
            {
                if (table.TableName.EndsWith("COMPL", StringComparison.InvariantCultureIgnoreCase))
                    ParseComplementaryTableFields(table, dsJson);
            }
        }

        /// <summary>
        /// For a JSON table with the same name as the stored complement table, every stored column
        /// is made to exist with the stored type. Values left in temporary columns are then
        /// converted.
        /// </summary>
        private void ParseComplementaryTableFields(DataTable table, DataSet dsJson)
        {
            if (dsJson.Tables.Contains(table.TableName))
            {
                DataTable jsonTable = dsJson.Tables[table.TableName];

                foreach (DataColumn column in table.Columns)
                {
                    AddColumnInTable(column, jsonTable);
                    ConvertComplementaryTableFieldsDataType(column.ColumnName, column.DataType, jsonTable);
                }
            }
        }

        /// <summary>
        /// Columns added here hold DBNull in every existing JSON row until a conversion fills them.
        /// </summary>
        private void AddColumnInTable(DataColumn column, DataTable jsonTable)
        {
            if (!jsonTable.Columns.Contains(column.ColumnName))
                jsonTable.Columns.Add(column.ColumnName, column.DataType);
        }

        /// <summary>
        /// A JSON table may carry a value under the column name followed by "__frwhtml__temp__".
        /// Each such value is converted to the stored column's type, written into the real column,
        /// and then the temporary column is removed. For example, AMOUNT__frwhtml__temp__ fills
        /// AMOUNT. AddColumnInTable must run first so the real column exists.
        /// </summary>
        private void ConvertComplementaryTableFieldsDataType(string columnName, Type type, DataTable jsonTable)
        {
            string oldColumnName = columnName + "__frwhtml__temp__";

            if (jsonTable.Columns.Contains(oldColumnName))
            {
                foreach (DataRow row in jsonTable.Rows)
                    row[columnName] = SOLRITRAJsonUtils.Convert(row[oldColumnName], type);

                jsonTable.Columns.Remove(oldColumnName);
            }
        }

        /// <summary>
        /// This is the partial-update counterpart. It goes through the stored COMPL tables and
        /// looks for a matching array property in the JSON object.
        /// </summary>
        private void ParseComplementaryTableFieldsPartial(DataSet dataSet, ExpandoObject json)
        {
            foreach (DataTable table in dataSet.Tables)
            {
                if (table.TableName.EndsWith("COMPL", StringComparison.InvariantCultureIgnoreCase))
                    ParseComplementaryTableFieldsPartial(table, json);
            }
        }

        /// <summary>
        /// Takes the first array property whose key equals the table name, ignoring case. With no
        /// match, the default pair has a null Value and the method returns. Each array element's
        /// entries are written into the table's first row, so when there are several elements the
        /// last one's values win. An empty table makes Rows[0] throw.
        /// </summary>
        private void ParseComplementaryTableFieldsPartial(DataTable table, ExpandoObject source)
        {
            var complementaryTable = source.Where(kvp => kvp.Value != null && kvp.Value.GetType().IsAssignableFrom(typeof(List<object>)) && kvp.Key.Equals(table.TableName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            if (complementaryTable.Value == null)
                return;

            foreach (var row in complementaryTable.Value as List<object>)
            {
                foreach (var item in row as IDictionary<string, object>)
                {
                    if (table.Columns.Contains(item.Key))
                        table.Rows[0][item.Key] = item.Value;
                }
            }
        }

        /// <summary>
        /// Removes character code 8203 from both ends of the name and writes the result back
        /// through ref. Other leading or trailing whitespace and inner occurrences are kept.
        /// </summary>
        public virtual void ValidateDataServer(ref string dataServerName)
        {
            dataServerName = dataServerName.Trim((char)8203);
        }

        #endregion

        #endregion
    }
}
