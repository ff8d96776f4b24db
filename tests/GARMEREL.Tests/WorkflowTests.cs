/*
 * Tests the data-server workflow server with a CRM-style module backed by MariaDB, and the API
 * triggers that the CRUD server sends to the workflow execution module. The constructor gives each
 * test its own principal and session token, and Dispose resets SOLRITRABrokerContainer and
 * restores the previous principal. The CRM tests clear and reseed the workflow tables through
 * PrepararBanco and register CrmModule, PedidoDataServer and an autoincrement in the container.
 * They then save a workflow and check whether processes and record editing are blocked.
 * CrmModule.TarefaAtual decides which configured states match a record.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Api.Workflow;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Fluxos de trabalho: fluxo de DataServer do tipo RM CRM gravado no MariaDB bloqueando um processo
    /// conforme a etapa do registro, e os triggers de workflow das APIs (Api*Pre/Api*Post) disparados pelo SOLRITRACrudServer.
    /// O módulo do RM CRM e o módulo de execução de workflow (GlbWorkflowExecModule) são de outros produtos:
    /// entram registrados no SOLRITRABrokerContainer, como o broker pede nos testes unitários.
    /// </summary>
    [Collection("SOLRITRABrokerContainer")]
    public class WorkflowTests : IDisposable
    {
        /// <summary>
        /// PrepararBanco deletes workflow rows by this name, so rows left by earlier runs are
        /// cleared before each workflow is saved.
        /// </summary>
        private const string DataServerName = "ZWfPedidoData";
        private const string ActionName = "ZWfPedidoAction";
        /// <summary>
        /// Only this process appears in the locking states' ProcessNames, so the tests use
        /// "ZWfOutroProc" to show that other processes stay allowed.
        /// </summary>
        private const string ProcessoBloqueado = "ZWfFaturarProc";

        /// <summary>
        /// Captured at construction so that Dispose can undo the principal swap made by the
        /// constructor.
        /// </summary>
        private readonly System.Security.Principal.IPrincipal _principalOriginal = System.Threading.Thread.CurrentPrincipal;

        /// <summary>
        /// CodColigada = 1 matches the company used in every SOLRITRAContext, state and workflow
        /// instance in this class.
        /// </summary>
        public WorkflowTests()
        {
            // Cada teste tem a sua sessão no SOLRITRABrokerContainer (chave: UnitTestsSessionToken do principal de teste)
            System.Threading.Thread.CurrentPrincipal = new CorporePrincipal(new CorporeIdentity("mestre"))
            {
                CodColigada = 1, CodSistema = "G", NetDomain = "@#TESTES_UNITARIOS#@", UnitTestsSessionToken = Guid.NewGuid().ToString()
            };
        }

        public void Dispose()
        {
            // This undoes the container registrations made by the test before the captured
            // principal is put back, so the next test starts with neither.
            SOLRITRABrokerContainer.ResetContainer();
            System.Threading.Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Apoio
        private IDbServices NovoDbs()
        {
            // Each call opens its own connection, so the workflow server and PedidoDataServer work
            // on separate IDbServices instances.
            return ForaDaSessao(() => SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString));
        }

        /// <summary>
        /// Com o principal de teste o DbServices e o autoincremento viriam do container: são criados fora da sessão.
        /// </summary>
        private static T ForaDaSessao<T>(Func<T> criar)
        {
            // While criar runs, the current principal is an anonymous GenericPrincipal with an
            // empty name and no roles.
            var principal = System.Threading.Thread.CurrentPrincipal;
            System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(""), null);
            try
            {
                return criar();
            }
            finally
            {
                // This runs in finally, so the test principal comes back even when criar throws.
                System.Threading.Thread.CurrentPrincipal = principal;
            }
        }

        /// <summary>Servidor de fluxos com o acesso a banco do teste (sem login).</summary>
        private class WorkflowServer : SOLRITRADataServerWorkflowServer
        {
            /// <summary>
            /// DBS is set directly and InitServer does nothing, so the server uses the test's
            /// connection without a login.
            /// </summary>
            public WorkflowServer(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
        }

        /// <summary>DataServer dos pedidos (tabela ZWFPEDIDO), lido pelo servidor de fluxos para avaliar as condições.</summary>
        private class PedidoDataServer : SOLRITRADataServer
        {
            public PedidoDataServer(IDbServices dbs) { DBS = dbs; }
            protected override void InitServer() { }
            /// <summary>
            /// filter[0] is raw SQL appended after WHERE. The tests pass "0 = 1" to get an empty
            /// table with the schema, and "ID = 1" to read pedido 1. Because ID and SITUACAO come
            /// first, Rows.Add(1, "ABERTO") fills just those two columns.
            /// </summary>
            protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
            {
                DBS.QueryFill(dataSet, "ZWFPEDIDO", "SELECT ID, SITUACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON FROM ZWFPEDIDO WHERE " + filter[0]);
            }
            /// <summary>
            /// Dispose is empty, so the connection passed in is still disposed only by the test's
            /// using block.
            /// </summary>
            public override void Dispose() { }
        }

        /// <summary>
        /// Módulo do RM CRM: o atendimento gerado para o registro está numa tarefa; as etapas configuradas
        /// vêm de GDATASERVERWORKFLOWSTATE e valem as que coincidem com a tarefa atual (Compare).
        /// </summary>
        private class CrmModule : IRMSDataServerWorkflowModule
        {
            private readonly IDbServices _dbs;
            /// <summary>
            /// Maps a record PK string to its current task code. GenerateRecordWorkflowFlow sets it
            /// to 1, and the first test sets it to 2 to move the case forward.
            /// </summary>
            public readonly Dictionary<string, int> TarefaAtual = new Dictionary<string, int>();
            public CrmModule(IDbServices dbs) { _dbs = dbs; }
            /// <summary>
            /// The connection passed here is ignored; the module keeps using the one given to its
            /// constructor.
            /// </summary>
            public void SetDbServices(object dbServices) { }
            public void Dispose() { }

            /// <summary>
            /// The states are read from the database on every call, so states saved by
            /// SaveWorkflows are seen without any cache. Each row is loaded through LoadFromRow
            /// from the WorkflowStateColumns projection.
            /// </summary>
            private SOLRITRADataServerWorkflowStateList Etapas(int idWorkflow)
            {
                var lista = new SOLRITRADataServerWorkflowStateList();
                using (DataTable table = _dbs.QuerySelect("GDATASERVERWORKFLOWSTATE", "SELECT " + SOLRITRADataServerWorkflowServer.WorkflowStateColumns +
                    " FROM GDATASERVERWORKFLOWSTATE WHERE IDDATASERVERWORKFLOW = :IDDATASERVERWORKFLOW", idWorkflow))
                    foreach (DataRow row in table.Rows)
                    {
                        var etapa = new SOLRITRADataServerCRMWorkflowState();
                        etapa.LoadFromRow(row);
                        lista.Add(etapa);
                    }
                return lista;
            }

            public SOLRITRADataServerWorkflowStateList LoadWorkflowStates(SOLRITRADataServerWorkflow workflow) => Etapas(workflow.Id);

            /// <summary>
            /// Builds the state for the record's current task and keeps only the configured states
            /// that Compare matches. With TarefaAtual["1"] = 1, only the locking state with
            /// CodTarefa 1 is kept; with 2, only the state without locks. The indexer throws
            /// KeyNotFoundException for any PK that never went through GenerateRecordWorkflowFlow.
            /// </summary>
            public SOLRITRADataServerWorkflowStateList LoadCurrentStateConditions(SOLRITRADataServerWorkflowInstance workflowInstance)
            {
                var atual = new SOLRITRADataServerCRMWorkflowState { CodColigadaTarefa = 1, CodTipoAtendimento = 10, CodTarefa = TarefaAtual[workflowInstance.RecordPK] };
                var lista = new SOLRITRADataServerWorkflowStateList();
                lista.AddRange(Etapas(workflowInstance.IdWorkflow).Where(etapa => atual.Compare(etapa)));
                return lista;
            }

            /// <summary>
            /// The PK is the ID column as a string. For ID 1 it is "1", with case number
            /// CodAtendimento 101 and the task starting at 1.
            /// </summary>
            public SOLRITRADataServerWorkflowInstance GenerateRecordWorkflowFlow(SOLRITRAContext context, SOLRITRADataServerWorkflow workflow, DataRow row)
            {
                string pk = Convert.ToString(row["ID"]);
                TarefaAtual[pk] = 1;
                return new SOLRITRADataServerCRMWorkflowInstance
                {
                    IdWorkflow = workflow.Id, Active = true, ActionName = workflow.ActionName, DataServerName = workflow.DataServerName,
                    RecordPK = pk, CodColigadaAtendimento = 1, CodLocalAtendimento = 1, CodAtendimento = 100 + Convert.ToInt32(row["ID"])
                };
            }
        }

        /// <summary>
        /// The order of deletes matters. Items go first, then states, whose subquery needs the
        /// workflow rows to still exist to find their ids, and the workflows last.
        /// </summary>
        private static void PrepararBanco(IDbServices dbs)
        {
            dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOWITEM WHERE DATASERVER = :DATASERVER", DataServerName);
            dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOWSTATE WHERE IDDATASERVERWORKFLOW IN (SELECT IDDATASERVERWORKFLOW FROM GDATASERVERWORKFLOW WHERE DATASERVER = :DATASERVER)", DataServerName);
            dbs.QueryExec("DELETE FROM GDATASERVERWORKFLOW WHERE DATASERVER = :DATASERVER", DataServerName);
            // The parameter row is deleted and then inserted, so the insert cannot hit a duplicate
            // key. It leaves USEWFINTEGRATION set to '1'.
            dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = :ID", (int)SystemParameters.USEWFINTEGRATION);
            dbs.QueryExec("INSERT INTO GPARAMETROSSISTEMA (ID, CODIGO, VALOR, TIPO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                          "VALUES (:ID, 'USEWFINTEGRATION', '1', 'C', 'teste', $DATE, 'teste', $DATE)", (int)SystemParameters.USEWFINTEGRATION);
            // The order table is rebuilt with the single pedido 1 in SITUACAO 'ABERTO', which
            // matches the locking state's condition.
            dbs.QueryExec("DROP TABLE IF EXISTS ZWFPEDIDO");
            dbs.QueryExec("CREATE TABLE ZWFPEDIDO (ID INT NOT NULL PRIMARY KEY, SITUACAO VARCHAR(20), RECCREATEDBY VARCHAR(50), " +
                          "RECCREATEDON DATETIME, RECMODIFIEDBY VARCHAR(50), RECMODIFIEDON DATETIME)");
            dbs.QueryExec("INSERT INTO ZWFPEDIDO (ID, SITUACAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (1, 'ABERTO', 'teste', $DATE, 'teste', $DATE)");
        }

        private static SOLRITRAParamsProc Processo(string serverName)
        {
            var p = new SOLRITRAParamsProc { ServerName = serverName, PrimaryKeyNames = new[] { "ID" } };
            // PrimaryKeyList holds one object[] per selected record, with the values in
            // PrimaryKeyNames order; here only pedido 1.
            p.PrimaryKeyList.Add(new object[] { 1 });
            return p;
        }
        #endregion

        /// <summary>
        /// Registra o módulo do CRM, o DataServer dos pedidos e o autoincremento na sessão e grava um fluxo RM CRM
        /// com as etapas informadas pelo servidor de fluxos.
        /// </summary>
        private WorkflowServer NovoServidorComFluxo(IDbServices dbs, IDbServices dbsDataServer, CrmModule crm, params SOLRITRADataServerCRMWorkflowState[] etapas)
        {
            // The tables are cleared first, so the workflow saved below is the only one for
            // DataServerName.
            PrepararBanco(dbs);
            SOLRITRABrokerContainer.RegisterModule<IRMSDataServerWorkflowModule>(crm, "SOLRITRADataServerWorkflowCRMModule");
            SOLRITRABrokerContainer.RegisterServer<IRMSDataServer>(new PedidoDataServer(dbsDataServer), DataServerName);
            // The autoincrement is created outside the session, like the IDbServices, and then
            // registered inside it.
            SOLRITRABrokerContainer.RegisterObject<IRMSAutoInc>(ForaDaSessao(() => SOLRITRAAutoInc.CreateSOLRITRAAutoInc(dbs)), "SOLRITRAAutoInc");
            var server = new WorkflowServer(dbs);
            // CreateOnNewRecord is set, and the attendance type (company 1, type 10) matches the
            // states the tests pass in.
            var fluxo = new SOLRITRADataServerCRMWorkflow { DataServerName = DataServerName, ActionName = ActionName, CreateOnNewRecord = true, CodColigadaTipoAtendimento = 1, CodTipoAtendimento = 10 };
            fluxo.States.AddRange(etapas);
            server.SaveWorkflows(null, new List<SOLRITRADataServerWorkflow> { fluxo });
            return server;
        }

        [Fact]
        public void FluxoCrm_EtapaDoRegistroBloqueiaProcessoEEdicaoAteOAtendimentoAvancar()
        {
            using (IDbServices dbs = NovoDbs())
            using (IDbServices dbsDataServer = NovoDbs())
            {
                // Na tarefa 1 do atendimento o faturamento e a edição ficam bloqueados para pedidos abertos; na tarefa 2, não
                var crm = new CrmModule(dbs);
                // The first state locks both the process and the record for open orders while the
                // task is 1; the second state (task 2) locks nothing.
                var server = NovoServidorComFluxo(dbs, dbsDataServer, crm,
                    new SOLRITRADataServerCRMWorkflowState { CodColigadaTarefa = 1, CodTipoAtendimento = 10, CodTarefa = 1, LockProcess = true, LockRecord = true, ProcessNames = ProcessoBloqueado, ActionNames = "", Condition = "SITUACAO = 'ABERTO'" },
                    new SOLRITRADataServerCRMWorkflowState { CodColigadaTarefa = 1, CodTipoAtendimento = 10, CodTarefa = 2 });
                var context = new SOLRITRAContext { CodColigada = 1 };

                // Reading the workflow back shows it was saved with its CRM type and both states.
                SOLRITRADataServerWorkflow lido = Assert.Single(server.GetWorkflows(DataServerName, ActionName, 1));
                Assert.IsType<SOLRITRADataServerCRMWorkflow>(lido);
                Assert.Equal(2, lido.States.Count);

                // Inclusão do pedido 1: o fluxo é gerado para o registro
                using (DataSet ds = new PedidoDataServer(dbsDataServer).ReadView(context, new object[] { "0 = 1" }, null))
                {
                    // The row is added to the empty table from the "0 = 1" read, as a new record
                    // would be before its workflow is created.
                    ds.Tables[0].Rows.Add(1, "ABERTO");
                    server.CreateDataServerWorkflows(context, ds, DataServerName, ActionName);
                }
                // An active item row with PK "1" shows that a workflow instance was created for
                // the new pedido.
                Assert.Equal("1", Convert.ToString(dbs.QueryValue(null, "SELECT PK FROM GDATASERVERWORKFLOWITEM WHERE DATASERVER = :DATASERVER AND ATIVO = 1", DataServerName)));

                Assert.False(server.AllowExecuteProcess(context, Processo(ProcessoBloqueado), DataServerName));
                Assert.True(server.AllowExecuteProcess(context, Processo("ZWfOutroProc"), DataServerName));
                // Com o pedido 2 (ainda sem fluxo) selecionado antes do 1, o bloqueio do pedido 1 continua valendo
                SOLRITRAParamsProc doisPedidos = Processo(ProcessoBloqueado);
                // Index 0 puts pedido 2 first, so the check cannot rely on the first key in the
                // list.
                doisPedidos.PrimaryKeyList.Insert(0, new object[] { 2 });
                Assert.False(server.AllowExecuteProcess(context, doisPedidos, DataServerName));
                using (DataSet registro = new PedidoDataServer(dbsDataServer).ReadView(context, new object[] { "ID = 1" }, null))
                {
                    // For a record in a locking state, the table is marked ReadOnly through
                    // DataProps, which the next assertion reads.
                    server.ReadWorkflowSecurity(context, registro, new object[] { 1 }, DataServerName, ActionName);
                    Assert.True(SOLRITRAConvert.ToBoolean(DataProps.GetProps(registro.Tables[0], TabProps.ReadOnly)));
                }

                // Moving the task to 2 makes LoadCurrentStateConditions return the state without
                // locks, so the same process is allowed.
                crm.TarefaAtual["1"] = 2;
                Assert.True(server.AllowExecuteProcess(context, Processo(ProcessoBloqueado), DataServerName));
            }
        }

        /// <summary>
        /// No workflow instance is created here, so the state with no task codes is the one that
        /// governs pedido 1.
        /// </summary>
        [Fact]
        public void FluxoCrm_RegistroSemFluxo_EtapaPadraoBloqueiaOProcesso()
        {
            using (IDbServices dbs = NovoDbs())
            using (IDbServices dbsDataServer = NovoDbs())
            {
                // Etapa padrão (sem tarefa): vale para os registros cujo fluxo ainda não foi gerado
                var server = NovoServidorComFluxo(dbs, dbsDataServer, new CrmModule(dbs),
                    new SOLRITRADataServerCRMWorkflowState { LockProcess = true, ProcessNames = ProcessoBloqueado, ActionNames = "" });

                Assert.False(server.AllowExecuteProcess(new SOLRITRAContext { CodColigada = 1 }, Processo(ProcessoBloqueado), DataServerName));
                Assert.True(server.AllowExecuteProcess(new SOLRITRAContext { CodColigada = 1 }, Processo("ZWfOutroProc"), DataServerName));
            }
        }

        #region Triggers das APIs
        private class ExecModule : IRMSWorkflowExecModule
        {
            /// <summary>
            /// Records each call in order. The CRUD server shares this list, so OnPost calls appear
            /// between the triggers.
            /// </summary>
            public readonly List<string> Chamadas = new List<string>();
            public event DoGetTriggersWorkflowEventHandle OnGetTriggersName;
            public void SetDbServices(object dbServices) { }
            public void Dispose() { }
            public void LoadCache(string serverClassName) { Chamadas.Add("LoadCache " + serverClassName); }
            public void Execute(string serverClassName, string triggerName, SOLRITRAContext context, SOLRITRAWorkflowApiParams parameters)
            {
                // The parameters are cast to the Post type and the ViewModel is read. The expected
                // list shows ApiPostPre receiving the input record (1) and ApiPostPost receiving
                // the value returned by OnPost (1001).
                var post = (SOLRITRAWorkflowApiPostParams)parameters;
                Chamadas.Add(triggerName + " " + ((PedidoDto)post.ViewModel).Numero);
            }
        }

        private class PedidoDto : SOLRITRABaseDTO
        {
            public int Numero { get; set; }
        }

        /// <summary>
        /// Only OnPost is implemented; the other operations throw, so the test would fail if Post
        /// reached any of them.
        /// </summary>
        private class PedidoCrudServer : SOLRITRACrudServer<PedidoDto>
        {
            public List<string> Chamadas;
            protected override void InitServer() { }
            protected override PedidoDto OnPost(PedidoDto record)
            {
                Chamadas.Add("OnPost");
                // Adding 1000 makes the record returned by OnPost differ from the input, so each
                // trigger's value shows which record it received.
                return new PedidoDto { Numero = record.Numero + 1000 };
            }
            protected override IEnumerable<PedidoDto> OnGetAll(SOLRITRAApiQuery query, out bool hasNext) { throw new NotSupportedException(); }
            protected override PedidoDto OnGet(string id, SOLRITRAApiQuery query) { throw new NotSupportedException(); }
            protected override IEnumerable<PedidoDto> OnGetLookupAll(SOLRITRAApiQuery query, out bool hasNext) { throw new NotSupportedException(); }
            protected override PedidoDto OnGetLookup(string id, SOLRITRAApiQuery query) { throw new NotSupportedException(); }
            protected override PedidoDto OnPut(string id, PedidoDto record) { throw new NotSupportedException(); }
            protected override PedidoDto OnPatch(string id, PedidoDto record) { throw new NotSupportedException(); }
            protected override void OnDelete(string id) { throw new NotSupportedException(); }
            protected override int OnGetTotalRecords(SOLRITRAApiQuery query) { throw new NotSupportedException(); }
        }

        [Fact]
        public void Post_DisparaApiPostPreEApiPostPost_CarregandoAsAutomacoesUmaVez()
        {
            var exec = new ExecModule();
            // The module is registered in the current test's session under the name the CRUD
            // server looks up.
            SOLRITRABrokerContainer.RegisterModule<IRMSWorkflowExecModule>(exec, "GlbWorkflowExecModule");
            var server = new PedidoCrudServer { Chamadas = exec.Chamadas };

            server.Post(new PedidoDto { Numero = 1 });
            server.Post(new PedidoDto { Numero = 2 });

            // LoadCache appears once for two Posts, and each Post runs its pre-trigger, OnPost and
            // post-trigger in that order.
            Assert.Equal(new[]
            {
                "LoadCache PedidoCrudServer", "ApiPostPre 1", "OnPost", "ApiPostPost 1001",
                "ApiPostPre 2", "OnPost", "ApiPostPost 1002"
            }, exec.Chamadas);
        }
        #endregion
    }
}
