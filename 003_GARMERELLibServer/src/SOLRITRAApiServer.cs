/*
 * Answers permission questions from the GPERMIS, GAUTZMENU, GPERFIL, GUSRPERFIL and GCOLIGADA
 * tables, and runs a shared request pipeline for API view models. SOLRITRAApiServer turns a user,
 * plus an optional menu tag or semicolon-separated system codes, into arrays of active, nonzero
 * CODCOLIGADA values or a yes/no supervisor answer, calling InitServer before each query.
 * SOLRITRACrudServer runs Get, GetAll, Post, Put, Patch and Delete in one fixed order: Initialize,
 * a virtual field-level security hook, the Pre event, the Pre workflow, the On* worker, the Post
 * event, then the Post workflow. Lookups skip the workflows, and GetTotalRecords skips the hooks,
 * events and workflows. The workflow module and its execution service are created on the first
 * Initialize and kept for the life of the instance.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Text;
using System.Xml.Serialization;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Api.Workflow;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Configuration.ConfigGlobal;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ORM;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Monitoring;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.SensitiveArtifacts;
using GARMEREL.Lib.Server.Api;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Utils;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using DDW = System.DirectoryServices.DirectoryEntry;


namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Permission lookups for the API layer, plus the list of API workflow triggers with their
    /// resource captions.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.valrelin.com/")]
    [SOLRITRAServerInfoAttribute(typeof(GARMEREL.Lib.Server.Properties.Resources), "SLibApiServer", "G")]
    public class SOLRITRAApiServer : SOLRITRAServer, IRMSApiServer, IRMSWorkflowDispatcher
    {
        /// <summary>
        /// Returns the active, nonzero CODCOLIGADA values the user can reach. With securityId 0,
        /// any GPERMIS row for the user counts. Otherwise securityId is matched against
        /// GAUTZMENU.TAGMENU, and only profiles with STATUS 1 that the user holds in that coligada
        /// count. The arguments are passed in the same order as the :CODUSUARIO and :TAGMENU
        /// placeholders. DISTINCT keeps each code once, and an empty array means no rows matched.
        /// </summary>
        public short[] GetAllowedColigadas(int securityId, string user)
        {
            // InitServer runs before DBS is used, as it does in every query method here.
            InitServer();

            var ret = new List<short>();

            System.Data.DataTable dt;

            if (securityId == 0)
            {
                dt = DBS.QuerySelect("PERMIS", @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK) 
            INNER JOIN GCOLIGADA (NOLOCK) 
            ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
            WHERE GCOLIGADA.ATIVO = 'T'
            AND GCOLIGADA.CODCOLIGADA <> 0
            AND CODUSUARIO = :CODUSUARIO", user);
            }
            else
            {
                dt = DBS.QuerySelect("PERMIS", @"SELECT DISTINCT U.CODCOLIGADA
            FROM GAUTZMENU A (NOLOCK)
            INNER JOIN GUSRPERFIL U (NOLOCK) ON U.CODPERFIL = A.CODPERFIL AND U.CODSISTEMA = A.CODSISTEMA 
            INNER JOIN GPERFIL P (NOLOCK) ON P.CODPERFIL = U.CODPERFIL AND P.CODSISTEMA = U.CODSISTEMA 
            INNER JOIN GCOLIGADA G (NOLOCK) ON U.CODCOLIGADA = G.CODCOLIGADA  
            WHERE U.CODUSUARIO = :CODUSUARIO
            AND A.TAGMENU = :TAGMENU
            AND P.STATUS = 1 
            AND G.ATIVO = 'T'
            AND G.CODCOLIGADA <> 0", user, securityId);
            }

            // Each code is narrowed to short. A value outside -32768..32767 would make
            // Convert.ToInt16 throw.
            foreach (DataRow dr in dt.Rows)
                ret.Add(Convert.ToInt16(dr["CODCOLIGADA"]));

            dt.Dispose();
            return ret.ToArray();
        }

        /// <summary>
        /// Does the same GPERMIS check as the securityId 0 branch above, limited to a list of
        /// systems. The codSistema argument is semicolon-separated; for example, "G;F" becomes
        /// 'G','F' and fills the IN placeholder. The system list is spliced into the SQL text,
        /// while the user stays a bound parameter.
        /// </summary>
        public short[] GetAllowedColigadasBySystem(string user, string codSistema)
        {
            InitServer();

            var ret = new List<short>();
            var sql = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK)
                       INNER JOIN GCOLIGADA (NOLOCK) 
                       ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GCOLIGADA.CODCOLIGADA <> 0
                       AND CODUSUARIO = :CODUSUARIO 
                       AND CODSISTEMA IN ({0})";

            // Must run before string.Format. ConcatAspas quotes each code and doubles any single
            // quote inside it, so each code stays one SQL literal.
            codSistema = ConcatAspas(codSistema);
            sql = string.Format(sql, codSistema);
            // The using block disposes the table even if the conversion loop throws.
            using (DataTable dt = DBS.QuerySelect("PERMIS", sql, user))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ret.Add(Convert.ToInt16(dr["CODCOLIGADA"]));
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Merges the caller's coligadas with those where the user has SUPERVISOR = 1 for any
        /// listed system. Input order is kept and new codes are appended after it. Codes the query
        /// returns that are already in the list are skipped, but duplicates already inside
        /// coligadas stay. Example: coligadas {1,2} with supervision in 2 and 5 gives {1,2,5}. A
        /// null coligadas makes AddRange throw.
        /// </summary>
        public short[] GetAllowedColigadaWithSupervisor(short[] coligadas, string user, string codSistema)
        {
            InitServer();

            var listColiagdas = new List<short>();
            listColiagdas.AddRange(coligadas);

            var sql = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK)
                       INNER JOIN GCOLIGADA (NOLOCK) 
                       ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GCOLIGADA.CODCOLIGADA <> 0
                       AND CODUSUARIO = :CODUSUARIO 
                       AND SUPERVISOR = 1 
                       AND CODSISTEMA IN ({0})";

            codSistema = ConcatAspas(codSistema);
            sql = string.Format(sql, codSistema);
            using (DataTable dt = DBS.QuerySelect("PERMIS", sql, user))
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (!listColiagdas.Contains(Convert.ToInt16(dr["CODCOLIGADA"])))
                        listColiagdas.Add(Convert.ToInt16(dr["CODCOLIGADA"]));
                }
            }

            return listColiagdas.ToArray();
        }

        /// <summary>
        /// Passes the query to DBS.QueryFind and returns its answer. It looks for SUPERVISOR = 1
        /// rows for the user under system 'G' in an active, nonzero coligada.
        /// </summary>
        public bool IsGlobalSupervisorInAnyCompany(string codUsuario)
        {
            InitServer();

            var sql = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK)
                       INNER JOIN GCOLIGADA (NOLOCK) 
                       ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GCOLIGADA.CODCOLIGADA <> 0
                       AND SUPERVISOR = 1
                       AND CODUSUARIO = :CODUSUARIO 
                       AND CODSISTEMA = 'G'";

            return DBS.QueryFind(sql, codUsuario);
        }

        /// <summary>
        /// Same as above without the CODSISTEMA filter, so supervision under any system counts.
        /// </summary>
        public bool IsSupervisorInAnyCompany(string codUsuario)
        {
            InitServer();

            var sql = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK)
                       INNER JOIN GCOLIGADA (NOLOCK) 
                       ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GCOLIGADA.CODCOLIGADA <> 0
                       AND SUPERVISOR = 1
                       AND CODUSUARIO = :CODUSUARIO ";

            return DBS.QueryFind(sql, codUsuario);
        }

        /// <summary>
        /// Checks one coligada and accepts supervision either in the given system or in 'G'. The
        /// arguments follow placeholder order: :CODCOLIGADA, :CODUSUARIO, :CODSISTEMA.
        /// </summary>
        public bool IsGlobalOrCurrentSystemSupervisorInCompany(string codUsuario, short codColigada, string codSistema)
        {
            InitServer();

            // The parentheses around the CODSISTEMA alternatives matter. Without them, AND binds
            // tighter than OR, and any 'G' row would match regardless of user, coligada or
            // supervisor flag.
            var sql = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK)
                       INNER JOIN GCOLIGADA (NOLOCK) 
                       ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GCOLIGADA.CODCOLIGADA <> 0
                       AND SUPERVISOR = 1 
                       AND GPERMIS.CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO 
                       AND (CODSISTEMA = :CODSISTEMA OR CODSISTEMA = 'G')";

            return DBS.QueryFind(sql, codColigada, codUsuario, codSistema);
        }

        /// <summary>
        /// Returns twelve triggers, a Pre and a Post for each of GetAll, Get, Post, Put, Patch and
        /// Delete, with captions read from resources. A new array is built on each call. Lookups
        /// and record counts have no trigger in this list.
        /// </summary>
        public SOLRITRAWorkflowTrigger[] GetTriggers()
        {

            return new SOLRITRAWorkflowTrigger[]
            {
                new SOLRITRAWorkflowTrigger("ApiGetAllPre", Properties.Resources.SLibCaptionWorkflowTriggerApiGetAllPre),
                new SOLRITRAWorkflowTrigger("ApiGetAllPost", Properties.Resources.SLibCaptionWorkflowTriggerApiGetAllPost),
                new SOLRITRAWorkflowTrigger("ApiGetPre", Properties.Resources.SLibCaptionWorkflowTriggerApiGetPre),
                new SOLRITRAWorkflowTrigger("ApiGetPost", Properties.Resources.SLibCaptionWorkflowTriggerApiGetPost),
                new SOLRITRAWorkflowTrigger("ApiPostPre", Properties.Resources.SLibCaptionWorkflowTriggerApiPostPre),
                new SOLRITRAWorkflowTrigger("ApiPostPost", Properties.Resources.SLibCaptionWorkflowTriggerApiPostPost),
                new SOLRITRAWorkflowTrigger("ApiPutPre", Properties.Resources.SLibCaptionWorkflowTriggerApiPutPre),
                new SOLRITRAWorkflowTrigger("ApiPutPost", Properties.Resources.SLibCaptionWorkflowTriggerApiPutPost),
                new SOLRITRAWorkflowTrigger("ApiPatchPre", Properties.Resources.SLibCaptionWorkflowTriggerApiPatchPre),
                new SOLRITRAWorkflowTrigger("ApiPatchPost", Properties.Resources.SLibCaptionWorkflowTriggerApiPatchPost),
                new SOLRITRAWorkflowTrigger("ApiDeletePre", Properties.Resources.SLibCaptionWorkflowTriggerApiDeletePre),
                new SOLRITRAWorkflowTrigger("ApiDeletePost", Properties.Resources.SLibCaptionWorkflowTriggerApiDeletePost)
            };
        }

        /// <summary>
        /// Turns "A;B" into 'A','B'. TrimEnd removes only trailing whitespace, so spaces next to a
        /// semicolon stay inside the quotes. A trailing semicolon leaves an empty entry, so "A;"
        /// gives 'A',''. A null argument throws NullReferenceException at TrimEnd.
        /// </summary>
        private string ConcatAspas(string codSistema)
        {
            var result = new StringBuilder();

            string[] codSistemas = codSistema.TrimEnd().Split(';');
            for (int i = 0; i < codSistemas.Length; i++)
            {
                result.Append(string.Format("'{0}',", codSistemas[i].Replace("'", "''")));
            }

            // Drops the comma appended after the last item.
            return result.ToString().TrimEnd(',');
        }
    }

    /// <summary>
    /// Adds SCIM-query GetAll and Get on top of SOLRITRADapperCrudServer. These two entry points
    /// raise no events, run no workflows and do no field-level checks; they call InitServer and
    /// delegate.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.valrelin.com/")]
    public abstract class SOLRITRACrudScimServer<T, TDbModel> : GARMEREL.Lib.Server.Api.SOLRITRADapperCrudServer<T, TDbModel>, IRMSCrudScimServer<T>
     where T : GARMEREL.Lib.Api.SOLRITRABaseDTO
     where TDbModel : IRMSORMDataModel
    {
        /// <summary>
        /// hasNext and the sequence come straight from OnGetAll, and the sequence is not
        /// materialized here.
        /// </summary>
        public IEnumerable<T> GetAll(SOLRITRAApiScimQuery query, out bool hasNext)
        {
            InitServer();
            return OnGetAll(query, out hasNext);
        }
        public T Get(string id, SOLRITRAApiScimQuery query)
        {
            InitServer();
            return OnGet(id, query);
        }
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace = "http://www.valrelin.com/")]
    public abstract partial class SOLRITRACrudServer<TViewModel> : SOLRITRAServer, IRMSCrudServer<TViewModel>, IRMSCustomCrudServer
        where TViewModel : SOLRITRABaseDTO
    {
        #region Events
        /// <summary>
        /// Customization hooks raised around each operation. Each Pre handler receives the incoming
        /// query, id or record before the worker runs. Each Post handler receives the result,
        /// except DoDeletePost, which receives only the id. Each event is skipped when no handler
        /// is attached.
        /// </summary>
        public event DoGetAllPreEventHandle DoGetAllPre;
        public event DoGetAllPostEventHandle DoGetAllPost;
        public event DoGetPreEventHandle DoGetPre;
        public event DoGetPostEventHandle DoGetPost;
        public event DoPostPreEventHandle DoPostPre;
        public event DoPostPostEventHandle DoPostPost;
        public event DoPutPreEventHandle DoPutPre;
        public event DoPutPostEventHandle DoPutPost;
        public event DoPatchPreEventHandle DoPatchPre;
        public event DoPatchPostEventHandle DoPatchPost;
        public event DoDeletePreEventHandle DoDeletePre;
        public event DoDeletePostEventHandle DoDeletePost;
        public event DoGetLookUpAllPreEventHandle DoGetLookupAllPre;
        public event DoGetLookUpAllPostEventHandle DoGetLookupAllPost;
        public event DoGetLookUpPreEventHandle DoGetLookUpPre;
        public event DoGetLookUpPostEventHandle DoGetLookUpPost;

        /// <summary>
        /// Let a subclass switch off the event pairs of GetAll, Get, GetLookupAll and GetLookup
        /// without detaching handlers. The workflow calls in GetAll and Get still run. Post, Put,
        /// Patch and Delete have no such switch.
        /// </summary>
        protected bool IgnoreEventHandlerFromGetAll { get; set; } = false;
        protected bool IgnoreEventHandlerFromGetOne { get; set; } = false;
        protected bool IgnoreEventHandlerFromGetLookupAll { get; set; } = false;
        protected bool IgnoreEventHandlerFromGetLookup { get; set; } = false;
        #endregion

        /// <summary>
        /// Created together on the first Initialize and reused afterwards. Every ExecuteWorkflow
        /// call below relies on Initialize having run earlier in the same method.
        /// </summary>
        private GARMEREL.Lib.Server.Workflow.IWorkflowExecutionApiService _WorkflowExecutionApiService = null;
        private IRMSWorkflowExecModule _WorkflowModule = null;

        #region IRMSCrudServer<TViewModel>
        /// <summary>
        /// The order is: field check on filter and order, DoGetAllPre, ApiGetAllPre workflow,
        /// OnGetAll, DoGetAllPost, then ApiGetAllPost workflow. ToList enumerates the worker's
        /// result once, so the Post handler, the Post workflow and the caller all see the same
        /// list.
        /// </summary>
        public IEnumerable<TViewModel> GetAll(SOLRITRAApiQuery query, out bool hasNext)
        {
            Initialize();

            // An override that throws here stops the call before any event, workflow or data
            // access.
            CheckFieldLevelSecurityOnFilterAndOrder(query);

            if (DoGetAllPre != null && !IgnoreEventHandlerFromGetAll)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetAll", "DoGetAllPre");

                var doGetAllParams = new DoGetAllPreArgs(query);

                DoGetAllPre(this, doGetAllParams);
            }

            // The workflow runs even when events are suppressed. It is named by the concrete
            // runtime class from GetType, so each subclass reports its own name.
            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiGetAllPreParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiGetAllPre, query));

            var ret = OnGetAll(query, out hasNext).ToList();

            if (DoGetAllPost != null && !IgnoreEventHandlerFromGetAll)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetAll", "DoGetAllPost");

                var doGetAllParams = new DoGetAllPostArgs(ret);

                DoGetAllPost(this, doGetAllParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiGetAllPostParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiGetAllPost, query, ret));

            return ret;
        }

        /// <summary>
        /// Same pipeline as GetAll for one record. Whatever OnGet returns, null included, is passed
        /// to DoGetPost and the ApiGetPost workflow unchanged.
        /// </summary>
        public TViewModel Get(string id, SOLRITRAApiQuery query)
        {
            Initialize();

            CheckFieldLevelSecurityOnFilterAndOrder(query);

            if (DoGetPre != null && !IgnoreEventHandlerFromGetOne)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Get", "DoGetPre");

                var doGetParams = new DoGetPreArgs(id, query);

                DoGetPre(this, doGetParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiGetPreParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiGetPre, id, query));

            var ret = OnGet(id, query);

            if (DoGetPost != null && !IgnoreEventHandlerFromGetOne)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Get", "DoGetPost");

                var doGetOneParams = new DoGetPostArgs(ret);

                DoGetPost(this, doGetOneParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiGetPostParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiGetPost, id, query, ret));

            return ret;
        }

        /// <summary>
        /// Lookup variant of GetAll, with its own security hook and events and no workflow calls.
        /// Its result is also materialized once with ToList.
        /// </summary>
        public IEnumerable<TViewModel> GetLookupAll(SOLRITRAApiQuery query, out bool hasNext)
        {
            Initialize();

            CheckFieldLevelSecurityOnFilterAndOrderLookup(query);

            if (DoGetLookupAllPre != null && !IgnoreEventHandlerFromGetLookupAll)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetLookupAll", "DoGetLookupAllPre");

                var doGetAllParams = new DoGetLookUpAllPreArgs(query);

                DoGetLookupAllPre(this, doGetAllParams);
            }

            var ret = OnGetLookupAll(query, out hasNext).ToList();

            if (DoGetLookupAllPost != null && !IgnoreEventHandlerFromGetLookupAll)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetLookupAll", "DoGetLookupAllPost");

                var doGetAllParams = new DoGetLookUpAllPostArgs(ret);

                DoGetLookupAllPost(this, doGetAllParams);
            }

            return ret;
        }

        /// <summary>
        /// The filter check here uses the general CheckFieldLevelSecurityOnFilterAndOrder hook
        /// rather than the lookup one. Overrides of that hook therefore also apply to single
        /// lookups. No workflow runs.
        /// </summary>
        public TViewModel GetLookup(string id, SOLRITRAApiQuery query)
        {
            Initialize();

            CheckFieldLevelSecurityOnFilterAndOrder(query);

            if (DoGetLookUpPre != null && !IgnoreEventHandlerFromGetLookup)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetLookup", "DoGetLookUpPre");

                var doGetParams = new DoGetLookUpPreArgs(id, query);

                DoGetLookUpPre(this, doGetParams);
            }

            var ret = OnGetLookup(id, query);

            if (DoGetLookUpPost != null && !IgnoreEventHandlerFromGetLookup)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "GetLookup", "DoGetLookUpPost");

                var doGetOneParams = new DoGetLookUpPostArgs(ret);

                DoGetLookUpPost(this, doGetOneParams);
            }

            return ret;
        }

        /// <summary>
        /// Insert pipeline, with the insert check first. Both workflow calls use
        /// SOLRITRAWorkflowApiPostParams and differ only by trigger. The Pre call gets the incoming
        /// record; the Post call gets the record OnPost returns.
        /// </summary>
        public TViewModel Post(TViewModel record)
        {
            Initialize();

            CheckFieldLevelSecurityOnInsert(record);

            if (DoPostPre != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Post", "DoPostPre");

                var doPostParams = new DoPostPreArgs(record);

                DoPostPre(this, doPostParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPostParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPostPre, record));

            var ret = OnPost(record);

            if (DoPostPost != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Post", "DoPostPost");

                var doPostParams = new DoPostPostArgs(ret);

                DoPostPost(this, doPostParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPostParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPostPost, ret));

            return ret;
        }

        /// <summary>
        /// The edit check receives the Put context. The Pre workflow gets the incoming record,
        /// while the Post workflow gets the id and the record OnPut returns.
        /// </summary>
        public TViewModel Put(string id, TViewModel record)
        {
            Initialize();

            CheckFieldLevelSecurityOnEdit(id, record, FieldLevelSecurity.ApiFieldLevelSecurityEditContext.Put);

            if (DoPutPre != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Put", "DoPutPre");

                var doPutParams = new DoPutPreArgs(id, record);

                DoPutPre(this, doPutParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPutParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPutPre, id, record));

            var ret = OnPut(id, record);

            if (DoPutPost != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Put", "DoPutPost");

                var doPutParams = new DoPutPostArgs(ret);

                DoPutPost(this, doPutParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPutParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPutPost, id, ret));

            return ret;
        }

        /// <summary>
        /// Same flow as Put, except the edit check gets the Patch context, so an override can treat
        /// partial updates differently.
        /// </summary>
        public TViewModel Patch(string id, TViewModel record)
        {
            Initialize();

            CheckFieldLevelSecurityOnEdit(id, record, FieldLevelSecurity.ApiFieldLevelSecurityEditContext.Patch);

            if (DoPatchPre != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Patch", "DoPatchPre");

                var doPatchParams = new DoPatchPreArgs(id, record);

                DoPatchPre(this, doPatchParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPatchParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPatchPre, id, record));

            var ret = OnPatch(id, record);

            if (DoPatchPost != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Patch", "DoPatchPost");

                var doPatchParams = new DoPatchPostArgs(ret);

                DoPatchPost(this, doPatchParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiPatchParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiPatchPost, id, ret));

            return ret;
        }

        /// <summary>
        /// The delete check takes no arguments. Because nothing is returned, both events and both
        /// workflows receive only the id.
        /// </summary>
        public void Delete(string id)
        {
            Initialize();

            CheckFieldLevelSecurityOnDelete();

            if (DoDeletePre != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Delete", "DoDeletePre");

                var doDeleteParams = new DoDeletePreArgs(id);

                DoDeletePre(this, doDeleteParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiDeleteParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiDeletePre, id));

            OnDelete(id);

            if (DoDeletePost != null)
            {
                SOLRITRATracklog.Debug(LogOption.NORMAL, TargetLog.RmLib.Api.ExecuteCustom, DefaultMessage, ServerClassName, "Delete", "DoDeletePost");

                var doDeleteParams = new DoDeletePostArgs(id);

                DoDeletePost(this, doDeleteParams);
            }

            _WorkflowExecutionApiService.ExecuteWorkflow(new SOLRITRAWorkflowApiDeleteParams(this.GetType().Name, SOLRITRAWorkflowTrigger.ApiDeletePost, id));
        }
        #endregion IRMSCrudServer<TViewModel>

        /// <summary>
        /// Counts records without field-level checks, events or workflows. Initialize still runs,
        /// so InitServer and the workflow module are set up.
        /// </summary>
        public int GetTotalRecords(SOLRITRAApiQuery query)
        {
            Initialize();

            return OnGetTotalRecords(query);
        }

        /// <summary>
        /// Template for the debug trace written before each event. Localizable(false) marks the
        /// text as not to be extracted for translation.
        /// </summary>
        [Localizable(false)]
        private const string DefaultMessage = "Customização API - Classe '{0}', Evento '{1}'";

        /// <summary>
        /// Empty by default, so no field-level restriction applies unless a subclass overrides
        /// these hooks. Each hook runs before the events and workflows of its operation.
        /// </summary>
        protected virtual void CheckFieldLevelSecurityOnFilterAndOrder(SOLRITRAApiQuery query)
        {
        }

        protected virtual void CheckFieldLevelSecurityOnFilterAndOrderLookup(SOLRITRAApiQuery query)
        {
        }

        protected virtual void CheckFieldLevelSecurityOnInsert(TViewModel record)
        {
        }

        /// <summary>
        /// The context parameter defaults to Put. Patch passes its own context explicitly.
        /// </summary>
        protected virtual void CheckFieldLevelSecurityOnEdit(string id, TViewModel record, FieldLevelSecurity.ApiFieldLevelSecurityEditContext context = FieldLevelSecurity.ApiFieldLevelSecurityEditContext.Put)
        {
        }

        protected virtual void CheckFieldLevelSecurityOnDelete()
        {
        }

        /// <summary>
        /// InitServer runs on every call, but the workflow module is built only while
        /// _WorkflowModule is null. It is created through CreateModule by the name
        /// "GlbWorkflowExecModule" and then wrapped in WorkflowExecutionApiService.
        /// </summary>
        private void Initialize()
        {
            
            InitServer();

            //workflowmodule
            if (_WorkflowModule == null)
            {
                _WorkflowModule = this.CreateModule<IRMSWorkflowExecModule>("GlbWorkflowExecModule");
                // Comes after InitServer, so the module receives this server's DBS.
                _WorkflowModule.SetDbServices(DBS, null);
                _WorkflowExecutionApiService = new GARMEREL.Lib.Server.Workflow.WorkflowExecutionApiService(_WorkflowModule);
            }
        }
    }
}
