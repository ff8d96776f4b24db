/*
 * Manages workflows attached to data servers. It reads and saves workflow definitions and their
 * states in GDATASERVERWORKFLOW and GDATASERVERWORKFLOWSTATE, and writes per-record workflow
 * instances to GDATASERVERWORKFLOWITEM. Those instances are then used to lock records for editing
 * or to block processes. A definition row becomes a typed object by matching its TIPO column
 * against the registered workflow type attributes, and each type names a server module that
 * supplies the current and default states. CreateDataServerWorkflows creates instances for new
 * records, which ReadWorkflowSecurity and AllowExecuteProcess later look up; all of these checks
 * depend on a system parameter cached for five minutes per database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Server-side implementation of IRMSDataServerWorkflow. The two write paths, SaveWorkflows and
    /// GenerateRecordWorkflowFlow, run their database work inside a DBS transaction that is rolled
    /// back and rethrown on failure.
    /// </summary>
    [SOLRITRAServerInfoAttribute("", "")]
    public class SOLRITRADataServerWorkflowServer : SOLRITRAServer, IRMSDataServerWorkflow
    {
        /// <summary>
        /// Per-instance memo of the USEWFCOLIGADA parameter. Null means it has not been read yet,
        /// so the parameter is read at most once for this server object.
        /// </summary>
        private bool? useDataServerWorkflowColigadaCentralizadora;
        /// <summary>
        /// Sentinel meaning no central coligada. It marks workflowColigadaCentralizadora as not yet
        /// read, and it is the fallback value when the parameter is blank or cannot be converted.
        /// </summary>
        private const int NotFoundDefaultValue = -1;

        /// <summary>
        /// Column list of a workflow definition, inserted into the SELECTs of GetWorkflows and
        /// SaveWorkflows. SaveWorkflows fills its editable table with exactly these columns, so
        /// SaveToRow can only write columns listed here; assigning a column the DataTable lacks
        /// throws.
        /// </summary>
        public const string WorkflowColumns = @"GDATASERVERWORKFLOW.IDDATASERVERWORKFLOW, GDATASERVERWORKFLOW.TIPO, GDATASERVERWORKFLOW.DATASERVER, 
        GDATASERVERWORKFLOW.ACTION, GDATASERVERWORKFLOW.CONDICAOGERACAO, GDATASERVERWORKFLOW.ASSUNTO, 
        GDATASERVERWORKFLOW.SOLICITACAO, GDATASERVERWORKFLOW.CRIANOVOREGISTRO, 
        GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO, GDATASERVERWORKFLOW.CODTIPOATENDIMENTO, 
        GDATASERVERWORKFLOW.CODGRUPOATEND, GDATASERVERWORKFLOW.CODCOLIGADAMODELO, 
        GDATASERVERWORKFLOW.CODLOCALMODELO, GDATASERVERWORKFLOW.CODATENDIMENTOMODELO, 
        GDATASERVERWORKFLOW.FLUIGCOMPANYID, GDATASERVERWORKFLOW.FLUIGPROCESSID, 
        GDATASERVERWORKFLOW.FLUIGPROCESSDESCRIPTION, GDATASERVERWORKFLOW.FLUIGCOLLEAGUEID,
        GDATASERVERWORKFLOW.RECCREATEDBY, GDATASERVERWORKFLOW.RECCREATEDON, 
        GDATASERVERWORKFLOW.RECMODIFIEDBY, GDATASERVERWORKFLOW.RECMODIFIEDON";

        /// <summary>
        /// Column list of a workflow state, used by the state query in GetWorkflows and by the
        /// state load in SaveWorkflows. The same limit on which columns SaveToRow can write
        /// applies.
        /// </summary>
        public const string WorkflowStateColumns = @"GDATASERVERWORKFLOWSTATE.IDDATASERVERWORKFLOWSTATE, GDATASERVERWORKFLOWSTATE.IDDATASERVERWORKFLOW, 
        GDATASERVERWORKFLOWSTATE.CONDICAOBLOQUEIO, GDATASERVERWORKFLOWSTATE.BLOQUEAREDICAO, 
        GDATASERVERWORKFLOWSTATE.BLOQUEARPROCESSOS, GDATASERVERWORKFLOWSTATE.ACTIONPROCESSOS, 
        GDATASERVERWORKFLOWSTATE.SERVERPROCESSOS, GDATASERVERWORKFLOWSTATE.CODCOLIGADATAREFA, 
        GDATASERVERWORKFLOWSTATE.CODTIPOATENDTAREFA, GDATASERVERWORKFLOWSTATE.CODTAREFA, 
        GDATASERVERWORKFLOWSTATE.FLUIGSTATEID, GDATASERVERWORKFLOWSTATE.FLUIGSTATENAME,
        GDATASERVERWORKFLOWSTATE.RECCREATEDBY, GDATASERVERWORKFLOWSTATE.RECCREATEDON, 
        GDATASERVERWORKFLOWSTATE.RECMODIFIEDBY, GDATASERVERWORKFLOWSTATE.RECMODIFIEDON";

        /// <summary>
        /// Columns of a per-record workflow instance. SaveWorkflowInstance selects them with an
        /// always-false filter to get an empty table with the right schema.
        /// </summary>
        public const string WorkflowInstanceColumns = @"GDATASERVERWORKFLOWITEM.IDDATASERVERWORKFLOWITEM, GDATASERVERWORKFLOWITEM.IDDATASERVERWORKFLOW, 
        GDATASERVERWORKFLOWITEM.DATASERVER, GDATASERVERWORKFLOWITEM.ACTION, GDATASERVERWORKFLOWITEM.PK, 
        GDATASERVERWORKFLOWITEM.ATIVO, GDATASERVERWORKFLOWITEM.CODCOLIGADAATENDIMENTO, 
        GDATASERVERWORKFLOWITEM.CODLOCALATENDIMENTO, GDATASERVERWORKFLOWITEM.CODATENDIMENTO, 
        GDATASERVERWORKFLOWITEM.FLUIGPROCESSID, GDATASERVERWORKFLOWITEM.RECCREATEDBY, 
        GDATASERVERWORKFLOWITEM.RECCREATEDON, GDATASERVERWORKFLOWITEM.RECMODIFIEDBY, 
        GDATASERVERWORKFLOWITEM.RECMODIFIEDON";

        /// <summary>
        /// Active (ATIVO = 1) instances for one data server, action and primary key text, joined to
        /// their definition to bring in TIPO, which selects the workflow type. Callers pass the
        /// parameters in the order DATASERVER, ACTION, PK.
        /// </summary>
        private const string SQLDataServerWorkflowItemByAction = @"SELECT I.IDDATASERVERWORKFLOWITEM, I.IDDATASERVERWORKFLOW, I.DATASERVER, 
               I.ACTION, I.PK, I.ATIVO, I.CODCOLIGADAATENDIMENTO, I.CODLOCALATENDIMENTO, 
               I.CODATENDIMENTO, W.TIPO, I.FLUIGPROCESSID, W.FLUIGCOMPANYID
        FROM GDATASERVERWORKFLOWITEM I (NOLOCK)
        JOIN GDATASERVERWORKFLOW W (NOLOCK) ON (I.IDDATASERVERWORKFLOW = W.IDDATASERVERWORKFLOW)
        WHERE I.DATASERVER = :DATASERVER AND I.ACTION = :ACTION AND I.PK = :PK AND ATIVO = 1";

        /// <summary>
        /// Same as the action query but without the ACTION filter, so a process check sees
        /// instances created under any action of the data server.
        /// </summary>
        private const string SQLDataServerWorkflowItemByServer = @"SELECT I.IDDATASERVERWORKFLOWITEM, I.IDDATASERVERWORKFLOW, I.DATASERVER, 
               I.ACTION, I.PK, I.ATIVO, I.CODCOLIGADAATENDIMENTO, I.CODLOCALATENDIMENTO, 
               I.CODATENDIMENTO, W.TIPO, I.FLUIGPROCESSID, W.FLUIGCOMPANYID
        FROM GDATASERVERWORKFLOWITEM I (NOLOCK)
        JOIN GDATASERVERWORKFLOW W (NOLOCK) ON (I.IDDATASERVERWORKFLOW = W.IDDATASERVERWORKFLOW)
        WHERE I.DATASERVER = :DATASERVER AND I.PK = :PK AND ATIVO = 1";

        /// <summary>
        /// Lazily filled central coligada. While it still holds -1 the getter reads the parameter
        /// again, so an unset or unconvertible parameter is re-read on every access.
        /// </summary>
        private int workflowColigadaCentralizadora = NotFoundDefaultValue;
        /// <summary>
        /// Shared by all instances, expiring after five minutes and isolated per database. A change
        /// to USEWFINTEGRATION can therefore take up to five minutes to reach a server that already
        /// cached it.
        /// </summary>
        private static IRMSCacheService useDataServerWorkflowIntegrationCache =
            CacheService.CreateTimedCache(typeof(bool), "USEDATASERVERWORKFLOWINTEGRATIONCACHE", TimeSpan.FromMinutes(5), false, CacheIsolation.IsolatedByDataBase, true);

        #region Propriedades
        /// <summary>
        /// Returns the USEWFINTEGRATION parameter through the shared cache. On a miss the cache
        /// returns null, so the parameter is read and stored. A bool? is cached so that a stored
        /// false can be told apart from a missing entry.
        /// </summary>
        public bool UseWorkflowIntegration
        {
            get
            {
                bool? value = default(bool?);

                InitServer();

                var key = "USEWFINTEGRATION";

                value = useDataServerWorkflowIntegrationCache.Get<bool?>(key);
                if (value == null)
                {
                    value = ReadUseWorkflowIntegration();
                    useDataServerWorkflowIntegrationCache.Put<bool?>(key, value);
                }

                // After a miss the value comes from ReadUseWorkflowIntegration, which returns a
                // non-nullable bool, so value is set on both paths.
                return value.Value;
            }
        }

        /// <summary>
        /// Método a ser utilizado via service wcf.
        /// </summary>
        /// <returns>verdadeiro ou falso.</returns>
        public bool CheckUseWorkflowIntegration()
        {
            return UseWorkflowIntegration;
        }

        /// <summary>
        /// Parâmetro que define se será verificado fluxos de dataservers
        /// </summary>
        private bool ReadUseWorkflowIntegration()
        {
            InitServer();
            using (SOLRITRASystemParamsManager manager = new SOLRITRASystemParamsManager(DBS))
            {
                // Fetches the boolean USEWFINTEGRATION parameter under the DataServers source,
                // passing its descriptive resources and flags, and casts the result to a bool
                // parameter.
                SOLRITRASystemParameter<bool> parameter = manager.GetParameter
                    (
                        SystemParameters.USEWFINTEGRATION,
                        Properties.Resources.SLibDescriptionUsarFluxoDeAtendimento,
                        SystemSourceParameters.DataServers,
                        Properties.Resources.SLibCaptionUsarFluxoDeAtendimento,
                        Properties.Resources.SLibDescriptionUsarFluxoDeAtendimento,
                        false,
                        false,
                        false,
                        true
                    ) as SOLRITRASystemParameter<bool>;
                return parameter.Value;
            }
        }

        /// <summary>
        /// Propriedade que verifica se deve usar os fluxos das coligadas centralizadoras.
        /// </summary>
        public bool UseWorkflowColigadaCentralizadora
        {
            get
            {
                // Read once per server object. Unlike UseWorkflowIntegration, this value is
                // neither shared across instances nor expired.
                if (!useDataServerWorkflowColigadaCentralizadora.HasValue)
                    useDataServerWorkflowColigadaCentralizadora = ReadUseWorkflowColigadaCentralizadora();

                return useDataServerWorkflowColigadaCentralizadora.Value;
            }
        }

        /// <summary>
        /// Método a ser utilizado via service wcf.
        /// </summary>
        /// <returns>verdadeiro ou falso.</returns>
        public bool CheckUseWorkflowColigadaCentralizadora()
        {
            return UseWorkflowColigadaCentralizadora;
        }

        /// <summary>
        /// Lê a tabela de parâmetros do sistema para verificar se deve usar fluxo de coligada cenralizadora.
        /// </summary>
        private bool ReadUseWorkflowColigadaCentralizadora()
        {
            InitServer();
            using (SOLRITRASystemParamsManager manager = new SOLRITRASystemParamsManager(DBS))
            {
                // Fetches the USEWFCOLIGADA boolean in the same way as the integration flag, with
                // its own description resource.
                SOLRITRASystemParameter<bool> parameter = manager.GetParameter
                    (
                        SystemParameters.USEWFCOLIGADA,
                        Properties.Resources.SLibUseWorkflowColigadaCentralizadora,
                        SystemSourceParameters.DataServers,
                        Properties.Resources.SLibCaptionUsarFluxoDeAtendimento,
                        Properties.Resources.SLibUseWorkflowColigadaCentralizadora,
                        false,
                        false,
                        false,
                        true
                    ) as SOLRITRASystemParameter<bool>;
                return parameter.Value;
            }
        }

        /// <summary>
        /// Pega a coligada definida como centralizadota.
        /// </summary>
        public int GetWorkflowColigadaCentralizadora()
        {
            return WorkflowColigadaCentralizadora;
        }

        /// <summary>
        /// Pega a coligada definida como centralizadora
        /// </summary>
        public int WorkflowColigadaCentralizadora
        {
            get
            {
                // Only the sentinel triggers a read, so a valid coligada is read once per instance
                // while a missing one is looked up again each time.
                if (workflowColigadaCentralizadora == NotFoundDefaultValue)
                    workflowColigadaCentralizadora = ReadWorkflowColigadaCentralizadora();

                return workflowColigadaCentralizadora;
            }
        }

        /// <summary>
        /// Pega a coligada definida como centralizadora na tabela de paramentros do sistema
        /// </summary>
        private int ReadWorkflowColigadaCentralizadora()
        {
            InitServer();
            using (SOLRITRASystemParamsManager manager = new SOLRITRASystemParamsManager(DBS))
            {
                // The central coligada is a string parameter tied to the coligada lookup
                // (GlbColigadaAction, keyed by CODCOLIGADA and shown by NOMEFANTASIA), with an
                // empty default.
                SOLRITRASystemParameter<string> parameter = manager.GetParameter
                    (
                        SystemParameters.WFCOLIGADA,
                        Properties.Resources.SLibWorkflowColigadaCentralizadora,
                        SystemSourceParameters.DataServers,
                        Properties.Resources.SLibCaptionUsarFluxoDeAtendimento,
                        Properties.Resources.SLibWorkflowColigadaCentralizadora,
                        "",
                        false,
                        false,
                        "GlbColigadaAction",
                        "CODCOLIGADA",
                        "NOMEFANTASIA",
                        false
                    ) as SOLRITRASystemParameter<string>;

                // A blank or missing parameter gives -1 without calling the converter; any other
                // text is converted with -1 as the fallback. Example: "3" gives 3, while "" gives
                // -1.
                return string.IsNullOrWhiteSpace(parameter?.Value) ? 
                    NotFoundDefaultValue : SOLRITRAConvert.ToInt32(parameter.Value, NotFoundDefaultValue);
            }
        }
        #endregion

        #region Leitura dos fluxos de trabalho de um DataServer
        /// <summary>
        /// Loads the workflow definitions of a data server that belong to the given coligada or to
        /// no coligada, narrowed to one action when actionName is not empty, each with its states.
        /// Rows whose TIPO matches no registered workflow attribute are skipped, so the list may be
        /// empty. Each kept row becomes an instance of the attribute's WorkflowType, and its state
        /// rows become instances of WorkflowStateType.
        /// </summary>
        public List<SOLRITRADataServerWorkflow> GetWorkflows
            (
                string dataServerName,
                string actionName,
                int codColigada
            )
        {
            InitServer();
            List<SOLRITRADataServerWorkflow> workflows = new List<SOLRITRADataServerWorkflow>();
            using (DataSet dataSet = new DataSet("DATASERVERWORKFLOW"))
            {
                Object[] parameters;
                // The action value is included only when the ACTION filter is added to the SQL
                // below, which keeps the parameter array in step with the placeholders the text
                // uses.
                if (String.IsNullOrEmpty(actionName))
                    parameters = new object[] { dataServerName, codColigada };
                else
                    parameters = new object[] { dataServerName, actionName, codColigada };

                string wheActionName = !string.IsNullOrEmpty(actionName) ? 
                    " AND GDATASERVERWORKFLOW.ACTION = :ACTION " : string.Empty;

                // LEFT JOINs add the names of the service group and service type and the template
                // subject. A definition without those references is still returned, with nulls in
                // the extra columns.
                DBS.QueryFill(dataSet, "GDATASERVERWORKFLOW", $@"SELECT {WorkflowColumns}, HGRUPOATENDIMENTO.NOME AS GRUPOATENDIMENTO, 
                       HTIPOATENDIMENTO.NOME AS TIPOATENDIMENTO, HATENDIMENTOBASE.ASSUNTOOC
            FROM GDATASERVERWORKFLOW (NOLOCK) 
            LEFT JOIN HGRUPOATENDIMENTO (NOLOCK) 
              ON (GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO = HGRUPOATENDIMENTO.CODCOLIGADA 
              AND GDATASERVERWORKFLOW.CODGRUPOATEND = HGRUPOATENDIMENTO.CODGRUPOATENDIMENTO)
            LEFT JOIN HTIPOATENDIMENTO (NOLOCK) 
              ON (GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO = HTIPOATENDIMENTO.CODCOLIGADA
              AND GDATASERVERWORKFLOW.CODTIPOATENDIMENTO = HTIPOATENDIMENTO.CODTIPOATENDIMENTO)
            LEFT JOIN HATENDIMENTOBASE (NOLOCK)
              ON (GDATASERVERWORKFLOW.CODCOLIGADAMODELO = HATENDIMENTOBASE.CODCOLIGADA
              AND GDATASERVERWORKFLOW.CODATENDIMENTOMODELO = HATENDIMENTOBASE.CODATENDIMENTO
              AND GDATASERVERWORKFLOW.CODLOCALMODELO = HATENDIMENTOBASE.CODLOCAL)
            WHERE GDATASERVERWORKFLOW.DATASERVER = :DATASERVER {wheActionName}
            AND (GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO = :CODCOLIGADA OR GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO IS NULL) ",
                    parameters);

                // States are limited to the same definitions and also to tasks of the requested
                // coligada or with no coligada. A state of another coligada is left out even when
                // its workflow is returned.
                DBS.QueryFill(dataSet, "GDATASERVERWORKFLOWSTATE", $@"SELECT {WorkflowStateColumns} FROM GDATASERVERWORKFLOWSTATE (NOLOCK) 
            JOIN GDATASERVERWORKFLOW (NOLOCK) 
              ON (GDATASERVERWORKFLOWSTATE.IDDATASERVERWORKFLOW = GDATASERVERWORKFLOW.IDDATASERVERWORKFLOW)
            WHERE GDATASERVERWORKFLOW.DATASERVER = :DATASERVER 
            {wheActionName} 
            AND (GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO = :CODCOLIGADA OR GDATASERVERWORKFLOW.CODCOLIGADATIPOATENDIMENTO IS NULL)
            AND (GDATASERVERWORKFLOWSTATE.CODCOLIGADATAREFA = :CODCOLIGADA OR GDATASERVERWORKFLOWSTATE.CODCOLIGADATAREFA IS NULL) ",
                    parameters);
                // Relates states to definitions by IDDATASERVERWORKFLOW, so each definition row
                // can fetch its own states with GetChildRows below.
                DBS.QueryRelation(dataSet, "WORFKLOW_STATES", "GDATASERVERWORKFLOW", "IDDATASERVERWORKFLOW", 
                    "GDATASERVERWORKFLOWSTATE", "IDDATASERVERWORKFLOW");
                SOLRITRADataServerWorkflowAttribute[] workflowTypes = SOLRITRADataServerWorkflow.GetWorkflowTypes();
                foreach (DataRow rowItem in dataSet.Tables["GDATASERVERWORKFLOW"].Rows)
                {
                    SOLRITRADataServerWorkflowAttribute workflowType = null;
                    int workflowTypeId = Convert.ToInt32(rowItem["TIPO"]);
                    // Linear search of the registered types by TypeId; the first match wins and no
                    // match leaves workflowType null.
                    foreach (SOLRITRADataServerWorkflowAttribute attribute in workflowTypes)
                        if (attribute.TypeId == workflowTypeId)
                        {
                            workflowType = attribute;
                            break;
                        }

                    if (workflowType != null)
                    {
                        // The concrete classes come from the attribute, so
                        // Activator.CreateInstance needs a public parameterless constructor on
                        // each of them.
                        SOLRITRADataServerWorkflow workflow = (SOLRITRADataServerWorkflow)Activator.CreateInstance(workflowType.WorkflowType);
                        workflow.LoadFromRow(rowItem);
                        DataRow[] stateRows = rowItem.GetChildRows("WORFKLOW_STATES");
                        foreach (DataRow stateRow in stateRows)
                        {
                            SOLRITRADataServerWorkflowState state = (SOLRITRADataServerWorkflowState)Activator.CreateInstance(workflowType.WorkflowStateType);
                            state.LoadFromRow(stateRow);
                            workflow.States.Add(state);
                        }
                        workflows.Add(workflow);
                    }
                }
            }
            return workflows;
        }
        #endregion

        #region Salvando fluxos de trabalho de um DataServer
        /// <summary>
        /// Deletes removed workflows and then saves the others in one transaction, on a connection
        /// opened here. Any exception rolls back both steps and is rethrown, and the connection is
        /// closed in every case. Either list may be null to skip that step. A workflow present in
        /// both lists is deleted first and then saved as a new row with a new id, because its old
        /// id no longer finds a row.
        /// </summary>
        public void SaveWorkflows(List<SOLRITRADataServerWorkflow> removedWorkflows, List<SOLRITRADataServerWorkflow> savedWorkflows)
        {
            InitServer();
            DBS.OpenConnection();
            try
            {
                DBS.BeginTransaction();
                try
                {
                    if (removedWorkflows != null)
                        DeleteRemovedWorkflows(removedWorkflows);
                    if (savedWorkflows != null)
                        SaveWorkflows(savedWorkflows);
                    DBS.Commit();
                }
                catch
                {
                    DBS.Rollback();
                    throw;
                }
            }
            finally
            {
                DBS.CloseConnection();
            }
        }

        /// <summary>
        /// Inserts or updates each workflow together with its states. The existing rows are loaded
        /// by workflow Id; if no row is found, a new one gets an AutoInc id and the TIPO of the
        /// workflow class, and workflow.Id is overwritten. State rows are matched by state Id, and
        /// new states get their own ids. Stored states no longer present in workflow.States are
        /// deleted before the dataset is written back.
        /// </summary>
        private void SaveWorkflows(List<SOLRITRADataServerWorkflow> savedWorkflows)
        {
            foreach (SOLRITRADataServerWorkflow workflow in savedWorkflows)
            {
                // Criando os controles
                using (DataSet dataSet = new DataSet("DATASERVERWORKFLOW"))
                {
                    DBS.QueryFill(dataSet, "GDATASERVERWORKFLOW", $@"Select {WorkflowColumns} From GDATASERVERWORKFLOW (NOLOCK)
              Where IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", workflow.Id);
                    DBS.QueryFill(dataSet, "GDATASERVERWORKFLOWSTATE", $@"Select {WorkflowStateColumns} From GDATASERVERWORKFLOWSTATE (NOLOCK)
              Where IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", workflow.Id);
                    DBS.QueryRelation(dataSet, "WORFKLOW_STATES", "GDATASERVERWORKFLOW", "IDDATASERVERWORKFLOW", 
                        "GDATASERVERWORKFLOWSTATE", "IDDATASERVERWORKFLOW");

                    DataTable tableGDataServerWorkflow = dataSet.Tables["GDATASERVERWORKFLOW"];
                    DataTable tableGDataServerWorkflowState = dataSet.Tables["GDATASERVERWORKFLOWSTATE"];

                    // Salvando o fluxo principal
                    DataRow rowGDataServerWorkflow;
                    // An empty result for the Id means the workflow has no stored row yet and
                    // takes the insert branch.
                    if (tableGDataServerWorkflow.Rows.Count > 0)
                        rowGDataServerWorkflow = tableGDataServerWorkflow.Rows[0];
                    else
                    {
                        rowGDataServerWorkflow = tableGDataServerWorkflow.NewRow();
                        // The new id is assigned before SaveToRow and copied to workflow.Id, so
                        // the state rows created below can point to this parent.
                        rowGDataServerWorkflow["IDDATASERVERWORKFLOW"] = AutoInc.GetNewValue("G", 0, "IDDATASERVERWORKFLOW", "GDATASERVERWORKFLOW", "IDDATASERVERWORKFLOW");
                        SOLRITRADataServerWorkflowAttribute attribute = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRADataServerWorkflowAttribute>(workflow.GetType());
                        rowGDataServerWorkflow["TIPO"] = attribute.TypeId;
                        workflow.Id = Convert.ToInt32(rowGDataServerWorkflow["IDDATASERVERWORKFLOW"]);
                    }
                    workflow.SaveToRow(rowGDataServerWorkflow);
                    // Only rows created above are Detached. Rows loaded from the database are
                    // already in the table and are changed in place.
                    if (rowGDataServerWorkflow.RowState == DataRowState.Detached)
                        tableGDataServerWorkflow.Rows.Add(rowGDataServerWorkflow);

                    // Salvando os detalhes
                    DataRow[] stateRows = null;
                    foreach (SOLRITRADataServerWorkflowState state in workflow.States)
                    {
                        // A state whose Id is not in the loaded table, such as a state not yet
                        // stored, finds no row and takes the insert branch.
                        stateRows = tableGDataServerWorkflowState.Select("IDDATASERVERWORKFLOWSTATE = " + state.Id.ToString());
                        DataRow rowGDataServerWorkflowState;
                        if (stateRows.Length > 0)
                            rowGDataServerWorkflowState = stateRows[0];
                        else
                        {
                            rowGDataServerWorkflowState = tableGDataServerWorkflowState.NewRow();
                            rowGDataServerWorkflowState["IDDATASERVERWORKFLOWSTATE"] = AutoInc.GetNewValue("G", 0, "IDDATASERVERWORKFLOWSTATE", 
                                "GDATASERVERWORKFLOWSTATE", "IDDATASERVERWORKFLOWSTATE");
                            // New states are linked to the parent through workflow.Id, which is
                            // already set even when the parent is new.
                            rowGDataServerWorkflowState["IDDATASERVERWORKFLOW"] = workflow.Id;
                            state.Id = Convert.ToInt32(rowGDataServerWorkflowState["IDDATASERVERWORKFLOWSTATE"]);
                        }
                        state.SaveToRow(rowGDataServerWorkflowState);
                        if (rowGDataServerWorkflowState.RowState == DataRowState.Detached)
                            tableGDataServerWorkflowState.Rows.Add(rowGDataServerWorkflowState);
                    }

                    // Excluindo os detalhes removidos
                    stateRows = rowGDataServerWorkflow.GetChildRows("WORFKLOW_STATES");
                    for (int i = 0; i < stateRows.Length; i++)
                    {
                        DataRow stateRow = stateRows[i];
                        bool found = false;
                        foreach (SOLRITRADataServerWorkflowState state in workflow.States)
                            if (state.Id == SOLRITRAConvert.ToInt32(stateRow["IDDATASERVERWORKFLOWSTATE"]))
                            {
                                found = true;
                                break;
                            }
                        if (!found)
                            stateRow.Delete();
                    }

                    // Fazendo update da tabela
                    DBS.QueryUpdate(dataSet, "GDATASERVERWORKFLOW");
                }
            }
        }

        /// <summary>
        /// Deletes each removed workflow by Id in child-to-parent order: states, then record
        /// instances, then the definition. No state or instance row is left pointing to a deleted
        /// definition.
        /// </summary>
        private void DeleteRemovedWorkflows(List<SOLRITRADataServerWorkflow> removedWorkflows)
        {
            foreach (SOLRITRADataServerWorkflow workflow in removedWorkflows)
            {
                // Excluindo os dados do fluxo
                DBS.QueryExec(@"DELETE FROM GDATASERVERWORKFLOWSTATE
            WHERE IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", workflow.Id);
                DBS.QueryExec(@"DELETE FROM GDATASERVERWORKFLOWITEM
            WHERE IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", workflow.Id);
                DBS.QueryExec(@"DELETE FROM GDATASERVERWORKFLOW
            WHERE IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", workflow.Id);
            }
        }
        #endregion

        #region Teste de segurança dos DataServers
        /// <summary>
        /// Marks dataTable read-only when the record identified by pk has an active workflow
        /// instance for this data server and action whose current state locks records. A locking
        /// state with no Condition locks the record unconditionally. Otherwise it locks when its
        /// Condition, used as a DataTable.Select filter, matches any row of dataTable. Nothing
        /// happens when integration is off, when pk is empty, or when no instance exists.
        /// </summary>
        public void ReadSecurityData(SOLRITRAContext context, DataTable dataTable, string actionName, 
            string dataServerName, object[] pk)
        {
            if (UseWorkflowIntegration)
            {
                string pkText = GetPKText(pk);
                // A null or empty pk gives an empty key text, and the instance lookup is skipped.
                if (!string.IsNullOrEmpty(pkText))
                {
                    // The PK column is compared with the semicolon-joined key text produced by
                    // GetPKText.
                    using (DataTable tableWorkFlowItem = DBS.QuerySelect("GDATASERVERWORKFLOWITEM", 
                        SQLDataServerWorkflowItemByAction,
                        new object[] { dataServerName, actionName, pkText }))
                    {
                        if (tableWorkFlowItem.Rows.Count > 0)
                        {
                            SOLRITRADataServerWorkflowAttribute[] workflowTypes = SOLRITRADataServerWorkflow.GetWorkflowTypes();
                            foreach (DataRow rowItem in tableWorkFlowItem.Rows)
                            {
                                // Instances whose workflow TIPO is not registered are ignored.
                                SOLRITRADataServerWorkflowAttribute workflowType = GetWorkflowAtribute(workflowTypes, rowItem);
                                if (workflowType != null)
                                {
                                    SOLRITRADataServerWorkflowInstance workflowInstance = (SOLRITRADataServerWorkflowInstance)Activator.
                                        CreateInstance(workflowType.WorkflowInstanceType);
                                    workflowInstance.LoadFromRow(rowItem);
                                    // The module of the workflow type supplies the current states
                                    // of this instance and is disposed after each instance.
                                    using (IRMSDataServerWorkflowModule module = CreateWorkflowModule(workflowType.WorkflowType))
                                    {
                                        // isLocked is tracked per instance; once a locking state
                                        // is found, the remaining states are skipped.
                                        bool isLocked = false;
                                        SOLRITRADataServerWorkflowStateList list = module.LoadCurrentStateConditions(workflowInstance);
                                        if (list != null)
                                        {
                                            foreach (SOLRITRADataServerWorkflowState state in list)
                                                if (state.LockRecord)
                                                {
                                                    if (String.IsNullOrEmpty(state.Condition))
                                                        isLocked = true;
                                                    else
                                                    {
                                                        // Condition is a DataColumn expression evaluated
                                                        // against the rows being read, so it can only refer
                                                        // to columns of that table.
                                                        var selectedRows = dataTable.Select(state.Condition);
                                                        if (selectedRows.Length > 0)
                                                        {
                                                            isLocked = true;
                                                        }
                                                    }
                                                    if (isLocked)
                                                        break;
                                                }
                                        }
                                        // A lock from any one instance is enough to make the table
                                        // read-only, but later instances are still evaluated.
                                        if (isLocked)
                                            SetTableReadOnly(dataTable);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the registered type whose TypeId equals the row's TIPO. It returns null when none
        /// matches, and callers then skip the row.
        /// </summary>
        private static SOLRITRADataServerWorkflowAttribute GetWorkflowAtribute(SOLRITRADataServerWorkflowAttribute[] workflowTypes, DataRow rowItem)
        {
            SOLRITRADataServerWorkflowAttribute workflowType = null;
            int workflowTypeId = Convert.ToInt32(rowItem["TIPO"]);
            foreach (SOLRITRADataServerWorkflowAttribute attribute in workflowTypes)
                if (attribute.TypeId == workflowTypeId)
                {
                    workflowType = attribute;
                    break;
                }

            return workflowType;
        }

        /// <summary>
        /// Marks the table and each of its columns read-only and tags each with an extended
        /// property. It then follows ChildRelations so detail tables are locked too; the recursion
        /// ends at tables with no child relations.
        /// </summary>
        private static void SetTableReadOnly(DataTable dataTable, bool recursive = true)
        {
            DataProps.SetProps(dataTable, TabProps.ReadOnly, true);
            DataProps.AddExtendedProperty(dataTable, "##SOLRITRADataServerWorkflowServer_SetTableReadOnly_ColProps.SecReadOnly", true);
            foreach (DataColumn column in dataTable.Columns)
            {
                DataProps.SetProps(column, ColProps.ReadOnly, true);
                DataProps.AddExtendedProperty(column, "##SOLRITRADataServerWorkflowServer_SetTableReadOnly_ColProps.SecReadOnly", true);
            }

            foreach (DataRelation rl in dataTable.ChildRelations)
                SetTableReadOnly(rl.ChildTable, false);
        }

        /// <summary>
        /// Joins the key parts with semicolons, in order, using each value's string form: {1, "A",
        /// 7} gives "1;A;7". Null or empty input gives an empty string, which callers use to skip
        /// the lookup.
        /// </summary>
        private static string GetPKText(object[] pk)
        {
            StringBuilder pkText = new StringBuilder();
            if (pk != null && pk.Length > 0)
            {
                for (int i = 0; i < pk.Length; i++)
                {
                    if (i > 0)
                        pkText.Append(";");
                    pkText.Append(pk[i]);
                }
            }

            return pkText.ToString();
        }

        #endregion

        #region Teste para execução de processos
        /// <summary>
        /// Returns false as soon as any selected primary key is blocked. For a key with active
        /// instances, their current states with LockProcess are checked. For a key without
        /// instances, each workflow of the data server for the context coligada is checked through
        /// its default state with LockProcess. A state blocks when it targets this process and its
        /// condition holds. Returns true when integration is off or no state blocks.
        /// </summary>
        public bool AllowExecuteProcess(SOLRITRAContext context, SOLRITRAParamsProc paramsProc, string dataServerName)
        {
            if (UseWorkflowIntegration)
            {
                // Loaded lazily on the first matching state and reused while not null, across all
                // keys and states. It holds every selected record, so a condition is tested
                // against all of them, not only the key being checked.
                DataTable selectedRecordsTable = null;
                foreach (object[] pk in paramsProc.PrimaryKeyList)
                {
                    string pkText = GetPKText(pk);
                    if (!string.IsNullOrEmpty(pkText))
                    {
                        using (DataTable tableWorkFlowItem = DBS.QuerySelect("GDATASERVERWORKFLOWITEM", SQLDataServerWorkflowItemByServer,
                            new object[] { dataServerName, pkText }))
                        {
                            // The registered types serve two purposes: they map instance rows to
                            // types, and an empty set turns off the default-state fallback below.
                            SOLRITRADataServerWorkflowAttribute[] workflowTypes = SOLRITRADataServerWorkflow.GetWorkflowTypes();
                            // Verificando se já tem o fluxo do registro
                            if (tableWorkFlowItem.Rows.Count > 0)
                            {
                                foreach (DataRow rowItem in tableWorkFlowItem.Rows)
                                {
                                    SOLRITRADataServerWorkflowAttribute workflowType = GetWorkflowAtribute(workflowTypes, rowItem);
                                    if (workflowType != null)
                                    {
                                        SOLRITRADataServerWorkflowInstance workflowInstance = (SOLRITRADataServerWorkflowInstance)
                                            Activator.CreateInstance(workflowType.WorkflowInstanceType);
                                        workflowInstance.LoadFromRow(rowItem);
                                        using (IRMSDataServerWorkflowModule module = CreateWorkflowModule(workflowType.WorkflowType))
                                        {
                                            bool isLocked = false;
                                            SOLRITRADataServerWorkflowStateList list = module.LoadCurrentStateConditions(workflowInstance);
                                            if (list != null)
                                            {
                                                foreach (SOLRITRADataServerWorkflowState state in list)
                                                {
                                                    if (state.LockProcess)
                                                    {
                                                        // The state is first matched against the running
                                                        // process; the condition is evaluated only when the
                                                        // process matches.
                                                        bool isMatch = VerificaBloqueioDeProcessoEspecifico(paramsProc, state);
                                                        VerificaCondicaoDeBloqueio(context, paramsProc, dataServerName, ref selectedRecordsTable, ref isLocked, state, isMatch);
                                                        if (isLocked)
                                                            break;
                                                    }
                                                }
                                                if (isLocked)
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Caso ainda não exista o fluxo do registro, verificar se tem o default para bloquear processos
                            else if (workflowTypes.Length > 0)
                            {
                                // The fallback takes workflows of every action (null action) for
                                // the context coligada, since the record has no instance that
                                // tells which workflow applies.
                                List<SOLRITRADataServerWorkflow> workflows = GetWorkflows(dataServerName, null, context.CodColigada);
                                bool allow = true;
                                foreach (SOLRITRADataServerWorkflow workflow in workflows)
                                {
                                    IRMSDataServerWorkflowModule module = CreateWorkflowModule(workflow.GetType());
                                    SOLRITRADataServerWorkflowStateList states = module.LoadWorkflowStates(workflow);
                                    // Only the first state flagged as both the default step and
                                    // LockProcess is considered for each workflow.
                                    SOLRITRADataServerWorkflowState state =
                                        states.FirstOrDefault(i => i.EtapaDefault && i.LockProcess);
                                    if (state != null)
                                    {
                                        bool isMatch = VerificaBloqueioDeProcessoEspecifico(paramsProc, state);
                                        bool isLocked = false;
                                        VerificaCondicaoDeBloqueio(context, paramsProc, dataServerName, ref selectedRecordsTable, ref isLocked, state, isMatch);
                                        // The loop stops at the first locking default state, so
                                        // any single workflow can block the process.
                                        allow = !isLocked;
                                        if (!allow)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (!allow)
                                    return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sets isLocked to true when the state targets this process and either has no Condition or
        /// its Condition matches a selected record. It never clears isLocked. selectedRecordsTable
        /// is filled on the first matching state and passed by ref, so later calls reuse it.
        /// </summary>
        private void VerificaCondicaoDeBloqueio(SOLRITRAContext context, SOLRITRAParamsProc paramsProc, string dataServerName, 
            ref DataTable selectedRecordsTable, ref bool isLocked, SOLRITRADataServerWorkflowState state, bool isMatch)
        {
            if (isMatch)
            {
                if (selectedRecordsTable == null)
                    selectedRecordsTable = GetSelectedRecordsTable(paramsProc, dataServerName, context);

                if (String.IsNullOrEmpty(state.Condition))
                    isLocked = true;
                else
                {
                    var selectedRows = selectedRecordsTable.Select(state.Condition);
                    if (selectedRows.Length > 0)
                    {
                        isLocked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a state's process lock targets this process. An empty ProcessNames
        /// targets every process. Otherwise ProcessNames and ActionNames are semicolon lists paired
        /// by position. With "ProcA;ProcB" and "Act1;Act2", ServerName "ProcB" matches when
        /// ActionName is empty or equals "Act2". Names are compared case-sensitively, and a name
        /// with no paired action matches only when ActionName is empty.
        /// </summary>
        private static bool VerificaBloqueioDeProcessoEspecifico(SOLRITRAParamsProc paramsProc, SOLRITRADataServerWorkflowState state)
        {
            bool isMatch = false;
            if (String.IsNullOrEmpty(state.ProcessNames))
                isMatch = true;
            else
            {
                string[] names = state.ProcessNames.Split(';');
                string[] actions = state.ActionNames.Split(';');
                for (int iName = 0; iName < names.Length; iName++)
                {
                    if (String.Compare(names[iName], paramsProc.ServerName) == 0)
                    {
                        if (String.IsNullOrEmpty(paramsProc.ActionName))
                        {
                            isMatch = true;
                            break;
                        }

                        if (actions.Length > iName && String.Compare(actions[iName], paramsProc.ActionName) == 0)
                        {
                            isMatch = true;
                            break;
                        }
                    }
                }
            }

            return isMatch;
        }

        /// <summary>
        /// Builds a table with one row per selected key, read through the data server's ReadView. A
        /// first read with the filter (0=1) returns no data but gives the schema that
        /// CreatePKFilter uses to format the key values. Each key's first result row is copied into
        /// a clone of the first non-empty result table. Keys with no result add nothing, and the
        /// method returns null when no key yields a row.
        /// </summary>
        private DataTable GetSelectedRecordsTable(SOLRITRAParamsProc paramsProc, string serverName, SOLRITRAContext context)
        {
            DataTable selectedRecordsTable = null;
            using (IRMSDataServer server = SOLRITRABroker.CreateServer<IRMSDataServer>(serverName))
            {
                using (DataSet originalDataSet = server.ReadView(context, new object[] { " (0=1) " }, null))
                {
                    foreach (object[] pk in paramsProc.PrimaryKeyList)
                    {
                        using (DataSet ds = server.ReadView(context, CreatePKFilter(originalDataSet.Tables[0], paramsProc.PrimaryKeyNames, pk), null))
                        {
                            if (ds != null)
                            {
                                DataTable table = ds.Tables[0];
                                if (table.Rows.Count > 0)
                                {
                                    DataRow row = table.Rows[0];
                                    if (selectedRecordsTable == null)
                                        selectedRecordsTable = table.Clone();
                                    DataRow newRow = selectedRecordsTable.NewRow();
                                    foreach (DataColumn col in table.Columns)
                                    {
                                        // Columns are made nullable so that copying DBNull values
                                        // does not break AllowDBNull settings carried over by
                                        // Clone.
                                        selectedRecordsTable.Columns[col.ColumnName].AllowDBNull = true;
                                        newRow[col.ColumnName] = row[col.ColumnName];
                                    }
                                    selectedRecordsTable.Rows.Add(newRow);
                                }
                            }
                        }
                    }
                }
            }
            return selectedRecordsTable;
        }

        /// <summary>
        /// Builds equality terms joined by AND for the key columns. String columns are quoted, with
        /// single quotes doubled; other columns use ToString. Example with table PROD, columns
        /// CODCOLIGADA and CODPRD, and values 1 and "A'B": "PROD.CODCOLIGADA = 1  AND PROD.CODPRD =
        /// 'A''B' ". When the counts of names and values differ, the filter text is empty.
        /// </summary>
        private object[] CreatePKFilter(DataTable table, string[] columnNames, object[] columnValues)
        {
            StringBuilder filter = new StringBuilder();
            if (columnNames.Length == columnValues.Length)
            {
                int i = 0;
                foreach (string columnName in columnNames)
                {
                    string columnValueText = string.Empty;
                    if (table.Columns[columnName].DataType == typeof(String))
                        columnValueText = "'" + columnValues[i++].ToString().Replace("'", "''") + "'";
                    else
                        columnValueText = columnValues[i++].ToString();
                    if (filter.Length > 0)
                        filter.Append(" AND ");

                    // A column carrying a $Alias with a dot after its first character is
                    // referenced by that alias; otherwise the term is qualified with the table
                    // name.
                    if (table.Columns.Count > 0 && table.Columns.Contains(columnName) && table.Columns[columnName].ExtendedProperties.ContainsKey("$Alias"))
                        filter.Append(table.Columns[columnName].ExtendedProperties["$Alias"].ToString().IndexOf('.') > 0
                            ? $"{table.Columns[columnName].ExtendedProperties["$Alias"]} = {columnValueText} "
                            : $"{table.TableName}.{columnName} = {columnValueText} ");
                    else
                        filter.Append($"{table.TableName}.{columnName} = {columnValueText} ");
                }
            }
            // Wraps the filter text in the filter array form that ReadView accepts.
            return SOLRITRAFilter.CreateFilter(filter.ToString(), null);
        }
        #endregion

        #region Funções auxiliares
        /// <summary>
        /// Returns all states of a workflow from the module its type names; the module is disposed
        /// afterwards.
        /// </summary>
        public SOLRITRADataServerWorkflowStateList LoadWorkflowStates(SOLRITRADataServerWorkflow workflow)
        {
            InitServer();
            using (IRMSDataServerWorkflowModule module = CreateWorkflowModule(workflow.GetType()))
            {
                return module.LoadWorkflowStates(workflow);
            }
        }

        /// <summary>
        /// Reads the workflow attribute from the given class and creates the module named by
        /// ServerModuleTypeName. Returns null when the class has no such attribute.
        /// </summary>
        private IRMSDataServerWorkflowModule CreateWorkflowModule(Type workflowType)
        {
            IRMSDataServerWorkflowModule module = null;
            SOLRITRADataServerWorkflowAttribute attribute = SOLRITRAReflectionUtils.GetAtrribute<SOLRITRADataServerWorkflowAttribute>(workflowType);
            if (attribute != null)
                module = this.CreateModule<IRMSDataServerWorkflowModule>(attribute.ServerModuleTypeName);
            return module;
        }

        /// <summary>
        /// Creates workflow instances for the rows of table that satisfy workflow.Condition, or for
        /// all rows when it is empty, and saves each one inside one transaction. The first failure
        /// rolls back every instance saved in this call and is rethrown.
        /// </summary>
        public void GenerateRecordWorkflowFlow(SOLRITRAContext context, SOLRITRADataServerWorkflow workflow, DataTable table)
        {
            InitServer();
            using (IRMSDataServerWorkflowModule module = CreateWorkflowModule(workflow.GetType()))
            {
                DataRow[] rows;
                if (!string.IsNullOrEmpty(workflow.Condition))
                    rows = table.Select(workflow.Condition);
                else
                {
                    // Rows are copied into an array so that both branches give the loop the same
                    // DataRow[] form.
                    rows = new DataRow[table.Rows.Count];
                    table.Rows.CopyTo(rows, 0);
                }
                DBS.BeginTransaction();
                try
                {
                    foreach (DataRow row in rows)
                    {
                        // The module builds the instance for each row, and the instance is stored
                        // straight away inside the open transaction.
                        SaveWorkflowInstance(module.GenerateRecordWorkflowFlow(context, workflow, row));
                    }
                    DBS.Commit();
                }
                catch
                {
                    DBS.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Grava a instância do fluxo gerada para o registro (GDATASERVERWORKFLOWITEM), lida depois pelos testes de segurança.
        /// </summary>
        private void SaveWorkflowInstance(SOLRITRADataServerWorkflowInstance workflowInstance)
        {
            // The 0 = 1 filter returns no rows, giving an empty table with the instance schema to
            // which the new row is added.
            using (DataTable table = DBS.QuerySelect("GDATASERVERWORKFLOWITEM", $"SELECT {WorkflowInstanceColumns} FROM GDATASERVERWORKFLOWITEM (NOLOCK) WHERE 0 = 1"))
            {
                DataRow row = table.NewRow();
                row["IDDATASERVERWORKFLOWITEM"] = AutoInc.GetNewValue("G", 0, "IDDATASERVERWORKFLOWITEM", "GDATASERVERWORKFLOWITEM", "IDDATASERVERWORKFLOWITEM");
                row["IDDATASERVERWORKFLOW"] = workflowInstance.IdWorkflow;
                // The instance receives the new id before SaveToRow, so the object reports the id
                // it is stored under.
                workflowInstance.Id = Convert.ToInt32(row["IDDATASERVERWORKFLOWITEM"]);
                workflowInstance.SaveToRow(row);
                table.Rows.Add(row);
                DBS.QueryUpdate(table);
            }
        }
        #endregion

        #region Avaliação de fluxo de trabalho de DataServer

        /// <summary>
        /// Testa se pode editar o registro com fluxo anexado.
        /// </summary>
        public void ReadWorkflowSecurity(SOLRITRAContext context, DataSet dataSet, object[] pk, string dataServerName, string actionName)
        {
            // Times the check and stores the elapsed TimeSpan on the dataset as
            // ##WF_ReadWorkflowSecurity. Exceptions are caught and only written to the trace, so
            // the caller never sees them; on error the timing property is not added.
            try
            {
                DateTime startTime = DateTime.Now;
                System.Diagnostics.Trace.WriteLine("Início: Teste se pode editar um registro de acordo com o Fluxo do DataServer");
                // The same flag is checked again inside ReadSecurityData; both reads go through
                // the shared cache.
                if (CheckUseWorkflowIntegration())
                {
                    ReadSecurityData(context, dataSet.Tables[0], actionName, dataServerName, pk);
                }

                // Adiciona uma propriedade de totalizador
                DataProps.AddExtendedProperty(dataSet, "##WF_ReadWorkflowSecurity", DateTime.Now - startTime);
                System.Diagnostics.Trace.WriteLine("Final: Teste se pode editar um registro de acordo com o Fluxo do DataServer");
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Erro ao testar se pode editar um registro de acordo com o Fluxo do DataServer.");
                System.Diagnostics.Trace.WriteLine(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
            }
        }
        #endregion

        #region Criação dos fluxos relacionados ao registro

        /// <summary>
        /// Cria os registros do dataset em caso de alguma nova inclusão de registro.
        /// </summary>
        public void CreateDataServerWorkflows(SOLRITRAContext context, DataSet dataSet, string dataserverName, string actionName)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Início: Criação dos fluxos associados ao registro");
                // Only the first table of the dataset is considered.
                DataTable dataTable = dataSet.Tables[0];
                if (dataTable.Rows.Count > 0)
                {
                    if (CheckUseWorkflowIntegration())
                    {
                        // GetChanges returns a copy holding only the Added rows, or null when
                        // there are none. Instance generation therefore never sees modified or
                        // deleted rows.
                        using (DataTable changesTable = dataTable.GetChanges(DataRowState.Added))
                        {
                            if (changesTable != null && changesTable.Rows.Count > 0)
                            {
                                // Only workflows of this data server, action and coligada that are
                                // flagged CreateOnNewRecord generate instances. Each one runs its
                                // own transaction in GenerateRecordWorkflowFlow.
                                List<SOLRITRADataServerWorkflow> workflows = GetWorkflows(dataserverName, actionName, context.CodColigada);
                                foreach (SOLRITRADataServerWorkflow workflow in workflows)
                                    if (workflow.CreateOnNewRecord)
                                        GenerateRecordWorkflowFlow(context, workflow, changesTable);
                            }
                        }
                    }
                }
                System.Diagnostics.Trace.WriteLine("Fim: Criação dos fluxos associados ao registro");
            }
            catch (Exception e)
            {
                // Errors are written to the trace and swallowed, so the caller never receives an
                // exception from workflow creation.
                System.Diagnostics.Trace.WriteLine("Erro ao criar os fluxos associados ao registro.");
                System.Diagnostics.Trace.WriteLine(e.Message);
                System.Diagnostics.Trace.WriteLine(e.StackTrace);
            }
        }
        #endregion
    }
}
